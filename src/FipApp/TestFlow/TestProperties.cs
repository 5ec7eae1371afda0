/*
 * Describes one test by its display name, unique id, type, input files, results and location, all
 * as settable values.
 */
using System.Collections.Generic;

namespace FipApp.TestFlow
{
    class TestProperties
    {
        public string DisplayName { get; set; }
        public IList<TestInputFile> InputFiles { get; set; }
        public TestResults Results { get; set; }
        public TestType TestType { get; set; }
        public string UniqueId { get; set; }
        public GeoLocation GeoLocation { get; set; }
    }
}
