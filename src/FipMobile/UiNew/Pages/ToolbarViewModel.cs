/*
 * Rebuilds the toolbar's command set whenever the application state, the current test, the current
 * test's state or, for an MF probe in live video, the measure capture state changes. Every rebuild
 * first clears all commands, including the open commands of the test info panels. It then fills
 * one group chosen by the current ApplicationState, and finally bumps UpdateCount so the view
 * re-reads the command properties. The current states, the current test and the probe connector's
 * IsMf result together decide which commands are set.
 */
using System.ComponentModel;
using System.Windows.Input;
using FipApp.Commands;
using FipApp.States;
using FipApp.ViewModels;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.ViewModels;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Controllers;
using Ralsanex.Fip.ViewModels.Services;
using Ralsanex.Mvvm;
using FipMobile.Ui.Utilities;

namespace FipMobile.UiNew.Pages
{
    /// <summary>
    /// Holds the toolbar commands; a null command property means that button is not offered in the
    /// current state.
    /// </summary>
    internal class ToolbarViewModel : BaseViewModel
    {
        #region Private members

        private readonly CommandFactory _commandFactory;

        private readonly IMeasureInfo _measureInfo;

        private readonly TestInfoViewModel _testInfoViewModel;

        private readonly IProbeController _probeController;

        private readonly TestsBinder _testsBinder;

        private readonly StatesBinder _statesBinder;

        /// <summary>
        /// Counter raised once per rebuild; its value has no meaning beyond changing.
        /// </summary>
        private int _updateCount;

        #endregion

        public static string PropertyUpdateCount = "UpdateCount";

        #region Construction

        /// <summary>
        /// Registers three change sources: the states binder and tests binder call back into the
        /// SubjectChange overloads, and the tests binder also forwards property names of the
        /// current test. Commands stay null until one of these sources reports a change.
        /// </summary>
        public ToolbarViewModel(CommandFactory commandFactory, IMeasureInfo measureInfo, StatesBinder statesBinder, TestInfoViewModel testInfoViewModel,
            IProbeController probeController, TestsBinder testsBinder)
        {
            _commandFactory = commandFactory;
            _measureInfo = measureInfo;
            _testInfoViewModel = testInfoViewModel;
            _probeController = probeController;
            _testsBinder = testsBinder;

            _statesBinder = statesBinder;
            _statesBinder.Initialize(SubjectChange);

            _testsBinder.Initialize(CurrentTestOnPropertyChanged, SubjectChange);
            _measureInfo.PropertyChanged += MeasureInfoOnPropertyChanged;
        }

        /// <summary>
        /// Only CaptureState changes matter here, and CheckToRefreshToolbarCommand narrows them
        /// further.
        /// </summary>
        private void MeasureInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MeasureInfoBase.PropertyCaptureState)
            {
                CheckToRefreshToolbarCommand();
            }
        }

        #endregion

        #region Interface 

        /// <summary>
        /// The command properties raise no change notification of their own, so observers watch
        /// this counter to learn that a rebuild happened.
        /// </summary>
        public int UpdateCount
        {
            get => _updateCount;
            private set => ChangeProperty(PropertyUpdateCount, value, ref _updateCount);
        }

        public ICommand SaveCommand { get; private set; }

        public ICommand SharingCommand { get; private set; }

        public ICommand ReportCommand { get; private set; }
        public CancelAnalysisCommand CancelAnalysisCommand { get; private set; }

        public ICommand CancelConnectionCommand { get; private set; }

        public CancelMpoCaptureCommand CancelMpoCaptureCommand { get; private set; }

        public OpenArchivePageCmd ArchiveCommand { get; private set; }

        public OpenAppSettingsPageCommand AppSettingsCommand { get; private set; }
        public OpenHelpPageCommamd HelpCommand { get; private set; }

        public OpenSupportPageCommand SupportCommand { get; private set; }

        public OpenAboutPageCommand AboutCommand { get; private set; }

        public ICommand AutonomousProbeCommand { get; private set; }

        #endregion

        #region Private methods

        /// <summary>
        /// Called when the current test is replaced; the old and new tests are not inspected
        /// because the rebuild reads the current test directly.
        /// </summary>
        private void SubjectChange(FipTest oldTest, FipTest newTest)
        {
            RefreshToolbarCommands();
        }

        /// <summary>
        /// Returns true when there is no current test at all, since null is not a TestFlowTest.
        /// </summary>
        public bool IsSaveButtonVisible()
        {
            var isSaveButtonVisible = !(_testsBinder.CurrentTest is TestFlowTest);

            return isSaveButtonVisible;
        }

        /// <summary>
        /// Asks the factory for the command on every call, so the answer follows the command's
        /// current IsSupported result.
        /// </summary>
        public bool IsAutonomousProbeCommandVisible()
        {
            var autonomousProbeCommand = _commandFactory.GetCommand<AutonomousProbeCommand>();
            if (autonomousProbeCommand.IsSupported())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ignores every property of the current test except its state, which drives the save,
        /// sharing and report choices.
        /// </summary>
        private void CurrentTestOnPropertyChanged(string propertyName)
        {
            if (propertyName == FipTest.PropertyState)
            {
                RefreshToolbarCommands();
            }
        }

        private void SubjectChange(ApplicationStates oldStates, ApplicationStates newStates)
        {
            RefreshToolbarCommands();
        }

        /// <summary>
        /// For an MF connector, the live video group depends on CaptureState (MPO cancel versus
        /// normal commands), so a capture change must rebuild only in that case; for other
        /// connectors the capture state never affects the toolbar.
        /// </summary>
        private void CheckToRefreshToolbarCommand()
        {
            var isMf = _probeController.Connector.IsMf();
            if (!isMf)
            {
                return;
            }

            if (_statesBinder.CurrentStates.ApplicationState == ApplicationState.LiveVideo)
            {
                RefreshToolbarCommands();
            }
        }

        /// <summary>
        /// Clearing first means each setup method only adds commands; a state with no case here
        /// ends with every command null, yet UpdateCount is still raised. Example: Disconnected, MF
        /// connector, capture InProgress leads to only CancelMpoCaptureCommand, and only if cancel
        /// is supported.
        /// </summary>
        private void RefreshToolbarCommands()
        {
            RemoveAllCommands();
            switch (_statesBinder.CurrentStates.ApplicationState)
            {
                case ApplicationState.ConnectionInProgress:
                    SetupProbeConnectionCommands();
                    break;

                case ApplicationState.Disconnected:
                case ApplicationState.LiveVideo:
                {
                    var isMf = _probeController.Connector.IsMf();
                    if (isMf && _measureInfo.CaptureState == CaptureState.InProgress)
                    {
                        SetupMpoCaptureInProgressCommands();
                    }
                    else
                    {
                        SetupLiveVideoCommands();
                        SetupTestInfoOpenCommands();
                    }
                }

                    break;

                case ApplicationState.CaptureInProgress:
                case ApplicationState.AnalysisInProgress:
                case ApplicationState.SaveInProgress:
                    SetupAnalysisinProgressCommands();
                    break;

                case ApplicationState.Capture:
                case ApplicationState.Measure:
                    SetupMeasureCommands();
                    SetupTestInfoOpenCommands();
                    break;
            }

            UpdateCount++;
        }

        /// <summary>
        /// Disconnected also arrives here, but the autonomous probe command is only considered in
        /// LiveVideo with a non-MF connector and a supported command. A TestFlowTest gets just the
        /// default commands.
        /// </summary>
        private void SetupLiveVideoCommands()
        {
            SetupDefaultCommands();
            SharingCommand = null;
            ReportCommand = null;
            ArchiveCommand = null;
            if (_testsBinder.CurrentTest is TestFlowTest)
            {
                return;
            }

            var isMf = _probeController.Connector.IsMf();
            if (_statesBinder.CurrentStates.ApplicationState == ApplicationState.LiveVideo)
            {
                if (!isMf)
                {
                    AutonomousProbeCommand = null;
                    var autonomousProbeCommand = _commandFactory.GetCommand<AutonomousProbeCommand>();
                    if (autonomousProbeCommand.IsSupported())
                    {
                        AutonomousProbeCommand = autonomousProbeCommand;
                    }
                }
            }
        }

        /// <summary>
        /// Order does not matter here; each helper sets its own properties from the current test's
        /// state.
        /// </summary>
        private void SetupMeasureCommands()
        {
            SetupDefaultCommands();
            SetArchiveCommand();
            SetSaveAndSharingCommands();
            SetReportCommand();
        }

        /// <summary>
        /// Non-MF connectors or unsupported cancel leave the toolbar completely empty, without even
        /// the default commands.
        /// </summary>
        private void SetupMpoCaptureInProgressCommands()
        {
            var isMf = _probeController.Connector.IsMf();
            if (!isMf)
            {
                return;
            }

            var cancelMpoCaptureCommand = _commandFactory.GetCommand<CancelMpoCaptureCommand>();
            if (cancelMpoCaptureCommand.IsCancelCaptureSupported())
            {
                CancelMpoCaptureCommand = cancelMpoCaptureCommand;
            }
        }

        /// <summary>
        /// Capture, analysis and save share this group; only an MF connector gets a cancel button,
        /// otherwise nothing is shown.
        /// </summary>
        private void SetupAnalysisinProgressCommands()
        {
            var isMf = _probeController.Connector.IsMf();
            if (!isMf)
            {
                return;
            }

            CancelAnalysisCommand = _commandFactory.GetCommand<CancelAnalysisCommand>();
        }

        /// <summary>
        /// The cancel command belongs to the connection service, not to the command factory's own
        /// command types.
        /// </summary>
        private void SetupProbeConnectionCommands()
        {
            var connectionService = _commandFactory.Get<IConnectionService>();
            CancelConnectionCommand = connectionService.CancelConnectionCommand;
        }

        /// <summary>
        /// A missing current test counts as not being in any state.
        /// </summary>
        private bool IsCurrentTestInState(FipTestState state)
        {
            var test = _testsBinder.CurrentTest;
            return test != null && test.IsStateSet(state);
        }

        /// <summary>
        /// ReloadedFromDb is checked first, so a test flagged both reloaded and measured offers
        /// sharing and no save; a measured, unsaved test offers save and no sharing.
        /// </summary>
        private void SetSaveAndSharingCommands()
        {
            if (IsCurrentTestInState(FipTestState.ReloadedFromDb))
            {
                SharingCommand = _commandFactory.GetCommand<ShareCurrentMeasureCmd>();
                SaveCommand = null;
                return;
            }

            SaveCommand = IsCurrentTestInState(FipTestState.Measured) ? _commandFactory.GetCommand<SaveTestCommand>() : null;
            SharingCommand = null;
        }

        /// <summary>
        /// The report is only available once the test has been measured.
        /// </summary>
        private void SetReportCommand()
        {
            if (IsCurrentTestInState(FipTestState.Measured))
            {
                ReportCommand = _commandFactory.GetCommand<DisplayOrGenerateReportCmd>();
                return;
            }
            
            ReportCommand = null;
        }

        /// <summary>
        /// TestFlowTest hides the archive; any other current test, including none, gets it.
        /// </summary>
        private void SetArchiveCommand()
        {
            if (_testsBinder.CurrentTest is TestFlowTest)
            {
                ArchiveCommand = null;
                return;
            }

            ArchiveCommand = _commandFactory.GetCommand<OpenArchivePageCmd>();
        }

        /// <summary>
        /// These four commands appear in the live video and measure groups only.
        /// </summary>
        private void SetupDefaultCommands()
        {
            AppSettingsCommand = _commandFactory.GetCommand<OpenAppSettingsPageCommand>();
            HelpCommand = _commandFactory.GetCommand<OpenHelpPageCommamd>();
            SupportCommand = _commandFactory.GetCommand<OpenSupportPageCommand>();
            AboutCommand = _commandFactory.GetCommand<OpenAboutPageCommand>();
        }

        /// <summary>
        /// Also removes the open commands from the four test info sections, so panels cannot open
        /// pages for a state they no longer belong to.
        /// </summary>
        private void RemoveAllCommands()
        {
            SaveCommand = null;
            SharingCommand = null;
            ReportCommand = null;
            AutonomousProbeCommand = null;
            ArchiveCommand = null;
            CancelAnalysisCommand = null;
            CancelConnectionCommand = null;
            CancelMpoCaptureCommand = null;

            AppSettingsCommand = null;
            HelpCommand = null;
            SupportCommand = null;
            AboutCommand = null;

            _testInfoViewModel.Result.UnsetOpenCommand();
            _testInfoViewModel.Naming.UnsetOpenCommand();
            _testInfoViewModel.Identification.UnsetOpenCommand();
            _testInfoViewModel.Configuration.UnsetOpenCommand();
        }

        /// <summary>
        /// Builds the four section open commands and always passes them on, so a section gets null
        /// when its rule fails. With no current test, all four are null. Result needs a result on
        /// the test, Naming excludes TestFlowTest, and Configuration is withheld during Capture and
        /// Measure; Identification also receives the application state.
        /// </summary>
        private void SetupTestInfoOpenCommands()
        {
            OpenResultPageCommand resultOpenCommand = null;
            OpenNamingPageCommand namingOpenCommand = null;
            OpenIdentificationPageCommand identificationOpenCommand = null;
            OpenConfigurationPageCommand configurationOpenCommand = null;
            var test = _testsBinder.CurrentTest;
            var state = _statesBinder.CurrentStates.ApplicationState;

            if (test != null)
            {
                if (test.HasResult())
                {
                    resultOpenCommand = _commandFactory.GetCommand<OpenResultPageCommand>();
                }

                if (!(test is TestFlowTest))
                {
                    namingOpenCommand = _commandFactory.GetCommand<OpenNamingPageCommand>();
                }

                identificationOpenCommand = _commandFactory.GetCommand<OpenIdentificationPageCommand>();

                if (state != ApplicationState.Capture && state != ApplicationState.Measure)
                {
                    configurationOpenCommand = _commandFactory.GetCommand<OpenConfigurationPageCommand>();
                }
            }

            _testInfoViewModel.Result.SetOpenCommand(resultOpenCommand, test);
            _testInfoViewModel.Naming.SetOpenCommand(namingOpenCommand, test);
            _testInfoViewModel.Identification.SetOpenCommand(identificationOpenCommand, test, state);
            _testInfoViewModel.Configuration.SetOpenCommand(configurationOpenCommand, test);
        }

        #endregion
    }
}
