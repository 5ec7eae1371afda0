/*
 * Opens a test-flow test from the properties and identifications given to Initialize. For a
 * completed test it loads a saved result measure; otherwise it builds an empty working measure. It
 * then creates a TestFlowTest with its test configurations and hands it to the tests subject.
 * CanExecute needs Initialize to have been called and no save in progress on the measured test,
 * and the binder callback re-queries it when SaveInProgress changes. Execution runs under a static
 * lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FipApp.States;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.TestConfigurations;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Mvvm;

namespace FipApp.TestFlow.TestFlow
{
    internal class NavigateTestCommand : ValidStateCommand
    {
        protected readonly TestsBinder TestsBinder;

        /// <summary>
        /// Static, so ExecuteInternal calls from every instance of this command run one at a time.
        /// </summary>
        protected static readonly object _syncExecute = new object();

        private TestProperties _testProperties;
        readonly TestConfigurationsFactory _testConfigurationsFactory;
        readonly IFileRepository _fileRepository;
        readonly FipTestFactory _testFactory;
        readonly IdentificationProxy _identificationProxy;

        private FipIdentification _identification;
        private FipIdentification _nextIdentification;
        readonly ApplicationStatesSubject _applicationStates;
        private readonly IFileService _fileService;
        /// <summary>
        /// Supplies the file path for a newly created measure. The three-argument Initialize sets
        /// it to a function returning null, and then the path is left unchanged.
        /// </summary>
        private Func<string> _getResultFileName;
        public event EventHandler OnRefreshTest = delegate { };

        public NavigateTestCommand(ApplicationStatesSubject applicationStates, TestsBinder testsBinder, TestConfigurationsFactory configurationsFactory,
            IFileRepository fileRepository, FipTestFactory testFactory, IdentificationProxy identificationProxy, IFileService fileService)
        {
            TestsBinder = testsBinder;
            _testConfigurationsFactory = configurationsFactory;
            _fileRepository = fileRepository;
            _testFactory = testFactory;
            _identificationProxy = identificationProxy;
            _fileService = fileService;
            _applicationStates = applicationStates;

            // Lets CanExecute be re-queried whenever a test's SaveInProgress changes.
            TestsBinder.Initialize(CurrentTestOnPropertyChanged);
        }

        public void Initialize(TestProperties testProperties, FipIdentification identification, FipIdentification nextIdentification)
        {
            Initialize(testProperties, identification, nextIdentification, () => null);
        }

        /// <summary>
        /// Until this runs, _testProperties is null and CanExecute returns false.
        /// </summary>
        public void Initialize(TestProperties testProperties, FipIdentification identification, FipIdentification nextIdentification, Func<string> getResultFileName)
        {
            _testProperties = testProperties;
            _identification = identification;
            _nextIdentification = nextIdentification;
            _getResultFileName = getResultFileName;
        }

        protected bool CanExecuteBase(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }
            // Navigation is blocked while the measured test is saving; with no measured test it is
            // allowed.
            return TestsBinder.TestsSubject.MeasureTest == null || !TestsBinder.TestsSubject.MeasureTest.SaveInProgress;
        }

        public override bool CanExecute(object parameter)
        {
            if (!CanExecuteBase(parameter))
            {
                return false;
            }

            return _testProperties != null;
        }

        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            ExecuteInternal();
        }

        private void CurrentTestOnPropertyChanged(string propertyName)
        {
            if (propertyName == FipTest.PropertySaveInProgress)
            {
                RaiseCanExecuteChanged();
            }
        }

        public bool TaskCompleted { get; private set; }

        private void ExecuteInternal()
        {
            lock (_syncExecute)
            {
                // If the test being opened is already the current one, its auto-navigation is
                // turned off before it is replaced.
                if (TestsBinder.CurrentTest is TestFlowTest currentTestFlowTest && currentTestFlowTest.Id == _testProperties.UniqueId)
                {
                    currentTestFlowTest.AutoNavigate = false;
                }
                SetLoadInProgress(true);
                // Reset here because LoadExistingMeasure sets it to true for completed tests, and
                // ChangeTests below reads it.
                TaskCompleted = false;
                var measure = LoadExistingMeasure();
                // GetTestState uses the same completion status: a test that is not completed gets
                // NotAvailable and a null measure here.
                var testFlowTest = CreateNewTestFlowTest(measure, _testProperties.Results.CompletionStatus, GetTestState(), _fileService);

                testFlowTest.AutoNavigate = false;            
                _identificationProxy.SetTestFlowIdentification(_identification, _nextIdentification, measure);
                
                // The third argument is true unless the properties report a completed test.
                TestsBinder.TestsSubject.ChangeTests(testFlowTest, testFlowTest, !TaskCompleted);
                
                SetLoadInProgress(false);
            }
        }

        /// <summary>
        /// Returns null unless the test is completed. For a completed test it scans result files
        /// from last to first and returns the first one that exists and loads as a non-null
        /// measure, after filling empty custom identifier names. Example: with files a, b, c where
        /// c is missing and b loads, b is returned and a is never read. TaskCompleted becomes true
        /// even when nothing loads.
        /// </summary>
        private ICmaxMeasure LoadExistingMeasure()
        {
            ICmaxMeasure measure = null;
            if (_testProperties.Results.CompletionStatus == CompletionStatus.Completed)
            {
                TaskCompleted = true;
                if (_testProperties.Results.Files != null && _testProperties.Results.Files.Count > 0)
                {
                    for (int i = _testProperties.Results.Files.Count - 1 ; i >= 0 ; i--)
                    {
                        if (File.Exists(_testProperties.Results.Files[i].FilePath))
                        {
                            measure = _fileRepository.LoadMeasure(_testProperties.Results.Files[i].FilePath);
                            if (measure != null)
                            {
                                UpdateEmptyIdentifierNames(measure.Identification);
                                return measure;
                            }
                        }
                    }
                }
            }
            return measure;
        }

        /// <summary>
        /// Reloads the saved measure into the tests subject when one is found, and otherwise keeps
        /// the current measure. In both cases it applies _identification to a working measure,
        /// pushes the identifications, and switches to Measure state for completed tests.
        /// </summary>
        private void RefreshTest()
        {
            SetLoadInProgress(true);
            var currentMeasure = TestsBinder.TestsSubject.CurrentModification.Measure;
            var measure = LoadExistingMeasure();
            if (measure != null)
            {
                currentMeasure = measure;
                TestsBinder.TestsSubject.UpdateMeasureInfo(measure);
                TestsBinder.TestsSubject.ChangeSelectedTest(false);
                TestsBinder.TestsSubject.UpdateTestConfig();
            }
            if (currentMeasure is CmaxWorkingMeasure workingMeasure)
            {
                workingMeasure.Identification.ApplyIdentification(_identification);
            }
            _identificationProxy.SetTestFlowIdentification(_identification, _nextIdentification, currentMeasure);

            if (_testProperties.Results.CompletionStatus == CompletionStatus.Completed)
            {
                _applicationStates.SetApplicationState(ApplicationState.Measure);
            }

            SetLoadInProgress(false);
        }

        /// <summary>
        /// With a measure, the configurations come from the measure's saved configs. Without one,
        /// they are built from those input files that exist on disk, and isTestConfigurationLoaded
        /// reports whether any configuration was loaded.
        /// </summary>
        private TestFlowTestConfigurations GetTestConfigurations(ICmaxMeasure measure, out bool isTestConfigurationLoaded)
        {
            isTestConfigurationLoaded = false;
            var testConfigs = _testConfigurationsFactory.GetConfiguration<TestFlowTestConfigurations>();

            if (measure != null)
            {
                testConfigs.SetupFromMeasure(measure.TestConfigurations.TestConfigs);
            }
            else
            {
                testConfigs = _testConfigurationsFactory.GetConfiguration<TestFlowTestConfigurations>();
                var testConfigFiles = new List<string>();
                var testConfigFilesNotFound = new List<string>();
                var defaultTestConfig = string.Empty;
                if (_testProperties.InputFiles != null)
                {
                    foreach (var testInputFile in _testProperties.InputFiles)
                    {
                        if (File.Exists(testInputFile.FilePath))
                        {
                            testConfigFiles.Add(testInputFile.FilePath);
                            if (testInputFile.Default)
                            {
                                // If several existing files are marked Default, the last one in
                                // the list wins.
                                defaultTestConfig = testInputFile.FilePath;
                            }
                        }
                        else
                        {
                            testConfigFilesNotFound.Add(testInputFile.FilePath);
                        }
                    }
                }

                // Check files
                if (testConfigFiles.Count > 0 || testConfigFilesNotFound.Count > 0)
                {
                    // Runs when any input files are listed, even if none exist, in which case an
                    // empty list is passed.
                    testConfigs.SetupFromFiles(testConfigFiles);
                    testConfigs.TestConfigsInError.Clear();
                }

                if (testConfigs.TestConfigs == null || testConfigs.TestConfigs.Count == 0)
                {
                    // Falls back to the no-file setup and leaves isTestConfigurationLoaded false.
                    testConfigs.SetupFromNothing();
                }
                else
                {
                    isTestConfigurationLoaded = true;
                }

                // When the key is absent, FirstOrDefault returns a default pair whose Value is
                // null, so no selection is made.
                var loadedTestConfig = testConfigs.LoadedTestConfiguration.FirstOrDefault(x => x.Key == defaultTestConfig);
                if (!string.IsNullOrEmpty(defaultTestConfig) && !string.IsNullOrEmpty(loadedTestConfig.Value))
                {
                    testConfigs.SetSelectedTestConfig(defaultTestConfig);
                }
                testConfigs.LoadedTestConfiguration.Clear();
            }
            return testConfigs;
        }

        private TestFlowTest CreateNewTestFlowTest(ICmaxMeasure measure, CompletionStatus status, FipTestState state, IFileService fileService)
        {
            bool isTestConfigurationLoaded = false;
            
            if (_testProperties == null)
            {
                return null;
            }
            // Always called with null, so configurations come from the input files and not from
            // the loaded measure.
            var testConfigs = GetTestConfigurations(null, out isTestConfigurationLoaded);

            if (measure == null)
            {
                // Create an empty measure and identification for TestFlow
                bool isCompleted = status == CompletionStatus.Completed;
                CmaxWorkingMeasure newMeasure = CmaxWorkingMeasure.Create(testConfigs, isCompleted);
                if (isCompleted)
                {
                    // Pass maps to true, Fail to false and any other verdict to null.
                    newMeasure.SetResult(SetPassFail(_testProperties.Results.Verdict));
                }

                // A non-empty name from the Initialize callback replaces the new measure's file
                // path.
                if (!string.IsNullOrEmpty(_getResultFileName()))
                {
                    newMeasure.ChangeFilePath(_getResultFileName());
                }
                newMeasure.CommitChanges();
                measure = newMeasure;
                measure.Identification.ApplyIdentification(_identification);
            }
            
            // Use the TestConfig from the old test
            if (TestsBinder.CurrentTest is TestFlowTest currentTestFlowTest && currentTestFlowTest.TestConfigurations != null && testConfigs != null)
            {
                // Carries the outgoing test's selected configuration over when the new
                // configurations have the same key; otherwise the new selection stands.
                var previousTestConfigKey = currentTestFlowTest.TestConfigurations.SelectedTestConfig.Key;
                var selectedTestConfig = testConfigs.TestConfigs.Find(x => x.Key == previousTestConfigKey);
                if (selectedTestConfig != null)
                {
                    testConfigs.SelectedTestConfig = selectedTestConfig;
                }
            }

            // The test uses _testProperties.UniqueId as its id, the same id ExecuteInternal
            // compares against the current test.
            TestFlowTest test = _testFactory.CreateTestFlowTest(_testProperties.UniqueId, measure, state, _testProperties.DisplayName, testConfigs, fileService);
            test.IsTestConfigurationLoaded = isTestConfigurationLoaded;
            return test;
        }

        private bool? SetPassFail(Verdict verdict)
        {
            if(verdict == Verdict.Pass)
            {
                return true;
            }
            if(verdict == Verdict.Fail)
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// Not completed gives NotAvailable. Completed with the first result file present gives
        /// Loaded, and completed otherwise gives NotMeasured. Only Files[0] is checked here, while
        /// LoadExistingMeasure scans every file.
        /// </summary>
        private FipTestState GetTestState()
        {
            if(_testProperties.Results.CompletionStatus != CompletionStatus.Completed)
            {
                return FipTestState.NotAvailable;
            }

            if(_testProperties.Results.Files != null && _testProperties.Results.Files.Count > 0 && File.Exists(_testProperties.Results.Files[0].FilePath))
            {
                return FipTestState.Loaded;
            }
            return FipTestState.NotMeasured;
        }

        /// <summary>
        /// When we have no Custom Identifier name, we have to fill a default name
        /// </summary>
        /// <param name="fipIdentification"></param>
        private void UpdateEmptyIdentifierNames(FipIdentification fipIdentification)
        {
            foreach (var item in fipIdentification.GetCustomFields())
            {
                if (string.IsNullOrEmpty(item.CustomIdentifier))
                {
                    item.CustomIdentifier = Resources.AutoNamingNone;
                }
            }
        }

        /// <summary>
        /// Does nothing when the current test is not a TestFlowTest.
        /// </summary>
        protected void SetLoadInProgress(bool inProgress)
        {
            var fipTest = TestsBinder.CurrentTest as TestFlowTest;
            if (fipTest == null) { return; }
            fipTest.LoadingInProgress = inProgress;
        }
    }
}
