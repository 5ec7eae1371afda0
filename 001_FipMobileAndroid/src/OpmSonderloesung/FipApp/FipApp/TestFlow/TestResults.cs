using System.Collections.Generic;

namespace FipApp.TestFlow
{
    class TestResults
    {
        public CompletionStatus CompletionStatus { get; set; }
        public List<TestFile> Files { get; set; }
        public Verdict Verdict { get; set; }
    }
}
