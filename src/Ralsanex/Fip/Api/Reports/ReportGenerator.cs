/*
 * Turns an OpticalData measurement into a report in the format chosen either by the user
 * preferences or by the caller. GenerateReport first records the format, because GetReportSection
 * reads it when GetArtifacts builds a ReportSettings and an ArtifactsProvider. Those settings then
 * supply metadata to the PDF, HTML or MHTML path, while XML takes the provider's summary. PDF and
 * XML return bytes, and HTML and MHTML return null after their factory's SaveFile call. Save
 * writes a byte array to disk through a temporary file in the target folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Serialization;
using Ralsanex.Kernos.Optical;
using Ralsanex.Report.FoNet;
using Ralsanex.Report.Module.Common;
using Ralsanex.Report.Module.Common.Interfaces;
using Ralsanex.Report.Module.Common.Metadata;
using Ralsanex.Report.Module.Common.Providers;
using Ralsanex.Report.Module.Fip;
using Ralsanex.Mxp.Module.Common;
using Ralsanex.Mxp.Module.Fip;

namespace Ralsanex.Fip.Api.Reports
{
    public class ReportGenerator
    {
        private readonly UserPreferencesModel _userPreferences;
        internal const string PDF_FILE_EXTENSION = ".pdf";
        internal const string XML_FILE_EXTENSION = ".xml";
        internal const string HTML_FILE_EXTENSION = ".html";
        internal const string MHTML_FILE_EXTENSION = ".mht";

        /// <summary>
        /// Every GenerateReport call overwrites both fields. _reportFileType must be set before
        /// GetArtifacts runs, and _reportSettings only holds this call's settings once GetArtifacts
        /// has run.
        /// </summary>
        private ReportFileType _reportFileType;
        private ReportSettings _reportSettings;

        public ReportGenerator(UserPreferencesModel userPreferences)
        {
            _userPreferences = userPreferences;
        }

        #region Public Methods

        public byte[] GenerateReport(OpticalData opticalData, string filename, string originalFilename, bool isCmaxSaved)
        {
            _reportFileType = _userPreferences.ReportFileType;

            return GenerateReport(opticalData, filename, _reportFileType, originalFilename, isCmaxSaved);
        }

        public byte[] GenerateReport(OpticalData opticalData, string filename, ReportFileType reportFileType,
            string originalFilename ,bool isCmaxSaved)
        {
            // This must come before GetArtifacts, because GetReportSection uses this field to pick
            // which preference sections to include.
            _reportFileType = reportFileType;

            // A caller-given original name is kept only when it is non-empty and the measure was
            // saved. Otherwise the bare name of the output path is used, e.g. C:\out\r1.pdf gives
            // r1.pdf.
            if ((string.IsNullOrEmpty(originalFilename) == true) || (isCmaxSaved == false))
            {
                originalFilename = Path.GetFileName(filename);
            }

            // The provider is disposed as soon as the switch returns, so each branch must finish
            // using it before returning.
            using (ArtifactsProvider artifactsProvider = GetArtifacts(opticalData, originalFilename))
            {
                var metadata = _reportSettings.Settings;
                switch (reportFileType)
                {
                    case ReportFileType.Pdf:
                        return GeneratePdfReport(artifactsProvider, metadata);
                    case ReportFileType.Html:
                        // The HTML and MHTML factories write their output rather than returning
                        // it, so the caller gets null here; any unlisted format also yields null.
                        GenerateHtmlReport(metadata, opticalData, filename);
                        return null;
                    case ReportFileType.Mhtml:
                        GenerateMHTMLReport(metadata, opticalData, filename);
                        return null;
                    case ReportFileType.Xml:
                        return GenerateXmlReport(artifactsProvider);
                    default:
                        return null;
                }
            }
        }

        #endregion

        private OpticalData ReadStream(Stream stream)
        {
            try
            {
                var reader = FileFactory.CreateReader(stream);
                if (reader == null) return null;
                return reader.Read();
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                stream.Dispose();
            }

        }

        private void GenerateHtmlReport(MetaData settings, OpticalData opticalData, string filename)
        {
            var fipHtmlReportFactory = new HtmlReportFactory(_reportSettings.Settings, settings, filename);
            fipHtmlReportFactory.SaveFile(opticalData);
        }

        private void GenerateMHTMLReport(MetaData settings, OpticalData opticalData, string filename)
        {
            var fipMhtmlReportFactory = new MhtmlReportFactory(_reportSettings.Settings, settings, filename);
            fipMhtmlReportFactory.SaveFile(opticalData);
        }

        private byte[] GeneratePdfReport(ArtifactsProvider mxpProvider, MetaData settings)
        {
            string error;
            var metadata = settings;
            // Builds the report with the FO.NET generator. A non-empty error text from
            // ProduceReport is raised as a plain Exception; otherwise the produced entry ending in
            // .pdf is returned.
            var reportBuilder = new FipReportBuilder(metadata, new FoNetGenerator());
            var reportFiles = reportBuilder.ProduceReport(mxpProvider, out error);
            if ((string.IsNullOrEmpty(error) == false))
                throw new Exception(error);
            return GetReportArray(reportFiles, ReportFileType.Pdf);
        }

        public byte[] GenerateXmlReport(ArtifactsProvider mxpProvider)
        {
            // The summary bytes from the provider are returned as the XML report; no report
            // builder is involved.
            return mxpProvider.GetSummary();
        }

        #region Private Methods
        private ArtifactsProvider GetArtifacts(OpticalData opticalData, string originalFilename)
        {
            // Builds settings from the section set of the current format. The MXP side of those
            // settings is then passed, as a dictionary, to the file builder whose artifacts the
            // aggregator collects.
            _reportSettings = new ReportSettings(opticalData, GetReportSection(), originalFilename);
            var mxpAgregator = new ArtifactsAggregator(
                new FipFileBuilder(opticalData, _reportSettings.MxpSettings.AsDictionary()));
            var results = new ArtifactsProvider(mxpAgregator.Artifacts);
            // The aggregator is disposed once the provider has been created from its artifacts;
            // the caller owns and disposes the returned provider.
            mxpAgregator.Dispose();
            return results;
        }

        private ReportSection GetReportSection()
        {
            // Any format other than XML, MHTML or HTML, PDF included, uses the PDF section set.
            switch (_reportFileType)
            {
                case ReportFileType.Xml:
                    return _userPreferences.ReportSectionsXml;
                case ReportFileType.Mhtml:
                    return _userPreferences.ReportSectionsMhtml;
                case ReportFileType.Html:
                    return _userPreferences.ReportSectionsHtml;
                default:
                    return _userPreferences.ReportSectionsPdf;
            }
        }

        internal byte[] GetReportArray(Dictionary<string, byte[]> reportFiles)
        {
            return GetReportArray(reportFiles, _reportFileType);
        }

        internal byte[] GetReportArray(Dictionary<string, byte[]> reportFiles, ReportFileType reportFileType)
        {
            switch (reportFileType)
            {
                case ReportFileType.Pdf:
                    return GetReportArray(reportFiles, PDF_FILE_EXTENSION);
                case ReportFileType.Html:
                    return GetReportArray(reportFiles, HTML_FILE_EXTENSION);
                case ReportFileType.Mhtml:
                    return GetReportArray(reportFiles, MHTML_FILE_EXTENSION);
                case ReportFileType.Xml:
                    return GetReportArray(reportFiles, XML_FILE_EXTENSION);
                default:
                    return null;
            }
        }

        private static byte[] GetReportArray(Dictionary<string, byte[]> reportFiles, string reportExtension)
        {
            // Returns the first entry whose name ends with the extension, or null when none does.
            // For example, with keys report.xml and report.pdf and the extension .pdf, the bytes
            // of report.pdf are returned.
            return reportFiles.Where(reportFile => reportFile.Key.EndsWith(reportExtension)).Select(reportFile => reportFile.Value).FirstOrDefault();
        }
        #endregion

        public static void Save(byte[] reportFile, string reportFilename)
        {
            // DirectoryName is null for a root path such as C:\, which is rejected before anything
            // is written.
            string folder = new FileInfo(reportFilename).DirectoryName;

            if (folder == null)
            {
                throw new InvalidOperationException();
            }

            string tempFile = null;

            try
            {
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                // The bytes go into a GUID-named file in the same folder first, so the existing
                // report is replaced only after the new bytes are fully written.
                tempFile = Path.Combine(folder, Guid.NewGuid().ToString());
                
                using (var stream = new MemoryStream(reportFile))
                {
                    using (BinaryWriter output = new BinaryWriter(new FileStream(tempFile, FileMode.Create)))
                    {
                        output.Write(stream.ToArray());
                    }
                }

                // File.Delete does not throw when the target is absent, so a first save works too;
                // the move then renames the temporary file into place.
                File.Delete(reportFilename);
                File.Move(tempFile, reportFilename);
            }
            finally
            {
                // After a successful move the temporary file no longer exists and this delete does
                // nothing; after a failure it removes the partial file.
                if (tempFile != null)
                    File.Delete(tempFile);
            }
        }
    }
}
