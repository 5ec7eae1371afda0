/*
 * Runs the device connection lifecycle. `Connect` stores the parameters and starts `ConnectAsync`
 * in the background; that method calls the API, records the outcome in `FipsListInfo`, then
 * publishes the handle on `ConnectionInfo`. `ConfirmConnection` later starts live video and
 * sampling. One lock guards the cancel flag, the parameters and the handle publication, so
 * `CancelConnect` can interleave with a pending connect. `Disconnect` tears the connection down
 * and resets `ConnectionInfo`. Firmware updates are followed through property-change events of the
 * update object.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.ViewModels.Firmware;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Services
{
    public class ConnectionService : IConnectionService
    {
        private readonly object _connectionLock;
        private FipFirmwareUpdate _firmwareUpdate;
        private IFirmwareUpdateObserver _firmwareObserver;
        /// <summary>
        /// Set by `CancelConnect` and reset by `Connect`. It is checked before the API connect,
        /// after it, and in `ConfirmConnection`.
        /// </summary>
        private bool _connectionCancelled;
        private readonly CancelConnectCommand _cancelConnectCommand;
        protected readonly IUserMessageHandler UserMessageViewModel;
        private readonly SampleSubject _sampleSubject;

        public ConnectionService(ConnectionInfoBase connectionInfo, FipsListInfo fipsListInfo,
            IUserMessageHandler userMessageViewModel,
            SampleSubject sampleSubject)
        {
            ConnectionInfo = connectionInfo;
            FipsListInfo = fipsListInfo;
            UserMessageViewModel = userMessageViewModel;
            _sampleSubject = sampleSubject;
            // The sample subject gets this service before the lock and cancel command exist, so it
            // may only keep the reference during initialisation.
            _sampleSubject.Initialize(this);
            _connectionLock = new object();
            _cancelConnectCommand = new CancelConnectCommand(this);
        }

        public ConnectionInfoBase ConnectionInfo { get; private set; }
        public FipsListInfo FipsListInfo { get; private set; }

        public ICommand CancelConnectionCommand { get { return _cancelConnectCommand; } }

        /// <summary>
        /// Cancel command run off the main thread. It can execute only while cancelling is enabled
        /// and no cancel is already running, which blocks a second cancel during the first.
        /// </summary>
        private class CancelConnectCommand : DelegateCommandNotOnMainThread, ITextCommand
        {
            private readonly ConnectionService _connectionService;
            private bool _canCancel;
            private bool _executing;

            public string Text { get; private set; }

            public CancelConnectCommand(ConnectionService connectionService)
            {
                _connectionService = connectionService;
                Text = Resources.Properties.Fip.Resources.Cancel;
            }

            public bool CanCancel
            {
                get { return _canCancel; }
                set
                {
                    _canCancel = value;
                    // Raised on every set so bound buttons re-query `CanExecute`.
                    RaiseCanExecuteChanged();
                }
            }

            protected override void ExecuteNotOnMainThread(object parameter)
            {
                _executing = true;
                RaiseCanExecuteChanged();
                _connectionService.CancelConnect();
                _executing = false;
                RaiseCanExecuteChanged();
            }

            public override bool CanExecute(object parameter)
            {
                return _canCancel && !_executing;
            }
        }

        public virtual void Disconnect(DisconnectReason reason, UserMessageType userMessage)
        {
            FipHandle fipHandle = ConnectionInfo.FipHandle;
            // Guards against re-entry: returns if a disconnect is already under way on this handle
            // or there is no device.
            if (fipHandle.Disconnecting || fipHandle == FipHandle.Invalid)
                return;

            try
            {
                fipHandle.Disconnecting = true;
                FipsListInfo.Disconnect(reason, fipHandle.Descriptor);

                try
                {
                    // Whether the user asked for the disconnect is recorded on the descriptor
                    // before the API disconnect runs.
                    fipHandle.Descriptor.UserDisconnection = (reason == DisconnectReason.RequestByUser);
                    CmaxApi.Current.Fip.Disconnect(fipHandle);
                }
                finally
                {
                    // FipsListInfo modification must be done before resetting connection parameters
                    ConnectionInfo.ConnectParameters = null;
                    ConnectionInfo.FipHandle = FipHandle.Invalid;
                }
            }
            finally
            {
                //  Display UserMessage
                if ((reason == DisconnectReason.Unknown) ||
                    (reason == DisconnectReason.RequestByUser) &&
                    (userMessage == UserMessageType.ConnectionCancelledForMobile))
                {
                    DisplayDisconnectionUserMessage(userMessage);
                }
            }
        }

        public virtual bool GoToLiveVideoMode()
        {
            return ConnectionInfo.FipHandleIsValid();
        }

        public virtual bool CanCallSampleObservers()
        {
            return true;
        }

        public virtual void Disconnect(DisconnectReason reason)
        {
            Disconnect(reason, UserMessageType.ConnectionNotValid);
        }

        public void Connect(ConnectParameters connectParameters)
        {
            // Clears and persists the previous auto-connect choice before a new attempt; a
            // successful connect sets it again.
            FipsListInfo.ResetAutoConnect();
            lock (_connectionLock)
            {
                // Resets the flag, enables cancel and stores the parameters together, so
                // `ConnectAsync` reads a consistent state.
                _connectionCancelled = false;
                _cancelConnectCommand.CanCancel = true;
                ConnectionInfo.ConnectParameters = connectParameters;
            }
            // Connecting happens on a background task, so `Connect` returns before the device is
            // connected.
            TaskRunner.Current.Run(ConnectAsync);
        }

        public virtual bool ConfirmConnection()
        {
            lock (_connectionLock)
            {
                // If a cancel arrived, disconnects and returns false. Otherwise live video and
                // then sampling start under the lock, so a cancel cannot interleave with them.
                if (CheckIfConnectionCancelled())
                    return false;

                _sampleSubject.StartLiveVideo();
                _sampleSubject.StartSampling();
            }
            return ConnectionInfo.FipHandle.IsValid;
        }

        private bool CheckIfConnectionCancelled()
        {
            // C# locks are re-entrant, so this is also safe when called from inside
            // `ConfirmConnection`'s lock.
            lock (_connectionLock)
            {
                if (!_connectionCancelled)
                    return false;

                Disconnect(DisconnectReason.RequestByUser);
                return true;
            }
        }

        public void CancelConnect()
        {
            lock(_connectionLock)
            {
                ConnectParameters connectParameters = ConnectionInfo.ConnectParameters;
                // Only acts while parameters are set. `Disconnect` clears them, so a second cancel
                // does nothing.
                if (connectParameters != null)
                {
                    _connectionCancelled = true;
                    CmaxApi.Current.Fip.CancelConnection(connectParameters);
                    Disconnect(DisconnectReason.RequestByUser, UserMessageType.Undefined);
                }
            }
        }

        private void ConnectAsync()
        {
            ConnectParameters cp;
            lock (_connectionLock)
            {
                if (_connectionCancelled)
                    return;
                cp = ConnectionInfo.ConnectParameters;
            }

            FipHandle cx;
            try
            {
                // The blocking API call runs outside the lock, so `CancelConnect` can take the
                // lock and cancel the pending attempt meanwhile. On an exception, the error is
                // logged and `ConnectionInfo` is left untouched.
                cx = CmaxApi.Current.Fip.Connect(cp);
            }
            catch (Exception e)
            {
                Log.LogException(this, e);
                return;
            }
            lock (_connectionLock)
            {
                _cancelConnectCommand.CanCancel = true;
                if (!cx.IsValid)
                {
                    // A failed connect excludes the device from auto reconnect, but the invalid
                    // handle is still published below.
                    FipsListInfo.AddToNotAutoReconnectList(cp.Descriptor);
                }
                else
                {
                    // Cancelled while the API call was running: the new connection is closed as a
                    // user disconnect and never published.
                    if (_connectionCancelled)
                    {
                        FipsListInfo.Disconnect(DisconnectReason.RequestByUser, cx.Descriptor);
                        cx.Descriptor.UserDisconnection = true;
                        CmaxApi.Current.Fip.Disconnect(cx);
                        return;
                    }

                    FipOptionsOperationResult fipOptionsOperationResult = CmaxApi.Current.Fip.ProcessOptions(cx);

                    // Only activation by activation code shows the success message, with the
                    // serial number filled into it.
                    if (fipOptionsOperationResult == FipOptionsOperationResult.ActivatedFromActivationCode)
                    {
                        DisplayFipKeyActivationSucces(cx.Descriptor.SerialNumber);
                    }

                    FipsListInfo.SetAutoConnect(cx.Descriptor);
                    // Auto analysis is enabled only when the device supports it and the parameters
                    // request it.
                    cx.Controls.AutoAnalysis = cx.Capability.SupportAnalysis && cp.AutoAnalysis;
                }
                // Publishing the handle triggers `ConnectionInfo`'s measure-info update and then
                // its listeners.
                ConnectionInfo.FipHandle = cx;
            }
        }

        public virtual void UpdateFirmware(IFirmwareUpdateObserver firmwareObserver)
        {
            _firmwareObserver = firmwareObserver;
            // `UpdatingFirmware` is true from here until the completion event clears the field.
            _firmwareUpdate = CmaxApi.Current.Fip.UpdateFirmware(ConnectionInfo.FipHandle);
            _firmwareUpdate.PropertyChanged += FirmwareUpdateOnPropertyChanged;
        }

        public bool UpdatingFirmware
        {
            get { return _firmwareUpdate != null; }
        }

        private void FirmwareUpdateOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Progress and start events forward the current progress, and an observer is optional.
            if ((e.PropertyName == FipFirmwareUpdate.PropertyProgress) ||
                (e.PropertyName == FipFirmwareUpdate.PropertyStarted))
            {
                if (_firmwareObserver != null)
                {
                    _firmwareObserver.UpdateProgress(_firmwareUpdate.Progress);
                }
            }
            else if (e.PropertyName == FipFirmwareUpdate.PropertyCompleted)
            {
                // On completion it unsubscribes and reads `Failed` before clearing the field, then
                // reports the result to the observer.
                _firmwareUpdate.PropertyChanged -= FirmwareUpdateOnPropertyChanged;
                bool failed = _firmwareUpdate.Failed;
                _firmwareUpdate = null;
                if (_firmwareObserver != null)
                {
                    _firmwareObserver.Complete(failed);
                }
            }
        }

        protected virtual void DisplayDisconnectionUserMessage(UserMessageType userMessage)
        {
            UserMessageDetail userMessageDetail = UserMessageDetail.CreateMessage(userMessage);
            // On mobile, a `ConnectionNotValid` message is completed automatically after blocking
            // the calling thread for 1000 ms. Other platforms show the message with an empty
            // callback.
            if (RunningDevice.Current.PlatformType.IsMobile())
            {
                UserMessageViewModel.SetMessage(userMessageDetail);
                if (userMessage == UserMessageType.ConnectionNotValid)
                {
                    TaskRunner.Current.Sleep(1000);
                    UserMessageViewModel.CompleteMessage(userMessageDetail);
                }
            }
            else
            {
                UserMessageViewModel.SetMessage(userMessageDetail, x => {});
            }
        }

        protected void DisplayFipKeyActivationSucces(string serialNumber)
        {
            // Here, we assume that this message will always be formatted
            UserMessageDetail userMessageDetail = UserMessageDetail.CreateMessage(UserMessageType.FipKeyActivationSuccess);
            userMessageDetail.Message = String.Format(userMessageDetail.Message, serialNumber);

            UserMessageViewModel.SetMessage(userMessageDetail, x => {});
        }
    }
}
