/*
 * Checks the app's file jobs end to end on the shared simulated phone: importing test
 * configurations and FIP keys, opening files handed over by intents, and renaming, sharing and
 * deleting saved measures. Each test reaches app state through `Get<T>` and the UI thread through
 * `_phone.Ui`, then polls with `_phone.WaitFor` until the app has caught up. The private helpers
 * do the shared steps: they build files in the download folder, open pages, answer pending popups
 * and save a capture. Each test that passes ends at the disconnected view.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using FipApp.States;
using FipMobile.Ui.Pages;
using Ralsanex.Fip.Api.TestConfigurations;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations;
using Xamarin.Forms;
using Xunit;
using AndroidApplication = Android.App.Application;
using Application = Xamarin.Forms.Application;
using Uri = Android.Net.Uri;

namespace FipMobile.Tests
{
    /// <summary>
    /// The file jobs: import from inside the app (J13), a FIP key that does not verify (J24), files another app
    /// hands over (J29), renaming a saved measure (J09), and sharing (J16) and deleting (J17) from the archive.
    /// </summary>
    [Collection("phone")]
    public class FileJobsTests
    {
        /// <summary>
        /// The fixture shared by the "phone" collection; xUnit runs the tests of one collection one
        /// after another, so no two of these tests drive the app at the same time.
        /// </summary>
        private readonly Phone _phone;

        public FileJobsTests(Phone phone)
        {
            _phone = phone;
        }

        /// <summary>
        /// Resolved again on every read, so it always gives the container's current instance.
        /// </summary>
        private static ApplicationStatesSubject States => Get<ApplicationStatesSubject>();

        [Fact]
        public void ATestConfigurationFileImportedFromTheTestConfigurationPageIsListedAndKept()
        {
            _phone.ToDisconnectedView();
            // Read on the UI thread; the repository is used again later only through `Get` or
            // `RemoveImported`.
            var repository = _phone.Ui(() => Get<ITestConfigRepository>());
            var selected = _phone.Ui(() => repository.SelectedTestConfig.Name);
            // A random six-character suffix keeps the name unique, so a configuration left by an
            // earlier run cannot satisfy the listing check.
            var name = "Imported " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var file = ExportedSelection(name);

            OpenTestConfigurations(selected);
            ImportThroughTheChooser(file);
            // The import reports with a popup; `AnswerAlert` takes its first choice and hands back
            // its title.
            Assert.Equal("File imported successfully", AnswerAlert());
            Assert.True(_phone.WaitFor(() => ModalPageTests.ListedNames().Contains(name), 10), name + " is not listed");
            // The path is read only after the name is listed, while the page is still open.
            var imported = _phone.Ui(() => Get<IFilesInfo>().ImportedTestConfigsFilePath);
            // Back closes the test configuration page; the file on disk is then polled for up to
            // 10 seconds until it contains the name.
            _phone.Ui(() => AndroidApplication.CurrentActivity.OnBackPressed());
            Assert.True(_phone.WaitFor(() => System.IO.File.Exists(imported) && System.IO.File.ReadAllText(imported).Contains(name), 10), name + " is not kept");

            // Cleanup: takes the configuration out of the imported file again and checks that the
            // selection has not changed.
            RemoveImported(selected, name);
        }

        [Fact]
        public void ATestConfigurationFileAnotherAppHandsOverIsKeptWithoutOpeningTheTestConfigurationPage()
        {
            _phone.ToDisconnectedView();
            var selected = _phone.Ui(() => Get<ITestConfigRepository>().SelectedTestConfig.Name);
            var name = "Handed " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var file = ExportedSelection(name);

            // A save of the configurations still pending from before (it writes a second after) would write the import too.
            System.Threading.Thread.Sleep(1500);

            // Acts as another app would: a VIEW intent with a file uri, delivered to the running
            // activity while the test configuration page is closed.
            _phone.Ui(() => AndroidApplication.CurrentActivity.DeliverNewIntent(new Intent(Intent.ActionView, Uri.FromFile(new Java.IO.File(file)))));
            Assert.Equal("File imported successfully", AnswerAlert());
            var imported = _phone.Ui(() => Get<IFilesInfo>().ImportedTestConfigsFilePath);
            Assert.True(_phone.WaitFor(() => System.IO.File.Exists(imported) && System.IO.File.ReadAllText(imported).Contains(name), 10), name + " is not kept");
            RemoveImported(selected, name);
        }

        [Fact]
        public void ANewNameOnTheNamingPageOfAReopenedMeasureRenamesItsFileAndArchiveRow()
        {
            // Saves a fresh capture so the test renames a file of its own.
            var saved = SaveACapture();
            var tests = _phone.Ui(() => Get<TestsSubject>());
            OpenArchive(Path.GetFileName(saved));
            _phone.Ui(() => ArchiveTests.Row(Path.GetFileName(saved)).PerformClick());
            // The click reopens the measure; the test waits up to 30 seconds until that file is
            // the current measure and no modal page is open.
            Assert.True(_phone.WaitFor(() => tests.MeasureTest.Measure.FilePath == saved && States.ModalState == ModalState.None, 30), "the measure does not open again");

            // The opening's progress message comes and goes (the naming page's Done takes no tap while a message is shown).
            var quietSince = DateTime.UtcNow;
            // `quietSince` is reset on every poll that sees a message, so the check passes only
            // after 1.5 seconds with no message. For example, if the message shows until 2 s, the
            // first poll after 3.5 s succeeds; if messages keep coming for 15 s, the assert fails.
            Assert.True(_phone.WaitFor(() =>
            {
                if (Get<IUserMessageHandler>().CurrentMessage != null)
                {
                    quietSince = DateTime.UtcNow;
                }

                return DateTime.UtcNow - quietSince > TimeSpan.FromSeconds(1.5);
            }, 15), "the opening's progress stays");

            // Taps the name label, waits for the naming page, fills its one `Entry` (`Single`
            // throws if there are none or several) and activates Done on the topmost modal page.
            void Rename(string newName)
            {
                _phone.Ui(() => ModalPageTests.TapLabel("MEASUREMENT NAME"));
                Assert.True(_phone.WaitFor(() => States.ModalState == ModalState.Naming, 10), "the naming page does not open");
                _phone.Ui(() => ModalPageTests.Elements(Application.Current.VisiblePage).OfType<Entry>().Single().Text = newName);
                _phone.Ui(() => Application.Current.MainPage.Navigation.ModalStack.Last().ToolbarItems.First(t => t.Text == "Done").Activate());
            }

            // An empty name is refused, and the file keeps its name.
            Rename(string.Empty);
            // The refusal comes as a popup with this message; it is answered with OK, and then the
            // modal state and the message must both clear.
            Assert.True(_phone.WaitFor(() => Page.PendingAlerts.Any(a => a.Message == "The file name is not valid."), 10), "the empty name is not refused");
            _phone.Ui(() => Page.PendingAlerts.First().Answer("OK"));
            Assert.True(_phone.WaitFor(() => States.ModalState == ModalState.None && Get<IUserMessageHandler>().CurrentMessage == null, 10), "the refusal stays");
            Assert.True(System.IO.File.Exists(saved), "the file loses its name");

            var name = "Splice Box " + Guid.NewGuid().ToString("N").Substring(0, 6);
            Rename(name);

            // The new path keeps the folder and the extension and swaps only the name, e.g.
            // ".../Splice Box 1a2b3c.cmax2".
            var renamed = Path.Combine(Path.GetDirectoryName(saved), name + ".cmax2");
            Assert.True(_phone.WaitFor(() => System.IO.File.Exists(renamed) && !System.IO.File.Exists(saved), 10), "the file is not renamed");
            // The open measure must now point at the renamed file, not the old path.
            Assert.Equal(renamed, _phone.Ui(() => tests.MeasureTest.Measure.FilePath));

            // The name of another measure's file: the file moves beside it, and the measure follows its own file.
            var taken = Path.Combine(Path.GetDirectoryName(saved), "Taken " + Guid.NewGuid().ToString("N").Substring(0, 6) + ".cmax2");
            // A copy takes the wanted name first, so the rename meets an existing file.
            System.IO.File.Copy(renamed, taken);
            Rename(Path.GetFileNameWithoutExtension(taken));
            // Only the old file's disappearance is waited for; the final name is read back from
            // the measure.
            Assert.True(_phone.WaitFor(() => !System.IO.File.Exists(renamed), 10), "the file is not renamed");
            var moved = _phone.Ui(() => tests.MeasureTest.Measure.FilePath);
            // The measure must not have taken the copy's path, yet it must have a file of its own
            // that exists on disk.
            Assert.NotEqual(taken, moved);
            Assert.True(System.IO.File.Exists(moved), "the measure has no file at " + moved);
            // The archive has to list the name the measure ended up with.
            OpenArchive(Path.GetFileName(moved));
            _phone.ToDisconnectedView();
        }

        [Fact]
        public void AFipKeyThatDoesNotVerifyIsRefusedAndNotStored()
        {
            _phone.ToDisconnectedView();
            var selected = _phone.Ui(() => Get<ITestConfigRepository>().SelectedTestConfig.Name);
            // The random name keeps the file apart from any left by earlier runs.
            var key = Downloaded("made-up-" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".mkey");
            // A key file laid out as a FIP key, with a signature that is made up.
            System.IO.File.WriteAllText(key, "<FipKey><Key SerialNumber=\"WifiSimulator\"><Operation Name=\"Autonomous\" Operation=\"add\"/></Key>"
                + "<Signature>" + Convert.ToBase64String(new byte[256]) + "</Signature></FipKey>");
            // The place where an accepted key would be stored; it must stay absent.
            var stored = Path.Combine(_phone.Ui(() => Get<IFilesInfo>().FipKeyDirectoryPath), "CMaxCatalog.mkey");

            OpenTestConfigurations(selected);
            ImportThroughTheChooser(key);
            // The popup's title is the failure report; its first choice is taken to close it.
            Assert.Equal("FIP key import failed", AnswerAlert());
            Assert.False(System.IO.File.Exists(stored), "the key is stored");
            _phone.Ui(() => AndroidApplication.CurrentActivity.OnBackPressed());
            _phone.ToDisconnectedView();
        }

        [Fact]
        public void AMeasureFileAnotherAppHandsOverOpensInTheResultView()
        {
            var saved = SaveACapture();
            // The "-sent" suffix gives the copy a path of its own, so the check below can tell
            // that the handed-over file opened and not the saved one.
            var sent = Downloaded(Path.GetFileNameWithoutExtension(saved) + "-sent.cmax2");
            System.IO.File.Copy(saved, sent);
            _phone.ToDisconnectedView();
            var tests = _phone.Ui(() => Get<TestsSubject>());

            _phone.Ui(() => AndroidApplication.CurrentActivity.DeliverNewIntent(new Intent(Intent.ActionView, Uri.FromFile(new Java.IO.File(sent)))));
            // `?.` covers the time before any measure is loaded, when `Measure` may be null.
            Assert.True(_phone.WaitFor(() => tests.MeasureTest.Measure?.FilePath == sent && States.ApplicationState == ApplicationState.Measure, 30), "the sent measure does not open");
            // The result view's texts must include the verdict "PASS".
            Assert.Contains("PASS", _phone.Ui(() => StartTests.Texts(Application.Current.VisiblePage)));
            _phone.ToDisconnectedView();
        }

        [Fact]
        public void SharingAnArchivedMeasureHandsItsFileToTheChosenApp()
        {
            var saved = SaveACapture();
            // Registers an outside activity for SEND and SEND_MULTIPLE, so the share chooser has
            // an app to offer.
            Android.Content.PM.PackageManager.AddOutsideActivity("com.example.files", "com.example.files.Receive", "Files", Intent.ActionSend, Intent.ActionSendMultiple);
            // Only intents sent after this count are looked at, through `Skip(before)`.
            var before = AndroidApplication.OutsideIntents.Count;

            ActOnArchiveRow(Path.GetFileName(saved), "Share");
            // Sharing first asks for a file format; the .cmax2 choice is answered.
            Assert.True(_phone.WaitFor(() => Page.PendingAlerts.Any(a => a.Choices.Contains("ConnectorMax2 measurement (.cmax2)")), 10), "no file format question");
            _phone.Ui(() => Page.PendingAlerts.First(a => a.Choices.Contains("ConnectorMax2 measurement (.cmax2)")).Answer("ConnectorMax2 measurement (.cmax2)"));
            // The app list is the dialog that has an adapter; `ClickItem(0)` picks its first app.
            Assert.True(_phone.WaitFor(() => AlertDialog.Showing.Any(d => d.Adapter != null), 10), "no app to share with is offered");
            _phone.Ui(() => AlertDialog.Showing.First(d => d.Adapter != null).ClickItem(0));

            Assert.True(_phone.WaitFor(() => AndroidApplication.OutsideIntents.Skip(before).Any(i => i.Intent.Action == Intent.ActionSend), 10), "no SEND intent");
            var send = AndroidApplication.OutsideIntents.Skip(before).First(i => i.Intent.Action == Intent.ActionSend).Intent;
            // The file travels as a content uri in EXTRA_STREAM; `GetFileForUri` maps it back to a
            // file, whose path must be the saved one.
            var stream = (Uri)send.GetParcelableExtra(Intent.ExtraStream);
            Assert.Equal(saved, AndroidX.Core.Content.FileProvider.GetFileForUri(stream).Path);
            _phone.ToDisconnectedView();
        }

        [Fact]
        public void DeletingAnArchivedMeasureRemovesItsFileAndRow()
        {
            var saved = SaveACapture();

            ActOnArchiveRow(Path.GetFileName(saved), "Delete");
            // Confirms the delete with OK; the title is the question.
            Assert.Equal("Delete the selected files?", AnswerAlert("OK"));
            Assert.True(_phone.WaitFor(() => !System.IO.File.Exists(saved), 10), "the file is not deleted");
            // The archive must still be visible and must no longer have a row for the file.
            Assert.True(_phone.WaitFor(() => Application.Current.VisiblePage is CMaxArchivePage && ArchiveTests.Row(Path.GetFileName(saved)) == null, 10), "the row stays");
            _phone.ToDisconnectedView();
        }

        private static T Get<T>() => FipMobile.Droid.FipApplicationAndroid.Current.Container.Get<T>();

        /// <summary>
        /// A file in the phone's download folder, where other apps leave files.
        /// </summary>
        private static string Downloaded(string name)
        {
            // The folder lies under external storage; `CreateDirectory` does nothing if it already
            // exists. Only a path is returned, and no file is created.
            var folder = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "Download");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        /// <summary>
        /// A test configuration file in the download folder: the selected configuration under a new key and name.
        /// </summary>
        private string ExportedSelection(string name)
        {
            var file = Downloaded(name + ".cmax2cfg");
            _phone.Ui(() =>
            {
                // Cloned, so changing the key and name leaves the selected configuration as it is;
                // the new key keeps the copy from sharing the selected one's key.
                var setup = (AnalysisSetup)Get<ITestConfigRepository>().SelectedTestConfig.GetAnalysisSetup().Clone();
                setup.Key = Guid.NewGuid().ToString();
                setup.Name = name;
                // Writes an export file holding just this one setup.
                new TestConfigExportFile(new[] { setup }.ToList()).Save(file);
            });
            return file;
        }

        /// <summary>
        /// Removes the imported configuration again (as the list's delete does); the selection is unchanged.
        /// </summary>
        private void RemoveImported(string selected, string name)
        {
            var imported = _phone.Ui(() => Get<IFilesInfo>().ImportedTestConfigsFilePath);
            OpenTestConfigurations(selected);
            _phone.Ui(() =>
            {
                // Finds the page's view model among its elements' binding contexts; `First` throws
                // if none has one.
                var list = ModalPageTests.Elements(Application.Current.VisiblePage).Select(e => e.BindingContext)
                    .OfType<TestConfigurationsAndAnalysisConfigurationEditionViewModel>().First().TestConfigurationList;
                // `Single` needs exactly one entry with the name; the removal asks for
                // confirmation, which is answered below.
                list.HideOrRemove(list.TestConfigurationsList.Single(c => c.Name == name));
            });
            AnswerAlert();
            _phone.Ui(() => AndroidApplication.CurrentActivity.OnBackPressed());
            // Polls the imported file until the name is gone.
            Assert.True(_phone.WaitFor(() => !System.IO.File.ReadAllText(imported).Contains(name), 10), name + " is not removed");
            Assert.Equal(selected, _phone.Ui(() => Get<ITestConfigRepository>().SelectedTestConfig.Name));
            _phone.ToDisconnectedView();
        }

        /// <summary>
        /// Opens the test configuration page from the selected configuration on the main page.
        /// </summary>
        private void OpenTestConfigurations(string selected)
        {
            _phone.Ui(() => ModalPageTests.TapLabel(selected));
            // `LastOrDefault` gives null on an empty stack, so the check fails quietly instead of
            // throwing.
            Assert.True(_phone.WaitFor(() => Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is TestConfigurationsPage, 10), "the test configuration page does not open");
        }

        /// <summary>
        /// The page's import item opens the file chooser, which answers with the file as a content uri.
        /// </summary>
        private void ImportThroughTheChooser(string file)
        {
            var before = AndroidApplication.OutsideIntents.Count;
            // The import item has no text to match, so it is found by its icon file.
            _phone.Ui(() => Application.Current.MainPage.Navigation.ModalStack.Last().ToolbarItems.First(t => (t.IconImageSource as FileImageSource)?.File == "ic_menu_import.png").Activate());
            Assert.True(_phone.WaitFor(() => AndroidApplication.OutsideIntents.Skip(before).Any(i => i.Intent.Action == Intent.ActionChooser), 10), "no file chooser");
            // A downloads-provider uri built from the file name; `RegisterContent` ties it to the
            // file, so reading the uri reads that file.
            var uri = Uri.Parse("content://com.android.providers.downloads.documents/document/" + Path.GetFileName(file));
            ContentResolver.RegisterContent(uri, file);
            // Answers the chooser as the user would, with Ok and the uri as data.
            AndroidApplication.OutsideIntents.Skip(before).First(i => i.Intent.Action == Intent.ActionChooser).Answer(Result.Ok, new Intent { Data = uri });
        }

        /// <summary>
        /// Waits for a popup, answers it (its first choice unless given) and gives its title.
        /// </summary>
        private string AnswerAlert(string choice = null)
        {
            // Waits up to 20 seconds for any pending popup.
            Assert.True(_phone.WaitFor(() => Page.PendingAlerts.Any(), 20), "no popup");
            return _phone.Ui(() =>
            {
                var alert = Page.PendingAlerts.First();
                // With no choice given the first one is taken; `AnswerAlert("OK")` picks OK by
                // name.
                alert.Answer(choice ?? alert.Choices.First());
                return alert.Title;
            });
        }

        /// <summary>
        /// Connects the simulated probe, which captures by itself, and saves the capture.
        /// </summary>
        private string SaveACapture()
        {
            _phone.ConnectAndCapture();
            var tests = _phone.Ui(() => Get<TestsSubject>());
            // The test is held before Save, so the checks below stay on this capture even if the
            // current test changes.
            var captured = _phone.Ui(() => tests.MeasureTest);
            _phone.Ui(() => Application.Current.VisiblePage.ToolbarItems.First(t => t.Text == "Save").Activate());
            // Waits up to 30 seconds until the test is marked Saved and its file exists.
            Assert.True(_phone.WaitFor(() => captured.IsStateSet(FipTestState.Saved) && System.IO.File.Exists(captured.Measure.FilePath), 30), "no .cmax2 saved");
            return _phone.Ui(() => captured.Measure.FilePath);
        }

        /// <summary>
        /// Opens the archive, which lists the measure file.
        /// </summary>
        private void OpenArchive(string fileName)
        {
            _phone.Ui(() => Application.Current.VisiblePage.ToolbarItems.First(t => (t.IconImageSource as FileImageSource)?.File == "ic_menu_archives.png").Activate());
            // Waits up to 30 seconds for the archive to list the file.
            Assert.True(_phone.WaitFor(() => ArchiveTests.Row(fileName) != null, 30), "no archive row for " + fileName);
        }

        /// <summary>
        /// Opens the archive, long-presses the measure's row and taps the action bar's item.
        /// </summary>
        private void ActOnArchiveRow(string fileName, string action)
        {
            OpenArchive(fileName);
            // A long press starts the action mode, whose menu carries the row actions.
            _phone.Ui(() => ArchiveTests.Row(fileName).PerformLongClick());
            Assert.True(_phone.WaitFor(() => AndroidApplication.CurrentActivity.CurrentActionMode != null, 10), "no action bar");
            _phone.Ui(() =>
            {
                var mode = AndroidApplication.CurrentActivity.CurrentActionMode;
                // The menu offers items by index, so each index up to `Size()` is read, and the
                // item whose `ToString()` equals the action is clicked; `First` throws if there is
                // no such item.
                var items = Enumerable.Range(0, mode.Menu.Size()).Select(mode.Menu.GetItem);
                mode.Click(items.First(i => i.ToString() == action));
            });
        }
    }
}
