/*
 * Groups the four test information entries that a view binds to: naming, identification,
 * configuration and result. Each entry is obtained from the ViewModelFactory once, in the
 * constructor. The private setters raise change notifications through ChangeProperty with the
 * matching name constants, so bindings see each entry when it is assigned.
 */
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.ViewModels.ViewModels;
using Ralsanex.Mvvm;

namespace FipApp.ViewModels
{
    internal class TestInfoViewModel : BaseViewModel
    {
        public static string PropertyMpoConnector = "MpoConnector";
        public static string PropertyNaming = nameof(Naming);
        public static string PropertyIdentification = nameof(Identification);
        public static string PropertyConfiguration = nameof(Configuration);
        public static string PropertyResult = nameof(Result);

        private TestNamingViewModel _namingViewModel;
        private TestIdentificationViewModel _identificationViewModel;
        private TestConfigurationViewModel _configurationViewModel;
        private TestResultViewModel _resultViewModel;

        public TestInfoViewModel(ViewModelFactory viewModelFactory)
        {
            // Entries are created in the order naming, identification, configuration, result. The
            // identification and configuration constructors subscribe to their sources
            // immediately, so those two start tracking changes as soon as this constructor runs.
            Naming = viewModelFactory.GetViewModel<TestNamingViewModel>();
            Identification = viewModelFactory.GetViewModel<TestIdentificationViewModel>();
            Configuration = viewModelFactory.GetViewModel<TestConfigurationViewModel>();
            Result = viewModelFactory.GetViewModel<TestResultViewModel>();
        }

        public TestNamingViewModel Naming
        {
            get => _namingViewModel;
            private set => ChangeProperty(PropertyNaming, value, ref _namingViewModel);
        }

        public TestIdentificationViewModel Identification
        {
            get => _identificationViewModel;
            private set => ChangeProperty(PropertyIdentification, value, ref _identificationViewModel);
        }

        public TestConfigurationViewModel Configuration
        {
            get => _configurationViewModel;
            private set => ChangeProperty(PropertyConfiguration, value, ref _configurationViewModel);
        }

        public TestResultViewModel Result
        {
            get => _resultViewModel;
            private set => ChangeProperty(PropertyResult, value, ref _resultViewModel);
        }
    }
}
