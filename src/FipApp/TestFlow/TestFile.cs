/*
 * A file path, plus an input-file variant that can be flagged as the default.
 */
namespace FipApp.TestFlow
{
    class TestFile
    {
        public string FilePath { get; set; }
    }

    class TestInputFile : TestFile
    {
        public bool Default { get; set; }
    }
}
