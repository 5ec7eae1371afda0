/*
 * Runs the app on the phone fixture through a capture, a save, the archive and a reopening, then
 * compares text summaries of the measure from before and after. Every read of app objects and
 * every action goes through the fixture's Ui call. Waits poll a condition through WaitFor until it
 * holds or the limit runs out. Row finds the native row of an archived file through the list's
 * renderer, and FileJobsTests uses it too. The test ends by disconnecting the probe and going back
 * to the live view, which leaves the phone disconnected.
 */
using System.Collections.Generic;
using System.Linq;
using AndroidX.RecyclerView.Widget;
using FipApp.States;
using FipMobile.Ui.Pages;
using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace FipMobile.Tests
{
    /// <summary>
    /// The archive (J15): a saved capture opens again from its row with its fibers, verdicts and identification.
    /// </summary>
    [Collection("phone")]
    public class ArchiveTests
    {
        private readonly Phone _phone;

        public ArchiveTests(Phone phone)
        {
            _phone = phone;
        }

        [Fact]
        public void ASavedCaptureOpensFromItsArchiveRowWithTheSameFibersVerdictsAndIdentification()
        {
            _phone.ConnectAndCapture();
            var container = FipMobile.Droid.FipApplicationAndroid.Current.Container;
            var states = _phone.Ui(() => container.Get<ApplicationStatesSubject>());
            var tests = _phone.Ui(() => container.Get<TestsSubject>());
            var captured = _phone.Ui(() => tests.MeasureTest.Measure);
            _phone.Ui(() => Application.Current.VisiblePage.ToolbarItems.First(t => t.Text == "Save").Activate());
            Assert.True(_phone.WaitFor(() => System.IO.File.Exists(captured.FilePath), 30), "no .cmax2 saved");
            // The summary is taken only after the file exists. It is later compared element by
            // element with the reopened measure's summary.
            var before = _phone.Ui(() => Summary(captured));

            // The archive's row of the saved file, clicked as its renderer draws it, opens the file again.
            _phone.Ui(() => Application.Current.VisiblePage.ToolbarItems.First(t => (t.IconImageSource as FileImageSource)?.File == "ic_menu_archives.png").Activate());
            Assert.True(_phone.WaitFor(() => Row(captured.FileName) != null, 30), "no archive row for " + captured.FileName);
            _phone.Ui(() => Row(captured.FileName).PerformClick());
            // A measure object other than the captured one, with no modal page open, shows that
            // the file was loaded again. This check needs the reopening to produce a new instance.
            Assert.True(_phone.WaitFor(() => tests.MeasureTest.Measure != captured && states.ModalState == ModalState.None, 30), "the measure does not open again");
            Assert.Equal(before, _phone.Ui(() => Summary(tests.MeasureTest.Measure)));

            // The probe is let go and the live view comes back.
            var connection = _phone.Ui(() => container.Get<Ralsanex.Fip.Models.Fip.ConnectionInfoBase>());
            // The connection is read before the disconnect, so its handle can still be polled
            // afterwards.
            _phone.Ui(() => container.Get<DisconnectCommand>().Execute(null));
            Assert.True(_phone.WaitFor(() => !connection.FipHandleIsValid(), 30), "the probe does not disconnect");
            _phone.Ui(() => container.Get<FipApp.ViewModels.FipTabViewModel>().GoToLiveVideo());
            Assert.True(_phone.WaitFor(() => states.ApplicationState == ApplicationState.Disconnected, 10), "the live view does not come back");
        }

        /// <summary>
        /// The measure's verdict, each fiber's results and its identification fields.
        /// </summary>
        private static List<string> Summary(ICmaxMeasure measure)
        {
            return new[] { measure.FileName, measure.Result.ToString() }
                .Concat(measure.MeasureConnector.Fibers.Select(f => f.FiberNumber + ": " + f.GlobalFiberResult + " " + f.InspectionResult))
                .Concat(measure.Identification.GetNonEmptyFields().Select(f => f.Id + " = " + f.Value))
                .ToList();
        }

        /// <summary>
        /// The path to the row: the archive page's list, then its renderer's view, whose first
        /// child is taken as a RecyclerView. In each view holder, the second child of the item view
        /// is kept when it is a BaseCellView. That view is matched by the file name of the model
        /// bound to its cell. Gives null when the visible page is not the archive page, the list
        /// has no renderer, or no bound row has the name, so callers poll it.
        /// </summary>
        internal static BaseCellView Row(string fileName)
        {
            var list = (Application.Current.VisiblePage as CMaxArchivePage)?.ListView;
            var recycler = (Platform.GetRenderer(list)?.View as Android.Views.ViewGroup)?.GetChildAt(0) as RecyclerView;
            return recycler?.ViewHolders.Select(h => (h.ItemView as Android.Views.ViewGroup).GetChildAt(1)).OfType<BaseCellView>()
                .FirstOrDefault(c => (c.Cell.BindingContext as CMaxArchiveFileModel)?.FileName == fileName);
        }
    }
}
