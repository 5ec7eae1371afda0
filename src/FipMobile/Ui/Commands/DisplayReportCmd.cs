/*
 * Opens a report as a PDF through a Xamarin.Forms command. DisplayReportCmd hands
 * ReportDisplayer's Display and CanDisplay to the base Command as its execute and can-execute
 * delegates, and SetReportPath passes a new path to a PdfHandler. ReportDisplayer reads the path
 * back from its own PdfHandler, does nothing unless that file exists, and asks the file management
 * component to open it on the main thread. The command and the displayer see the same path only if
 * they hold the same PdfHandler instance, or if SetPdfHandler later points the displayer at it.
 */
using FipMobile.Utilities;
using System;
using System.IO;
using Ralsanex.Fip.Models.Files;
using Xamarin.Forms;
using FipMobile.UiNew.Pages;

namespace FipMobile.Ui.Commands
{
    class DisplayReportCmd : Command
    {
        readonly PdfHandler _pdfHandler;

        /// <summary>
        /// The base Command calls Display on Execute and CanDisplay on CanExecute, so the handler
        /// stored here is used only by SetReportPath.
        /// </summary>
        public DisplayReportCmd(ReportDisplayer reportDisplayer, PdfHandler pdfHandler) :
            base(reportDisplayer.Display, reportDisplayer.CanDisplay)
        {
            _pdfHandler = pdfHandler;
        }

        public void SetReportPath(string reportPath)
        {
            // This affects what CanDisplay checks only when the displayer was given this same
            // handler.
            _pdfHandler.SetPdfFilePath(reportPath, null);
        }
    }

    class ReportDisplayer
    {

        private readonly IFileManagementComponent _fileManagementComponent;

        private PdfHandler _pdfHandler;

        private readonly ViewFactory _viewFactory;

        public ReportDisplayer(PdfHandler pdfHandler, 
            IFileManagementComponent fileManagementComponent,
            ViewFactory viewFactory)
        {
            _pdfHandler = pdfHandler;
            _fileManagementComponent = fileManagementComponent;
            _viewFactory = viewFactory;
        }

        public bool CanDisplay()
        {
            // File.Exists returns false for a null or empty path, so the command stays disabled
            // until a path to an existing file is set.
            return System.IO.File.Exists(_pdfHandler.PdfFilePath);
        }

        public void Display()
        {

            // The check is repeated because Execute can be called without a prior CanExecute, or
            // after the file has been removed.
            if (!CanDisplay())
                return;

            // The open is queued on the main thread, so Display returns before the file is
            // actually opened.
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        { DisplayReportOniOS(); }
                        break;
                    default: //Android has to be there if not iOS
                        DisplayReportOnAndroid();
                        break;
                }
            });
        }

        public void SetPdfHandler(PdfHandler pdfHandler)
        {
            _pdfHandler = pdfHandler;
        }

        /// <summary>
        /// The Android and iOS branches make the same call with the same MIME type.
        /// </summary>
        private void DisplayReportOnAndroid()
        {
            _fileManagementComponent.OpenFile(_pdfHandler.PdfFilePath, "application/pdf");
        }

        void DisplayReportOniOS()
        {
            string filePath = _pdfHandler.PdfFilePath;
            _fileManagementComponent.OpenFile(filePath, "application/pdf");
        }

        /// <summary>
        /// Any exception from the delete is written to the console and swallowed, so a caller never
        /// sees a failed delete.
        /// </summary>
        static void OnCloseDeleteFileAction(string filePath)
        {
            try
            {
                System.IO.File.Delete(filePath);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
