// Stand-in for the maker's report engine (Ralsanex.Report), written from the program's callers.
namespace Ralsanex.Report.Module.Common.Interfaces
{
    /// <summary>
    /// Lays a report's content out as a document file.
    /// </summary>
    public interface IReportGenerator
    {
        /// <summary>
        /// Extension of the files made (with its dot).
        /// </summary>
        string Extension { get; }

        byte[] Generate(Ralsanex.Report.Module.Common.ReportDocument document);
    }
}
