/*
 * Drives one probe connection from request to live video. ConnectFip subscribes to ConnectionInfo
 * and asks the connection service to connect, and the first FipHandle change then runs
 * ConfirmConnection. That check reports failed connections, runs the probe error validation and,
 * depending on the compatibility status, goes on to live video, asks the user about a firmware or
 * fingerprint update, or disconnects. A positive answer starts the service's firmware update with
 * this object as the IFirmwareUpdateObserver, so it then receives UpdateProgress and Complete.
 * Progress and question messages are kept in fields so RemoveAnyProgress can close them before
 * each new step.
 */
using System;
using System.ComponentModel;
using System.Text;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.ViewModels;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.Services;
using Ralsanex.Fip.ViewModels.ViewModels.Firmware;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.Connection
{
    public class ConnectionViewModel : BaseViewModel, IFirmwareUpdateObserver
    {
        private readonly IConnectionService _connectionService;
        private readonly ITestConfigRepository _testConfigRepository;
        private readonly UserPreferencesModel _userPreferences;
        private readonly NewTestInfo _newTestInfo;

        protected readonly IUserMessageHandler UserMessageHandler;
        protected readonly ProbeErrorViewModel ProbeErrorViewModel;

        /// <summary>
        /// Parameters of the last ConnectFip call. When set, its ConnectionStatus is used instead
        /// of the handle's when a failed connection is reported.
        /// </summary>
        private ConnectParameters _connectParameters;
        private UserMessageDetail _connectionInProgressMessage;
        private UserMessageDetail _firmwareProgressMessage;
        /// <summary>
        /// The pending firmware or fingerprint question. It is cleared when the answer arrives.
        /// </summary>
        private UserMessageDetail _message;

        public ConnectionViewModel(IConnectionService connectionService, ViewModelFactory viewModelFactory,
            ITestConfigRepository testConfigRepository, NewTestInfo newTestInfo, UserPreferencesModel userPreferences, ConnectionInfoBase connectionInfo)
        {
            _connectionService = connectionService;
            _testConfigRepository = testConfigRepository;
            _newTestInfo = newTestInfo;
            _userPreferences = userPreferences;
            ConnectionInfo = connectionInfo;
            UserMessageHandler = viewModelFactory.Get<IUserMessageHandler>();
            ProbeErrorViewModel = viewModelFactory.GetViewModel<ProbeErrorViewModel>();
        }

        protected ConnectionInfoBase ConnectionInfo { get; private set; }

        public System.Windows.Input.ICommand CancelConnectionCommand
        {
            get { return _connectionService.CancelConnectionCommand; }
        }

        /// <summary>
        /// Subscribing before Connect means a FipHandle change raised during that call is still
        /// seen. ConfirmConnection removes the handler again, so only the first handle change after
        /// each call is handled.
        /// </summary>
        public void ConnectFip(FipDescriptor fip, bool autoConnect)
        {
            ConnectionInfo.PropertyChanged += ConnectionInfoOnPropertyChanged;

            _connectParameters = CreateConnectParameters(fip);
            _connectionService.Connect(_connectParameters);
        }

        /// <summary>
        /// Derived classes can override this to add parameters. The base only copies the
        /// repository's InspectionAnalysis setting into AutoAnalysis.
        /// </summary>
        protected virtual ConnectParameters CreateConnectParameters(FipDescriptor fip)
        {
            return new ConnectParameters(fip) { AutoAnalysis = _testConfigRepository.InspectionAnalysis };
        }

        private void ConnectionInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ConnectionInfoBase.PropertyFipHandle)
            {
                ConfirmConnectionAndSetState();
            }
        }

        /// <summary>
        /// A refused connection goes through InvalidateProbeState, which leaves the connection open
        /// while the service reports a firmware update in progress.
        /// </summary>
        private void ConfirmConnectionAndSetState()
        {
            if (ConfirmConnection())
            {
                SetLiveVideoProbeState();
            }
            else
            {
                InvalidateProbeState(DisconnectReason.RequestByUser);
            }
        }

        /// <summary>
        /// Returns true only when the handle is valid, passes ValidateChinaLock and needs no
        /// blocking firmware step. Every other path returns false, and any user message is raised
        /// here before returning.
        /// </summary>
        protected virtual bool ConfirmConnection()
        {
            ConnectionInfo.PropertyChanged -= ConnectionInfoOnPropertyChanged;

            FipHandle handle = ConnectionInfo.FipHandle;
            if (!handle.IsValid)
            {
                RemoveAnyProgress();
                // The status stored in the connect parameters wins. The handle's own status is
                // used only when no parameters were stored.
                FipConnectionStatus status = _connectParameters == null
                    ? handle.ConnectionStatus
                    : _connectParameters.ConnectionStatus;
                switch (status)
                {
                    // Unknown and incompatible failures end without a message. Any other status is
                    // converted into a user message.
                    case FipConnectionStatus.UnKnown:
                    case FipConnectionStatus.Incompatible:
                        break;
                    default:

                        var message = UserMessageDetail.CreateMessage(status.Convert());
                        UserMessageHandler.SetMessage(message);
                        break;
                }

                return false;
            }

            if (!ProbeErrorViewModel.ValidateChinaLock(handle))
            {
                return false;
            }

            bool liveVideoReady;
            // Trace: Ready gives false with liveVideoReady true, so the connection is confirmed.
            // ServiceMode gives false with liveVideoReady false, so it is refused. A recommended
            // firmware update while the service is already updating gives true, which is refused
            // here but kept open by InvalidateProbeState.
            if (!CheckIfFirwareNeedUpdate(handle, out liveVideoReady))
            {
                if (liveVideoReady)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the service's UpdatingFirmware flag after a question is raised, otherwise false.
        /// liveVideoReady becomes false only in the fingerprint and service mode cases.
        /// </summary>
        private bool CheckIfFirwareNeedUpdate(FipHandle handle, out bool liveVideoReady)
        {
            liveVideoReady = true;
            RemoveAnyProgress();

            if (CanHandleFirwareUpdateWithoutAskingUser(handle))
            {
                return false;
            }

            switch (handle.Compatibility.Status)
            {
                case FipCompatibilityStatus.FirmwareUpdateRecommended:
                    _message = UserMessageDetail.CreateMessage(UserMessageType.QuestionProbeUpdateRequest);
                    UserMessageHandler.SetMessage(_message, OnFirmwareUpdateAnswer);
                    // The answer arrives later through OnFirmwareUpdateAnswer. If no update is
                    // running yet, this returns false with liveVideoReady true, so live video
                    // starts while the question is still open.
                    return _connectionService.UpdatingFirmware;
                case FipCompatibilityStatus.FingerPrintRecommended:
                    _message = UserMessageDetail.CreateMessage(UserMessageType.QuestionFingerPrintRecommended);
                    // A fingerprint recommendation blocks live video, so the caller refuses the
                    // connection unless the service is updating.
                    liveVideoReady = false;
                    UserMessageHandler.SetMessage(_message, OnFirmwareUpdateAnswer);
                    return _connectionService.UpdatingFirmware;
                case FipCompatibilityStatus.ServiceMode:
                    UserMessageHandler.SetMessage(UserMessageType.ProbeInServiceMode);
                    liveVideoReady = false;
                    return false;
            }

            // SofwareUpdateRecommended with its warning enabled, and any other status not listed,
            // reaches here and goes on to live video.
            return false;
        }

        private void InvalidateProbeState(DisconnectReason reason)
        {
            // FirmwareUpdateCompleted always disconnects. Any other reason is ignored while the
            // service reports UpdatingFirmware, so a running update is not cut off.
            if (!_connectionService.UpdatingFirmware || reason == DisconnectReason.FirmwareUpdateCompleted)
            {
                _connectionService.Disconnect(reason);
            }
        }

        /// <summary>
        /// Records the probe's serial number, name, firmware version (empty when it is null),
        /// MfReady flag and whether its type is not LF into the new-test info. It then confirms the
        /// connection with the service through TaskRunner.
        /// </summary>
        private void SetLiveVideoProbeState()
        {
            var descriptor = ConnectionInfo.FipHandle.Descriptor;
            var compatibility = ConnectionInfo.FipHandle.Compatibility;
            var firmwareVersion = descriptor.FirmwareVersion == null ? string.Empty : descriptor.FirmwareVersion.ToString();

            _newTestInfo.SetProbeInfo(descriptor.SerialNumber, descriptor.Name, firmwareVersion, compatibility.MfReady, descriptor.Type != ProbeType.LF);

            TaskRunner.Current.Run(() =>
            {
                // A false confirmation from the service is handled like a user's disconnect
                // request.
                if (_connectionService.ConfirmConnection() == false)
                {
                    InvalidateProbeState(DisconnectReason.RequestByUser);
                }
            });
        }

        /// <summary>
        /// Shows a cancellable progress message only for fingerprint-mode probes that have connect
        /// parameters. Answering Right runs the service's cancel command.
        /// </summary>
        public void ShowConnectionProgress()
        {
            if (ConnectionInfo.ConnectParameters == null)
            {
                return;
            }
            if (ConnectionInfo.ConnectParameters.Descriptor.Mode != FipMode.Fingerprint)
            {
                return;
            }

            _connectionInProgressMessage = UserMessageDetail.CreateMessage(UserMessageType.FipConnectingInProgress);
            UserMessageHandler.SetMessage(_connectionInProgressMessage, (answer =>
            {
                if (answer == MessageType.Right)
                {
                    CancelConnectionCommand.Execute(null);
                }
            }));
        }

        /// <summary>
        /// Completes both tracked messages with MessageType.None and forgets them. Once both are
        /// null, calling it again has no effect.
        /// </summary>
        public void RemoveAnyProgress()
        {
            if (_connectionInProgressMessage != null)
            {
                UserMessageHandler.CompleteMessage(_connectionInProgressMessage, MessageType.None);
            }
            _connectionInProgressMessage = null;

            if (_firmwareProgressMessage != null)
            {
                UserMessageHandler.CompleteMessage(_firmwareProgressMessage, MessageType.None);
            }
            _firmwareProgressMessage = null;
        }

        /// <summary>
        /// Ready never asks. A recommended firmware or software update skips the question only when
        /// the matching warning preference is off.
        /// </summary>
        private bool CanHandleFirwareUpdateWithoutAskingUser(FipHandle handle)
        {
            if (handle.Compatibility.Status == FipCompatibilityStatus.Ready)
                return true;
            if (handle.Compatibility.Status == FipCompatibilityStatus.FirmwareUpdateRecommended && !_userPreferences.WarnUserFirmwareUpdateIsRecommended)
                return true;
            if (handle.Compatibility.Status == FipCompatibilityStatus.SofwareUpdateRecommended && !_userPreferences.WarnUserSoftwareUpdateIsRecommended)
                return true;

            return false;
        }

        private void OnFirmwareUpdateAnswer(MessageType answer)
        {
            _message = null;

            // A MessageType.None answer is ignored and leaves the connection as it is.
            if (answer == MessageType.None)
                return;

            FipHandle handle = ConnectionInfo.FipHandle;
            if (!answer.IsPositive())
            {
                //Continue but no possibility to update
                bool negativeAnswer = handle.Compatibility.Status != FipCompatibilityStatus.ServiceMode && handle.Compatibility.Status != FipCompatibilityStatus.FingerPrintRecommended;
                // A refusal still goes on to live video, unless the probe is in service mode or
                // has a fingerprint recommendation. In those two cases OnComplete disconnects.
                OnComplete(negativeAnswer, false);
            }
            else
            {
                // The update starts only when the handle reports ReadyToConnect; otherwise a
                // positive answer does nothing. Passing this registers the view model for
                // UpdateProgress and Complete.
                if (handle.ConnectionStatus == FipConnectionStatus.ReadyToConnect)
                {
                    _firmwareProgressMessage = null;
                    _connectionService.UpdateFirmware(this);
                }
            }
        }

        /// <summary>
        /// If fipReady is false, the probe is disconnected. If firmwareUpdated is true, the probe
        /// is marked for auto-connect and disconnect is forced with FirmwareUpdateCompleted.
        /// Otherwise the probe goes to live video.
        /// </summary>
        private void OnComplete(bool fipReady, bool firmwareUpdated)
        {
            RemoveAnyProgress();

            FipDescriptor descriptor = ConnectionInfo.FipHandle.Descriptor;

            if (!fipReady)
            {
                InvalidateProbeState(DisconnectReason.RequestByUser);
                return;
            }

            if (firmwareUpdated)
            {
                if (descriptor.Mode == FipMode.Fingerprint)
                {
                    UserMessageHandler.SetMessage(UserMessageType.FipConnectedWithLiveVideoOnly);
                }
                _connectionService.FipsListInfo.SetAutoConnect(descriptor);

                InvalidateProbeState(DisconnectReason.FirmwareUpdateCompleted);
                return;
            }

            SetLiveVideoProbeState();
        }

        /// <summary>
        /// Because the reason is RequestByUser, the disconnect is skipped while the service still
        /// reports UpdatingFirmware.
        /// </summary>
        private void OnError()
        {
            RemoveAnyProgress();
            UserMessageHandler.SetMessage(UserMessageType.FirmwareError);
            InvalidateProbeState(DisconnectReason.RequestByUser);
        }

        /// <summary>
        /// The first call creates the progress message, using the blender text for probes in
        /// Blending mode. Later calls only update its Progress.
        /// </summary>
        public void UpdateProgress(int progress)
        {
            if (_firmwareProgressMessage == null)
            {
                var type = ConnectionInfo.FipHandle.Descriptor.Mode == FipMode.Blending ? UserMessageType.FirmwareUpdatingBlenderProgress : UserMessageType.FirmwareUpdatingAndRestaringProbe;
                _firmwareProgressMessage = UserMessageDetail.CreateMessage(type);
                UserMessageHandler.SetMessage(_firmwareProgressMessage);
            }

            if (_firmwareProgressMessage != null)
            {
                _firmwareProgressMessage.Progress = progress;
            }
        }

        /// <summary>
        /// Called at the end of a firmware update. Failure shows an error, and success runs
        /// OnComplete as a ready, updated probe.
        /// </summary>
        public void Complete(bool failed)
        {
            if (failed)
            {
                OnError();
            }
            else
            {
                OnComplete(true, true);
            }
        }
    }
}
