/*
 * Exposes report creation per measure. A delegate given to Initialize turns a measure into
 * OpticalData, and ReportGenerator does the rest, using the measure's FileName as the original
 * name. Initialize must run before any Create call, or invoking the null delegate throws a
 * NullReferenceException.
 */
using System;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Kernos.Optical;

namespace Ralsanex.Fip.Api.Reports
{
    public class ReportService : IReportService
    {
        private readonly ReportGenerator _reportGenerator;
        /// <summary>
        /// Assigned only by Initialize.
        /// </summary>
        private Func<ICmaxMeasure, OpticalData> _getData;

        public ReportService(ReportGenerator reportGenerator)
        {
            _reportGenerator = reportGenerator;
        }

        public void Initialize(Func<ICmaxMeasure, OpticalData> getData)
        {
            _getData = getData;
        }

        public byte[] CreateDocument(ICmaxMeasure measure, string filePath, bool isCmaxSaved)
        {
            // Leaves the format to the user preferences held by the generator.
            var opticalData = _getData(measure);
            return _reportGenerator.GenerateReport(opticalData, filePath, measure.FileName, isCmaxSaved);
        }

        public byte[] CreatePdfDocument(ICmaxMeasure measure, string filePath, bool isCmaxSaved)
        {
            // The fixed-format methods all go through the overload that takes an explicit
            // ReportFileType, so the HTML and MHTML variants return null.
            return CreateDocument(measure, filePath, ReportFileType.Pdf, isCmaxSaved);
        }

        public byte[] CreateXmlDocument(ICmaxMeasure measure, string filePath, bool isCmaxSaved)
        {
            return CreateDocument(measure, filePath, ReportFileType.Xml, isCmaxSaved);
        }

        public byte[] CreateHtmlDocument(ICmaxMeasure measure, string filePath, bool isCmaxSaved)
        {
            return CreateDocument(measure, filePath, ReportFileType.Html, isCmaxSaved);
        }

        public byte[] CreateMhtDocument(ICmaxMeasure measure, string filePath, bool isCmaxSaved)
        {
            return CreateDocument(measure, filePath, ReportFileType.Mhtml, isCmaxSaved);
        }

        public byte[] CreateDocument(ICmaxMeasure measure, string filePath, ReportFileType reportFileType, bool isCmaxSaved)
        {
            var opticalData = _getData(measure);
            return _reportGenerator.GenerateReport(opticalData, filePath, reportFileType, measure.FileName, isCmaxSaved);
        }
    }
}
