/*
 * The top-level view model. It keeps the factories, state binder and connection service as
 * protected fields for subclasses. It creates the status bar at construction, and creates the EULA
 * view model and the user-message handler only on first access. Resume and suspend run
 * GoToSleepCommand with false and true, and ClearModalState resets the modal state to None.
 */
using Ralsanex.Fip.ViewModels.Services;
using FipApp.Commands;
using FipApp.Services;
using FipApp.States;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.ViewModels;
using Ralsanex.Mvvm;

namespace FipApp.ViewModels
{
    internal class MainViewModel : BaseViewModel
    {
        protected readonly ViewModelFactory ViewModelFactory;
        protected readonly StatesBinder StatesBinder;

        protected readonly CommandFactory CommandFactory;
        protected readonly IConnectionService ConnectionService;

        public static string PropertyAppTitle = "AppTitle";
        public MainViewModel(
            ViewModelFactory viewModelFactory,
            CommandFactory commandFactory,
            StatesBinder statesBinder,
            IConnectionService connectionService)
        {
            ViewModelFactory = viewModelFactory;
            CommandFactory = commandFactory;
            StatesBinder = statesBinder;
            ConnectionService = connectionService;
            // The lambdas read the ViewModelFactory field, which is assigned above.
            _eulaViewModel = new Lazy<EulaViewModel>(() => ViewModelFactory.GetViewModel<EulaViewModel>());
            _userMessageViewModel = new Lazy<IUserMessageHandler>(() => ViewModelFactory.Get<IUserMessageHandler>());
            // Created eagerly, unlike the two lazy members.
            StatusBar = ViewModelFactory.GetViewModel<StatusBarViewModel>();
        }

        private string _appTitle;

        public string AppTitle
        {
            get => _appTitle;
            set => this.ChangeProperty(PropertyAppTitle, value, ref _appTitle);
        }

        public StatusBarViewModel StatusBar { get; private set; }

        private readonly Lazy<EulaViewModel> _eulaViewModel;
        /// <summary>
        /// The first read calls the factory. Lazy's default thread-safety mode runs the factory
        /// once, and later reads return the same instance.
        /// </summary>
        public EulaViewModel Eula => _eulaViewModel.Value;

        private readonly Lazy<IUserMessageHandler> _userMessageViewModel;
        public IUserMessageHandler UserMessage => _userMessageViewModel.Value;

        /// <summary>
        /// Resume Application
        /// </summary>
        public virtual void ResumeApplication()
        {
            var command = CommandFactory.GetCommand<GoToSleepCommand>();
            // false resumes; SuspendApplication passes true to the same command type.
            command.Execute(false);
        }

        /// <summary>
        /// Suspend Application
        /// </summary>
        public virtual void SuspendApplication()
        {
            var command = CommandFactory.GetCommand<GoToSleepCommand>();
            command.Execute(true);
        }

        public void ClearModalState()
        {
            // Goes straight to the shared states subject, so every view model bound to it sees
            // ModalState.None.
            StatesBinder.ApplicationStatesSubject.SetModalState(ModalState.None);
        }
    }
}
