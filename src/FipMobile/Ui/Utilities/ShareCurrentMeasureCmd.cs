/*
 * Shares the measure file of the test in testsSubject.MeasureTest through the ShareFileCmd base,
 * choosing that file once when the command is built.
 */
using System.IO;
using FipApp.States;
using FipMobile.Files;
using FipMobile.Sharing;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Models;

namespace FipMobile.Ui.Utilities
{
    /// <summary>
    /// Class used to share the current measure that is displayed.
    /// </summary>
    internal class ShareCurrentMeasureCmd : ShareFileCmd
    {
        public ShareCurrentMeasureCmd(ShareComponent shareComponent,
            ApplicationStatesSubject applicationStates, IUserMessageHandler userMessageViewModel,
            CMaxMeasuresRepository measuresRepository, IFilesInfo filesInfo,
            TestsSubject testsSubject, IMeasureInfo measureInfo) :
            base(shareComponent, applicationStates, userMessageViewModel, measuresRepository, filesInfo, measureInfo)
        {
            // Files stays null when there is no test, no measure or no file on disk, which leaves
            // CanExecute false.
            ShareFileModel[] shareFileModel = null;

            try
            {
                var test = testsSubject.MeasureTest;

                if (test == null)
                {
                    return;
                }

                var measure = test.Measure;

                if (measure == null)
                {
                    return;
                }

                if (!System.IO.File.Exists(measure.FilePath))
                {
                    return;
                }

                shareFileModel = new[] { ShareFileModelFactory.Create(measure) };
            }
            finally
            {
                // The finally block assigns Files on every path, early returns included, so
                // CanExecuteChanged is raised once; an exception from the try still propagates
                // after Files is set to null.
                Files = shareFileModel;
            }
        }
    }
}
