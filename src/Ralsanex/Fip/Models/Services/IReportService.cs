/*
 * Builds a report for an ICmaxMeasure and returns it as a byte array. There is one general method
 * and one per format (PDF, XML, HTML and MHT). Each takes a file path and a flag saying whether
 * the measure was saved.
 */
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Resources;

namespace Ralsanex.Fip.Models.Services
{
    public interface IReportService
    {
        byte[] CreateDocument(ICmaxMeasure measure, string filePath, bool isCmaxSaved);

        byte[] CreatePdfDocument(ICmaxMeasure measure, string filePath, bool isCmaxSaved);

        byte[] CreateXmlDocument(ICmaxMeasure measure, string filePath, bool isCmaxSaved);

        byte[] CreateHtmlDocument(ICmaxMeasure measure, string filePath, bool isCmaxSaved);

        byte[] CreateMhtDocument(ICmaxMeasure measure, string filePath, bool isCmaxSaved);
    }
}
