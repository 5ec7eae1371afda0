using System;
using System.IO;
using System.Linq;
using System.Threading;
using FipApp.States;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Xamarin.Forms;
using Xunit;

namespace FipMobile.Tests
{
    /// <summary>
    /// Starts the program as the phone does (MainActivity on a data folder of its own, the probe simulator switched
    /// on by its setting, no real probe address) on a UI thread that pumps the Android and Forms queues.
    /// One program a test run: its container and services are static.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private readonly Thread _uiThread;
        private readonly BlockingQueue _work = new BlockingQueue();
        private volatile bool _stop;

        public Phone()
        {
            // These are set before MainActivity starts, so the program reads them on startup.
            Environment.SetEnvironmentVariable("FIPMOBILE_SIMULATION", "1");
            Environment.SetEnvironmentVariable("FIPMOBILE_PROBE_ADDRESS", "127.0.0.1");
            // A new folder per run means every run starts on first-launch data: the disclosure and
            // the factory configuration.
            Root = Path.Combine(Path.GetTempPath(), "fipmobile-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            // The data root points at that folder before the activity starts.
            Android.App.Application.SetDataRoot(Root);

            var started = new ManualResetEventSlim();
            _uiThread = new Thread(() =>
            {
                // The main looper is prepared on this thread before Attach, and before started is
                // set, so the activity starts on a looper that exists.
                Android.OS.Looper.PrepareMainLooper();
                MainLoop.Attach();
                started.Set();
                while (!_stop)
                {
                    // All three queues are drained each turn. The thread sleeps only when none of
                    // them ran anything, which keeps an idle loop from spinning.
                    var pumped = Android.OS.Looper.MainLooper.RunPending() + MainLoop.RunPending() + _work.RunPending();
                    if (pumped == 0)
                    {
                        Thread.Sleep(5);
                    }
                }
            }) { IsBackground = true, Name = "phone UI" };
            _uiThread.Start();
            started.Wait();

            Ui(() =>
            {
                var context = Android.App.Application.Context;
                context.StartActivity(new Android.Content.Intent(context, typeof(FipMobile.Droid.MainActivity)));
            });
            Assert.True(WaitFor(() => Application.Current?.MainPage != null, 30), "the application shows no page");
            // The disclosure shows only on a first launch. If it does not appear within 10
            // seconds, Disclosure stays null.
            if (WaitFor(() => Application.Current.VisiblePage is FipMobile.UiNew.PermissionDisclosurePage, 10))
            {
                Disclosure = Ui(() => (FipMobile.UiNew.PermissionDisclosurePage)Application.Current.VisiblePage);
            }
        }

        public string Root { get; }

        /// <summary>
        /// The first-launch disclosure the program showed at the start; null when it did not show.
        /// </summary>
        public FipMobile.UiNew.PermissionDisclosurePage Disclosure { get; }

        /// <summary>
        /// Closes the first-launch disclosure (two pages, Next) if it is open.
        /// </summary>
        public void PassDisclosure()
        {
            if (Ui(() => Application.Current.VisiblePage is FipMobile.UiNew.PermissionDisclosurePage))
            {
                // The disclosure has two pages, and each takes one Next.
                Ui(() => StartTests.TapButton("Next"));
                Ui(() => StartTests.TapButton("Next"));
            }

            Assert.True(WaitFor(() => !(Application.Current.VisiblePage is FipMobile.UiNew.PermissionDisclosurePage), 10), "the disclosure stays open");
        }

        internal static T Get<T>() => FipMobile.Droid.FipApplicationAndroid.Current.Container.Get<T>();

        /// <summary>
        /// Ends an action bar, closes the modal pages, lets the probe go, and a capture or measure on screen gives way to
        /// the disconnected view, whose Start live video takes a tap once the probe is detected again.
        /// </summary>
        public void ToDisconnectedView()
        {
            PassDisclosure();
            // An open action bar is ended first; when none is open, nothing happens.
            Ui(() => Android.App.Application.CurrentActivity.CurrentActionMode?.Finish());
            // Modal pages close one back at a time. If a back does not shrink the stack, the
            // assert fails the test instead of looping forever.
            while (Ui(() => Application.Current.MainPage.Navigation.ModalStack.Count) > 0)
            {
                var count = Ui(() => Application.Current.MainPage.Navigation.ModalStack.Count);
                Ui(() => Android.App.Application.CurrentActivity.OnBackPressed());
                Assert.True(WaitFor(() => Application.Current.MainPage.Navigation.ModalStack.Count < count, 10), "a modal page stays open");
            }

            var connection = Ui(() => Get<ConnectionInfoBase>());
            if (Ui(() => connection.FipHandleIsValid()))
            {
                Ui(() => Get<DisconnectCommand>().Execute(null));
                Assert.True(WaitFor(() => !connection.FipHandleIsValid(), 30), "the probe does not disconnect");
            }

            // Sampling that outlives the probe lets the next connection go as well (its loop disconnects once more).
            Assert.True(WaitFor(() => !Get<SampleSubject>().SamplingRunning, 10), "sampling goes on");

            // Go to live video is run only when the application is not already disconnected.
            if (Ui(() => Get<ApplicationStatesSubject>().ApplicationState != ApplicationState.Disconnected))
            {
                Ui(() => Get<GoToLiveVideoCommand>().Execute(null));
            }

            Assert.True(WaitFor(() => StartTests.CanTap("Start live video"), 30), "Start live video does not take a tap");
        }

        /// <summary>
        /// From the disconnected view, Start live video connects the simulated probe (an older firmware is not updated),
        /// which captures by itself; its first fiber is graded Pass.
        /// </summary>
        public void ConnectAndCapture()
        {
            ToDisconnectedView();
            Ui(() => StartTests.TapButton("Start live video"));
            // An older firmware's question is answered without updating; then the automatic
            // capture is awaited.
            Assert.True(WaitFor(() => ProbeTests.AnswerFirmwareQuestion() || Get<ApplicationStatesSubject>().ApplicationState == ApplicationState.Capture, 60), "no capture");
            var graded = Ui(() => Get<TestsSubject>().MeasureTest.Measure.MeasureConnector.Fibers.First().InspectionResult);
            var info = Ui(() => Get<ConnectionInfoBase>().FipHandle.MeasureInfo);
            // The failure message carries the capture state and focus quality of the selected
            // fiber.
            Assert.True(graded == InspectionResult.Pass, "the first fiber is graded " + graded + " (" + info.CaptureState + ", focus " + info.Connector.GetSelectedFiber().FocusQuality + ")");
        }

        /// <summary>
        /// The app launched again: the activity goes if it has not (its application sleeps and lets the probe go), then
        /// MainActivity starts again and shows the application (in the same process: the container is static).
        /// </summary>
        public void Relaunch()
        {
            var activity = Ui(() => Android.App.Application.CurrentActivity);
            Ui(() => activity?.Finish());
            // A null activity counts as gone.
            Assert.True(WaitFor(() => activity == null || activity.IsDestroyed, 30), "the activity does not go");

            // A new process starts on the disconnected view, not on the capture the last one showed.
            Ui(() => Get<GoToLiveVideoCommand>().Execute(null));
            Ui(() =>
            {
                var context = Android.App.Application.Context;
                context.StartActivity(new Android.Content.Intent(context, typeof(FipMobile.Droid.MainActivity)));
            });
            // The current activity must be a new instance, not the finished one.
            Assert.True(WaitFor(() => Android.App.Application.CurrentActivity is FipMobile.Droid.MainActivity current && current != activity && Application.Current.MainPage != null, 30), "the application is not shown again");
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it.
        /// </summary>
        public void Ui(Action action) => Ui(() => { action(); return 0; });

        /// <summary>
        /// Blocks the caller until the UI thread has run the function. An exception thrown there is
        /// rethrown here with the original as its inner exception.
        /// </summary>
        public T Ui<T>(Func<T> func)
        {
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                // After 60 seconds with no answer, the caller gets a TimeoutException instead of
                // hanging.
                if (!done.Wait(TimeSpan.FromSeconds(60)))
                {
                    throw new TimeoutException("the UI thread did not answer");
                }
            }

            if (error != null)
            {
                throw new Exception("on the UI thread: " + error.Message, error);
            }

            return result;
        }

        /// <summary>
        /// Waits until the condition, checked on the UI thread, holds.
        /// </summary>
        public bool WaitFor(Func<bool> condition, int seconds)
        {
            // When seconds is zero or less, the condition is never checked and the result is
            // false. Otherwise it is checked on the UI thread about every 50 milliseconds.
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
            {
                if (Ui(condition))
                {
                    return true;
                }

                Thread.Sleep(50);
            }

            return false;
        }

        public void Dispose()
        {
            // The UI loop stops at its next turn; Join waits at most 5 seconds for it.
            _stop = true;
            _uiThread.Join(TimeSpan.FromSeconds(5));

            // The program logs into its files folder: its log stops and the last lines are written before the folder goes.
            Ralsanex.Mvvm.Log.Initialize(new Ralsanex.Mvvm.DebugLogWriter(Ralsanex.Mvvm.LogLevel.Disabled), "tests");
            Thread.Sleep(500);
            // An IOException from files still held open is ignored, so disposal never fails and
            // the folder may stay behind.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }

        private sealed class BlockingQueue
        {
            private readonly System.Collections.Concurrent.ConcurrentQueue<Action> _actions = new System.Collections.Concurrent.ConcurrentQueue<Action>();

            public void Add(Action action) => _actions.Enqueue(action);

            public int RunPending()
            {
                var count = 0;
                // Actions added while draining are run in the same call.
                while (_actions.TryDequeue(out var action))
                {
                    action();
                    count++;
                }

                return count;
            }
        }
    }

    /// <summary>
    /// Every class in the phone collection shares one Phone, and xUnit runs those classes one at a
    /// time.
    /// </summary>
    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<Phone>
    {
    }
}
