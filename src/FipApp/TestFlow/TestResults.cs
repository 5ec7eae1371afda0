/*
 * Outcome of a test: its completion status, its verdict and the list of result files.
 */
using System.Collections.Generic;
using Ralsanex.Fip.Models.Measures;

namespace FipApp.TestFlow
{
    class TestResults
    {
        public CompletionStatus CompletionStatus { get; set; }
        public List<TestFile> Files { get; set; }
        public Verdict Verdict { get; set; }
    }
}
