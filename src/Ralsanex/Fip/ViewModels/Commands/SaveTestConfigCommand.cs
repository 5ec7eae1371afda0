/*
 * Copies the test configurations from TestsSubject's current modification into the test config
 * repository and then saves the repository. The full list and each selected configuration are
 * assigned one by one, and Save is called only after every assignment.
 */
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class SaveTestConfigCommand : DelegateCommand
    {
        private readonly ITestConfigRepository _testConfigRepository;
        protected readonly TestsSubject TestSubject;

        public SaveTestConfigCommand(ITestConfigRepository testConfigRepository, TestsSubject testSubject)
        {
            _testConfigRepository = testConfigRepository;
            TestSubject = testSubject;
        }

        #region ICommandImplementation

        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            var testConfigs = TestSubject.CurrentModification.TestConfigurations;
            _testConfigRepository.TestConfigs = testConfigs.TestConfigs;
            _testConfigRepository.SingleFiberSelectedTestConfig = testConfigs.SingleFiberSelectedTestConfig;
            _testConfigRepository.TransceiverSelectedTestConfig = testConfigs.TransceiverSelectedTestConfig;
            // A null multi-fiber selection keeps the repository's previous value. The other
            // selections are copied even when they are null.
            if (testConfigs.MultiFiberSelectedTestConfig != null)
                _testConfigRepository.MultiFiberSelectedTestConfig = testConfigs.MultiFiberSelectedTestConfig;
            _testConfigRepository.SelectedTestConfig = testConfigs.SelectedTestConfig;

            // Called after all assignments so the repository saves the complete set of values
            // copied above.
            _testConfigRepository.Save();
        }
        #endregion
    }
}
