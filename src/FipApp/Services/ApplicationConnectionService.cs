/*
 * Connection service that drives the application state machine: connection parameters, test
 * selection, confirmed connections, firmware updates and disconnects each move
 * ApplicationStatesSubject to a matching state. A volatile flag serializes disconnects; Closing
 * and Unknown run on the caller's thread, other reasons in the background while the state switches
 * to Disconnected at once. A debounced wake lock keeps the screen on from five seconds after a
 * confirmed connection until disconnect. Sample observers are allowed only while live video or a
 * capture is shown.
 */
using FipApp.States;
using Ralsanex.Mvvm;
using System.Threading;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.Services;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Xamarin.Essentials;

namespace FipApp.Services
{
    internal class ApplicationConnectionService : ConnectionService
    {
        private readonly ApplicationStatesSubject _applicationStates;
        private readonly TestsSubject _testsSubject;
        /// <summary>
        /// Set while a disconnect runs, so a second Disconnect call only logs and returns. It is
        /// reset when the synchronous call or the background task ends, or at once when there is
        /// nothing to disconnect.
        /// </summary>
        private volatile bool _disconnecting;

        public ApplicationConnectionService(ConnectionInfoBase connectionInfo, FipsListInfo fipsListInfo, ApplicationStatesSubject applicationStates, TestsSubject testsSubject, IUserMessageHandler userMessageViewModel, SampleSubject sampleSubject)
            : base(connectionInfo, fipsListInfo, userMessageViewModel, sampleSubject)
        {
            _applicationStates = applicationStates;
            _testsSubject = testsSubject;
            
            ConnectionInfo.PropertyChanged += ConnectionInfoOnPropertyChanged;
            // An already selected test sets the initial state before the selection handler is
            // attached.
            if (_testsSubject.CurrentModification != null)
            {
                RefreshStateBaseOnSelectedTest();
            }
            _testsSubject.PropertyChanged += TestsSubjectOnPropertyChanged;
        }

        private void ConnectionInfoOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == ConnectionInfoBase.PropertyConnectParameters)
            {
                CheckConnectionInProgress();
            }
        }

        private void TestsSubjectOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TestsSubject.PropertySelectedTest)
            {
                RefreshStateBaseOnSelectedTest();
            }
        }

        private void CheckConnectionInProgress()
        {
            // Connection parameters start a connection only from the Disconnected state; in any
            // other state the change is ignored here.
            if (ConnectionInfo.ConnectParameters != null && _applicationStates.ApplicationState == ApplicationState.Disconnected)
            {
                _applicationStates.SetApplicationState(ApplicationState.ConnectionInProgress);
            }
        }

        private void RefreshStateBaseOnSelectedTest()
        {
            // An in-progress test shows live video, falling back to Disconnected without a valid
            // handle. A saved test shows Measure, or Capture when it is a CaptureFipTest.
            if(_testsSubject.InProgressSelected)
            {
                GoToFipState();
            }
            else
            {
                ApplicationState newState = ApplicationState.Measure;
                if (_testsSubject.MeasureTest is CaptureFipTest)
                {
                    newState = ApplicationState.Capture;
                }
                _applicationStates.SetApplicationState(newState);
            }
        }

        /// <summary>
        /// When a saved test is selected, the selection is changed before the base switch. A saved
        /// micrometric measure goes through ChangeTests with the in-progress test; any other test,
        /// capture tests included, goes through ChangeSelectedTest(true).
        /// </summary>
        public override bool GoToLiveVideoMode()
        {
            if (_testsSubject.InProgressSelected)
            {
                GoToFipState();
            }
            else
            {
                bool changeTest = false;
                if (!(_testsSubject.MeasureTest is CaptureFipTest))
                {
                    SavedMeasureTest savedTest = _testsSubject.MeasureTest as SavedMeasureTest;
                    if (savedTest != null && savedTest.Measure is ICmaxMicrometricMeasure)
                    {
                        _testsSubject.ChangeTests(_testsSubject.InProgressTest, null, true);
                        changeTest = true;
                    }
                }

                if (!changeTest)
                {
                    _testsSubject.ChangeSelectedTest(true);
                }
            }

            return base.GoToLiveVideoMode();
        }

        private void GoToFipState()
        {
            // Without a valid FIP handle, live video is not set and the state drops to
            // Disconnected. Closed is never overwritten, so a shutting-down application stays
            // closed, and Disconnected is not set twice.
            if (!ConnectionInfo.FipHandleIsValid())
            {
                //We fix the state at least
                if (_applicationStates.ApplicationState != ApplicationState.Disconnected &&
                    _applicationStates.ApplicationState != ApplicationState.Closed)
                {
                    _applicationStates.SetApplicationState(ApplicationState.Disconnected);
                }

                return;
            }
            _applicationStates.SetApplicationState(ApplicationState.LiveVideo);
        }

        public override bool ConfirmConnection()
        {
            var valid = base.ConfirmConnection();
            if (!valid)
            {
                return false;
            }

            //Go to the associated FipState
            var state = _applicationStates.ApplicationState;
            // Only a connection that was starting or updating firmware switches to the FIP state;
            // a confirmed connection while a saved measure or capture is shown keeps that state.
            if (state == ApplicationState.ConnectionInProgress || state == ApplicationState.FirmwareUpdateInProgress)
            {
                GoToFipState();
            }

            // Acquire only schedules the screen setting after the settling delay; a disconnect
            // within those five seconds cancels it before the screen changes.
            AcquireWakeLock();
            
            return true;
        }

        public override void Disconnect(DisconnectReason reason, UserMessageType userMessage)
        {
            Log.LogInfo(this, "Entering disconnect command");
            if (!_disconnecting)
            {
                _disconnecting = true;
                //If Closing, we need to wait until it is finished
                //so that we can leave
                if (reason == DisconnectReason.Closing || reason == DisconnectReason.Unknown)
                {
                    SynchronousDisconnect(reason, userMessage);
                }
                else if (_applicationStates.ApplicationState != ApplicationState.Disconnected)
                {
                    AsynchronousDisconnect(reason, userMessage);
                }
                else
                {
                    // For other reasons there is nothing to disconnect when already Disconnected,
                    // so the guard is released immediately.
                    _disconnecting = false;
                }

            }
            else
            {
                Log.LogInfo(this, "Disconnection already in progress");
            }
            Log.LogInfo(this, "Exiting disconnect command");
        }

        private void AsynchronousDisconnect(DisconnectReason reason, UserMessageType userMessage)
        {
            // The flag is released only when the background disconnect finishes, so Disconnect
            // calls made meanwhile are logged and ignored.
            TaskRunner.Current.Run(() =>
            {
                try
                {
                    PerformDisconnect(reason, userMessage);
                }
                finally
                {
                    _disconnecting = false;
                }
            });

            //Go direct to disconnected state
            if (_applicationStates.ApplicationState == ApplicationState.LiveVideo
                || _applicationStates.ApplicationState == ApplicationState.ConnectionInProgress
                || _applicationStates.ApplicationState == ApplicationState.FirmwareUpdateInProgress
                || _applicationStates.ApplicationState == ApplicationState.CaptureInProgress)
            {
                // The state changes on the caller's thread right after the task is queued, so it
                // can be Disconnected before the background disconnect completes. States outside
                // the four listed, such as Measure or Capture, are kept.
                if (reason != DisconnectReason.Closing)
                {
                    _applicationStates.SetApplicationState(ApplicationState.Disconnected);
                }
            }
        }

        private void SynchronousDisconnect(DisconnectReason reason, UserMessageType userMessage)
        {
            _disconnecting = true;
            try
            {
                PerformDisconnect(reason, userMessage);

                if (_applicationStates.ApplicationState == ApplicationState.LiveVideo
                    || _applicationStates.ApplicationState == ApplicationState.ConnectionInProgress
                    || _applicationStates.ApplicationState == ApplicationState.FirmwareUpdateInProgress
                    || _applicationStates.ApplicationState == ApplicationState.CaptureInProgress)
                {
                    // With Closing the state is left as it is, so the closing code can set Closed
                    // itself. Unknown moves an active connection to Disconnected once the
                    // disconnect has returned.
                    if (reason != DisconnectReason.Closing)
                    {
                        _applicationStates.SetApplicationState(ApplicationState.Disconnected);
                    }
                }
            }
            finally
            {
                _disconnecting = false;
            }
        }
        
        private void PerformDisconnect(DisconnectReason reason, UserMessageType userMessage)
        {
            try
            {
                Log.LogInfo(this, "Entering disconnection");
                base.Disconnect(reason, userMessage);
                ReleaseWakeLock();

                Log.LogInfo(this, "Exiting disconnection");
            }
            finally
            {
                // The new-test probe information is cleared in the finally block, so it is reset
                // even when the base disconnect throws.
                _testsSubject.NewTestInfo.SetProbeInfo("", "", "", true, true);
            }
        }

        protected override void DisplayDisconnectionUserMessage(UserMessageType userMessage)
        {
            // The disconnection message is suppressed while any modal page is open.
            if(_applicationStates.ModalState == ModalState.None)
            {
                base.DisplayDisconnectionUserMessage(userMessage);
            }
        }

        public override void UpdateFirmware(Ralsanex.Fip.ViewModels.ViewModels.Firmware.IFirmwareUpdateObserver firmwareObserver)
        {
            // Setting FirmwareUpdateInProgress first lets ConfirmConnection move to the FIP state
            // after the update, and lets a disconnect during the update switch to Disconnected.
            _applicationStates.SetApplicationState(ApplicationState.FirmwareUpdateInProgress);
            base.UpdateFirmware(firmwareObserver);
        }

        public override bool CanCallSampleObservers()
        {
            var state = _applicationStates.ApplicationState;

            // Only LiveVideo, CaptureInProgress and Capture return true; Measure, Disconnected and
            // every other state return false.
            if (state == ApplicationState.LiveVideo
                || state == ApplicationState.CaptureInProgress
                || state == ApplicationState.Capture)
            {
                return true;
            }

            return false;
        }

        
        private ApplicationConnectionService.WakeLockHandler _wakeLock = new WakeLockHandler();

        /// <summary>
        /// Debounces DeviceDisplay.KeepScreenOn. SetTargetState arms a one-shot timer when the
        /// requested value differs from the applied one and disarms it when they match, so short
        /// on/off sequences never reach the display.
        /// </summary>
        private class WakeLockHandler
        {
            /// <summary>
            /// Milliseconds a connection must last before the screen is kept on; Release uses no
            /// delay.
            /// </summary>
            private const int settlingDelay = 5000;
            
            private Timer timer;
            private bool _targetState;
            /// <summary>
            /// Last value applied to KeepScreenOn, while _targetState is the last value requested.
            /// </summary>
            private bool _currentState;

            public WakeLockHandler()
            {
                // Created disarmed; the timer object is also the lock shared by the callback and
                // SetTargetState.
                timer = new Timer(TimerDelegate, null, Timeout.Infinite, Timeout.Infinite);
            }

            private void TimerDelegate(object state)
            {
                lock (timer)
                {
                    // A request made while the timer was firing may already have restored the
                    // applied value, leaving nothing to apply.
                    if (_targetState == _currentState)
                    {
                        return; //Same state, race condition
                    }

                    _currentState = _targetState;
                }

                // KeepScreenOn is set on the UI thread through TaskRunner.
                TaskRunner.Current.RunOnUiThread(() =>
                {
                    Log.LogDebug(this, string.Format("setting wakelock: {0}", _currentState));

                    DeviceDisplay.KeepScreenOn = _currentState;
                });
            }

            public void Acquire()
            {
                SetTargetState(true, settlingDelay);
            }

            public void Release()
            {
                SetTargetState(false, 0);
            }

            /// <summary>
            /// Example: Acquire arms the timer for 5000 ms. A Release 2 s later finds target false
            /// equal to applied false and disarms it, so the screen setting never changes. A second
            /// Acquire before the timer fires restarts the 5000 ms.
            /// </summary>
            private void SetTargetState(bool state, int debounceDelay)
            {
                lock (timer)
                {
                    _targetState = state;
                    if (_currentState != state)
                    {
                        timer.Change(debounceDelay, Timeout.Infinite);
                    }
                    else
                    {
                        timer.Change(Timeout.Infinite, Timeout.Infinite);
                    }
                }
            }
        }
        
        private void AcquireWakeLock()
        {
            _wakeLock.Acquire();
        }

        private void ReleaseWakeLock()
        {
            _wakeLock.Release();
        }

    }
}
