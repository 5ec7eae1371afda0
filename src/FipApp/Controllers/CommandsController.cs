/*
 * Registers the application's commands with the application states in which each may run, and
 * re-evaluates them when states, the interaction lock or the current user message change.
 * Initialize lazily builds the command-to-states table and the close-modal list, then subscribes
 * to the power meter observer, measure info and message handler. Each registered command gets
 * IsCommandInValidState as its callback. That callback rejects everything while a real modal is
 * open or interactions are locked, and otherwise checks the current application state against the
 * table. InteractionsLocked follows a three-capture in progress or exclusive Opm use, and its
 * change notification triggers Refresh.
 */
using System.Collections.Generic;
using FipApp.Commands;
using FipApp.States;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.ViewModels;
using Ralsanex.Fip.ViewModels.ViewModels.UserMessages;
using Ralsanex.Fip.ViewModels.ViewModels.Capture;
using Ralsanex.Fip.ViewModels.ViewModels.Connection;
using Ralsanex.Mvvm;

namespace FipApp.Controllers
{
    internal class CommandsController : CommandFactory
    {
        /// <summary>
        /// Maps each command to the application states it is valid in; it is null until Initialize
        /// runs, which also makes it the initialization guard.
        /// </summary>
        private Dictionary<ValidStateCommand, List<ApplicationState>> _statesCommand;
        private List<CloseModalPageCommand> _modalPageCommands;

        private readonly StatesBinder _statesBinder;

        private OpmObserverBase _opmObserver;
        private IMeasureInfo _measureInfo;
        private IUserMessageHandler _userMessageHandler;

        /// <summary>
        /// False until the first state notification, which is ignored; later notifications refresh
        /// the commands.
        /// </summary>
        private bool _initStarted;

        public CommandsController(IIoc kernel, StatesBinder statesBinder)
            : base(kernel)
        {
            _statesBinder = statesBinder;
            _statesBinder.Initialize(SubjectChange);
        }

        public void Initialize()
        {
            // A non-null table means initialization already ran, so Refresh can call Initialize
            // every time.
            if (_statesCommand != null)
                return;

            _statesCommand = CreateStatesCommands();
            _modalPageCommands = CreateModalPageCommandsList();
            _opmObserver = Get<OpmObserverBase>();
            _opmObserver.PropertyChanged += OpmObserverOnPropertyChanged;
            _measureInfo = Get<IMeasureInfo>();
            _measureInfo.PropertyChanged += MeasureInfoOnPropertyChanged;
            _userMessageHandler = Get<IUserMessageHandler>();
            _userMessageHandler.PropertyChanged += UserMessageHandlerOnPropertyChanged;
        }

        private void UserMessageHandlerOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == UserMessageViewModelBase.PropertyCurrentMessage)
            {
                // Refresh is run on the UI thread through TaskRunner.
                TaskRunner.Current.RunOnUiThread(Refresh);
            }
        }

        private void SubjectChange(ApplicationStates olStates, ApplicationStates newStates)
        {
            if (_initStarted)
                Refresh();

            _initStarted = true;
        }

        private void Refresh()
        {
            // Lazy initialization ensures the table and the close list exist before they are
            // iterated.
            Initialize();

            foreach (ValidStateCommand validStateCommand in _statesCommand.Keys)
            {
                // Notifies bound views to re-query every registered command.
                validStateCommand.RaiseCanExecuteChanged();
            }

            HandleCloseModalPageCommands();
        }

        private void HandleCloseModalPageCommands()
        {
            bool inModal = InModal();

            foreach (CloseModalPageCommand closeModalPageCommand in _modalPageCommands)
            {
                // Close commands are enabled exactly when a non-Paused modal is open, the inverse
                // of the modal gate in IsCommandInValidState.
                closeModalPageCommand.ChangeCanExecute(inModal);
            }
        }

        private bool IsCommandInValidState(ValidStateCommand command)
        {
            // Paused does not count as modal, so state-bound commands stay available while paused,
            // unless interactions are locked.
            if (InModal() || InteractionsLocked)
                return false;


            List<ApplicationState> states = null;
            // Commands missing from the table are never valid through this callback.
            if (!_statesCommand.TryGetValue(command, out states))
                return false;

            return states.Contains(_statesBinder.CurrentStates.ApplicationState);
        }

        private bool InModal()
        {
            ModalState modalState = _statesBinder.CurrentStates.ModalState;

            // None and Paused count as not modal, and every other modal state counts as modal.
            if (modalState == ModalState.None
                ||
                modalState == ModalState.Paused)
                return false;

            return true;
        }

        /// <summary>
        /// Merges states into any existing list, so registering the same instance again accumulates
        /// states, while the callback is installed only on first registration. For example,
        /// FipMfProcessCommand is registered for Disconnected and then LiveVideo. Duplicate states
        /// are harmless because only Contains is checked.
        /// </summary>
        protected void AddStateCommand(ApplicationState[] validStates, ValidStateCommand stateCommand)
        {
            List<ApplicationState> states = null;
            if (!_statesCommand.TryGetValue(stateCommand, out states))
            {
                _statesCommand[stateCommand] = states = new List<ApplicationState>();
                stateCommand.SetValidStateCallback(IsCommandInValidState);
            }

            states.AddRange(validStates);
        }

        protected void AddStateCommand(ApplicationState validState, ValidStateCommand stateCommand)
        {
            AddStateCommand(new ApplicationState[] { validState }, stateCommand);
        }

        protected virtual Dictionary<ValidStateCommand, List<ApplicationState>> CreateStatesCommands()
        {
            // Assigned before registration because AddStateCommand writes to the field directly;
            // Initialize then reassigns the same dictionary.
            _statesCommand = new Dictionary<ValidStateCommand, List<ApplicationState>>();

            AddStateCommand(ApplicationState.Disconnected, Kernel.Get<ConnectCommand>());
            AddStateCommand(ApplicationState.Disconnected, Kernel.Get<FipMfProcessCommand>());

            AddStateCommand(ApplicationState.LiveVideo, Kernel.Get<FipMfProcessCommand>());
            AddStateCommand(ApplicationState.LiveVideo, Kernel.Get<ToggleMagnificationCommand>());
            AddStateCommand(ApplicationState.LiveVideo, Kernel.Get<ChangeMagnificationCommand>());

            AddStateCommand(ApplicationState.LiveVideo, Kernel.Get<AutonomousProbeCommand>());
            AddStateCommand(ApplicationState.LiveVideo, Kernel.Get<ChangeTestConfigCommand>());
            AddStateCommand(ApplicationState.LiveVideo, Kernel.Get<ResetAutoFocusCommand>());

            AddStateCommand(ApplicationState.LiveVideo, Kernel.Get<OpenAnalysisConfigurationPageCommand>());

            // Page-opening commands are valid while disconnected, in live video, or after a
            // capture or measure.
            var paused = new ApplicationState[] { ApplicationState.Disconnected, ApplicationState.LiveVideo, ApplicationState.Capture, ApplicationState.Measure };
            {
                AddStateCommand(paused, Kernel.Get<OpenMeasureCommand>());
                AddStateCommand(paused, Kernel.Get<OpenIdentificationPageCommand>());
                AddStateCommand(paused, Kernel.Get<OpenConfigurationPageCommand>());
                AddStateCommand(paused, Kernel.Get<OpenOpmConfigurationPageCommand>());
                AddStateCommand(paused, Kernel.Get<OpenAppSettingsPageCommand>());
                AddStateCommand(paused, Kernel.Get<OpenAboutPageCommand>());

                AddStateCommand(paused, Kernel.Get<OpenArchivePageCommand>());
                AddStateCommand(paused, Kernel.Get<OpenHelpPageCommamd>());
                AddStateCommand(paused, Kernel.Get<OpenSupportPageCommand>());
                AddStateCommand(paused, Kernel.Get<OpenNamingPageCommand>());
                AddStateCommand(paused, Kernel.Get<OpenResultPageCommand>());
            }

            // Capture controls and Disconnect are valid in LiveVideo, Capture or Measure, so they
            // are blocked while disconnected and in every in-progress state.
            var liveVideoCapture = new ApplicationState[] { ApplicationState.LiveVideo, ApplicationState.Capture, ApplicationState.Measure };
            {
                AddStateCommand(liveVideoCapture, Kernel.Get<FipMfNewMeasureCommand>());
                AddStateCommand(liveVideoCapture, Kernel.Get<FipCaptureButtonCommand>());

                AddStateCommand(liveVideoCapture, Kernel.Get<AutoBrightnessCommand>());
                AddStateCommand(liveVideoCapture, Kernel.Get<ChangeBrightnessCommand>());

                AddStateCommand(liveVideoCapture, Kernel.Get<FipAutoAnalysisCommand>());
                AddStateCommand(liveVideoCapture, Kernel.Get<FipAutoCaptureCommand>());
                AddStateCommand(liveVideoCapture, Kernel.Get<FipAutoCenterCommand>());
                AddStateCommand(liveVideoCapture, Kernel.Get<FipAutoFocusCommand>());


                AddStateCommand(liveVideoCapture, Kernel.Get<DisconnectCommand>());


            }

            // Save commands stay valid during SaveInProgress, which SaveController sets while
            // saving.
            var canSaveStates = new ApplicationState[] { ApplicationState.Capture, ApplicationState.Measure, ApplicationState.SaveInProgress };
            {
                AddStateCommand(canSaveStates, Kernel.Get<GenerateAndSaveAsReportCommand>());
                AddStateCommand(canSaveStates, Kernel.Get<QuickSaveTestCommand>());
                AddStateCommand(canSaveStates, Kernel.Get<SaveTestCommand>());

                AddStateCommand(canSaveStates, Kernel.Get<AutoSaveTestCommand>());
                AddStateCommand(canSaveStates, Kernel.Get<SaveAsTestCommand>());
            }
            return _statesCommand;
        }

        private List<CloseModalPageCommand> CreateModalPageCommandsList()
        {
            // Every item here is enabled or disabled together by HandleCloseModalPageCommands.
            return new List<CloseModalPageCommand>
            {
                Kernel.Get<CloseModalPageCommand>(),
                Kernel.Get<CloseModalIdentificationCommand>(),
                Kernel.Get<CloseModalPageArchiveCommand>(),
                Kernel.Get<CloseModalPageToFipStateCommand>(),
            };
        }

        private void MeasureInfoOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only connectors that need three captures affect the lock here; missing parameters or
            // test config leave it unchanged.
            if (e.PropertyName == MeasureInfoBase.PropertyCaptureState)
            {
                CaptureParameters captureParameters = _measureInfo.CaptureParameters;
                if (captureParameters == null)
                    return;


                ITestConfig testConfig = captureParameters.TestConfig;
                if (testConfig == null || !testConfig.Connector.IsThreeCapture())
                    return;


                CaptureState captureState = _measureInfo.CaptureState;
                // The lock holds while capture is in progress and is released for any other
                // capture state.
                if (captureState == CaptureState.InProgress)
                {
                    InteractionsLocked = true;
                }
                else
                {
                    InteractionsLocked = false;
                }
            }
        }

        private void OpmObserverOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == OpmObserverBase.PropertyInExclusiveUse)
            {
                // Mirrors exclusive use directly; this handler and the capture handler write the
                // same flag, so the later event wins.
                InteractionsLocked = _opmObserver.InExclusiveUse;
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // A lock change re-evaluates every state command and close-modal command.
            if (propertyName == PropertyInteractionsLocked)
            {
                Refresh();
            }
        }
    }
}
