/*
 * Builds report bytes for the current measure test in the format given by the report path's
 * extension. Execute clears earlier bytes and returns if no test exists. It fills an empty path
 * from the measure's file path and the preferred extension, asks the report service for the
 * document, and logs an analytics event. An exception is logged and clears the bytes and both
 * paths. Callers read ReportBytes and then call SetReportSaved, which keeps the path on the test
 * only when the report was saved.
 */
using System;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class GenerateTestReportCommand: DelegateCommand
    {
        protected readonly TestsSubject TestsSubject;
        protected readonly UserPreferencesModel UserPreferences;
        private readonly IFileService _fileService;
        private readonly IReportService _reportService;
        private readonly IAnalyticsTracker analyticsTracker;


        public string ReportFilePath { get; set; }
        public byte[] ReportBytes { get; private set; }

        public GenerateTestReportCommand(TestsSubject testsSubject, IFileService fileService, IReportService reportService, UserPreferencesModel userPreferences, IAnalyticsTracker analyticsTracker)
        {
            TestsSubject = testsSubject;
            UserPreferences = userPreferences;
            _fileService = fileService;
            _reportService = reportService;
            this.analyticsTracker = analyticsTracker;
        }

        public override bool CanExecute(object parameter)
        {
            return GetTest() != null;
        }

        protected FipTest GetTest()
        {
            return TestsSubject.MeasureTest;
        }

        public override void Execute(object parameter)
        {
            // Runs before the CanExecute check, so it happens even when there is no test.
            RunningDevice.Current.ForceCompaction();
            // Cleared first, so a failed or skipped run never leaves bytes from a previous report.
            ReportBytes = null;
            if (!CanExecute(null))
            {
                return;
            }
            var test = GetTest();
            var measure = test.Measure;

            // Example: with an Html preference, ChangeExtension receives the measure's file path
            // and ".html".
            if (String.IsNullOrEmpty(ReportFilePath))
            {
                ReportFilePath = GetReportFilePath();
            }

            try
            {
                ReportBytes = CreateDocument(measure, ReportFilePath, test.IsStateSet(FipTestState.IsCmaxSaved));
                analyticsTracker.TrackEvent("OnGenerateReport");
            }
            catch(Exception exception)
            {
                Log.LogException(this, exception);
                ReportBytes = null;
                // Clearing both paths keeps the test from pointing at a report that was not
                // produced.
                ReportFilePath = string.Empty;
                test.ReportFilePath = string.Empty;
            }
        }

        public string GetReportFilePath()
        {
            if (!CanExecute(null))
            {
                return string.Empty;
            }
            var measure = GetTest().Measure;
            return _fileService.ChangeExtension(measure.FilePath, GetReportExtensionFormat());
        }

        public void SetReportSaved(bool saved)
        {
            var test = GetTest();
            if (test == null)
                return;

            // Example: after a cancelled or failed save, the test's path becomes empty.
            test.ReportFilePath = saved ? ReportFilePath : String.Empty;
            ReportFilePath = String.Empty;
        }

        /// <summary>
        /// Matches the extension case-insensitively through ToLower; an unsupported extension
        /// returns null, which callers treat as nothing to save. The service receives the
        /// ReportFilePath property, and Execute passes that same value as the parameter.
        /// </summary>
        private byte[] CreateDocument(ICmaxMeasure measure, string reportFilePath, bool isCmaxSaved)
        {
            if(reportFilePath.ToLower().EndsWith(".pdf"))
                return _reportService.CreatePdfDocument(measure, ReportFilePath, isCmaxSaved);
            if(reportFilePath.ToLower().EndsWith(".html"))
                return _reportService.CreateHtmlDocument(measure, ReportFilePath, isCmaxSaved);
            if(reportFilePath.ToLower().EndsWith(".mht"))
                return _reportService.CreateMhtDocument(measure, ReportFilePath, isCmaxSaved);
            if(reportFilePath.ToLower().EndsWith(".xml"))
                return _reportService.CreateXmlDocument(measure, ReportFilePath, isCmaxSaved);
            return null;
        }

        /// <summary>
        /// Unknown and Pdf preferences both give ".pdf".
        /// </summary>
        public string GetReportExtensionFormat()
        {
            switch(UserPreferences.ReportFileType) {
                case ReportFileType.Html:
                    return ".html";
                case ReportFileType.Mht:
                    return ".mht";
                case ReportFileType.Xml:
                    return ".xml";
                default:
                    return ".pdf";
            }
        }
    }
}
