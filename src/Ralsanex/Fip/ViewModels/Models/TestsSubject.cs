/*
 * Keeps two test slots, an in-progress test and a measure test, and marks one of them as the
 * selected test that observers and property-change listeners follow. Selecting a slot reconfigures
 * the identification proxy and the shared measure info to suit that test. Replacing either slot
 * disposes the old test unless the other slot still holds it. Saving writes the measure test's
 * measure through the file service and updates its state flags. Completing a capture prepares the
 * next measure test but installs and selects it only when the returned CompleteCaptureInfo is
 * disposed.
 */
namespace Ralsanex.Fip.ViewModels.Models
{
    using System;
    using System.ComponentModel;
    using Ralsanex.Fip.Api.Measures;
    using Ralsanex.Fip.Models;
    using Ralsanex.Fip.Models.Files;
    using Ralsanex.Fip.Models.Fip;
    using Ralsanex.Fip.Models.Identifications;
    using Ralsanex.Fip.Models.Measures;
    using Ralsanex.Fip.Models.Services;
    using Ralsanex.Fip.Models.Tests;
    using Ralsanex.Fip.Models.UserPreferences;
    using Ralsanex.Mvvm;

    /// <summary>
    /// Observers are notified with the selected test, which is also exposed as CurrentModification.
    /// </summary>
    public class TestsSubject : SubjectBase<ITestsObserver, FipTest>
    {
        /// <summary>
        /// Property names passed to OnPropertyChanged and ChangeProperty when the matching property
        /// changes.
        /// </summary>
        public static readonly string PropertyInProgressTest = "InProgressTest";
        public static readonly string PropertyMeasureTest = "MeasureTest";
        public static readonly string PropertySelectedTest = "SelectedTest";

        private readonly UserPreferencesModel _userPreferences;
        private readonly IFileService _fileService;
        private readonly IdentificationService _identificationService;
        private readonly MeasureInfoProxy _measureInfo;
        private readonly IdentificationProxy _identificationProxy;

        private FipTest _inProgressTest;
        private FipTest _measureTest;

        /// <summary>
        /// Used by GetCaptureTest to create a CaptureFipTest for each new capture.
        /// </summary>
        protected readonly FipTestFactory TestFactory;
        private FipTest _selectedTest;
        private bool _inProgressSelected;
        /// <summary>
        /// Re-entrancy guard: while a selection change runs, nested calls to
        /// ChangeCurrentModification, for example from observers, return at once.
        /// </summary>
        private bool _changingCurrentModification;

        public TestsSubject(
            FipTestFactory testFactory,
            IdentificationProxy identificationProxy,
            UserPreferencesModel userPreferences,
            IFileService fileService,
            IdentificationService identificationService,
            MeasureInfoProxy measureInfo)
        {
            TestFactory = testFactory;
            _userPreferences = userPreferences;
            _fileService = fileService;
            _identificationService = identificationService;
            _measureInfo = measureInfo;
            _identificationProxy = identificationProxy;

            // Lets the in-progress test re-apply the new test info each time its update count
            // changes.
            NewTestInfo.PropertyChanged += NewTestInfo_PropertyChanged;
        }

        public NewTestInfo NewTestInfo { get { return _identificationProxy.NewTestInfo; } }

        /// <summary>
        /// The selected test; it is null until a slot has been selected, or when the selected slot
        /// is empty.
        /// </summary>
        public override FipTest CurrentModification { get { return _selectedTest; } }

        public bool InProgressSelected { get { return _inProgressSelected; } }

        /// <summary>
        /// Needs a selected test: it swaps in the new measure, then publishes that measure's info.
        /// </summary>
        public void UpdateMeasureInfo(ICmaxMeasure measure)
        {
            _selectedTest.ChangeMeasure(measure);
            _measureInfo.SetMeasureInfo(_selectedTest.Measure.MeasureInfo);
        }

        /// <summary>
        /// Raises SelectedTest without changing the selection, so listeners re-read the selected
        /// test.
        /// </summary>
        public void UpdateTestConfig()
        {
            OnPropertyChanged(PropertySelectedTest);
        }

        /// <summary>
        /// Switches the selected test and slot, reconfigures identification and measure info for
        /// it, then notifies observers and listeners.
        /// </summary>
        private void ChangeCurrentModification(FipTest selectedTest, bool inProgressSelected)
        {
            if (_changingCurrentModification)
            {
                return;
            }
            try
            {
                // A no-op only when both the test and the slot are unchanged. The same object
                // selected in the other slot still goes through.
                if (_selectedTest == selectedTest && _inProgressSelected == inProgressSelected)
                {
                    return;
                }
                // Read before the switch, so fibers saved by a micrometric test can be reused
                // after it is left.
                bool lastIsMicrometer = false;
                if (_selectedTest != null)
                {
                    lastIsMicrometer = _selectedTest.Measure.IsMicrometricMeasure();
                }
                // Set only after the early returns; the finally block clears it even if a step
                // throws.
                _changingCurrentModification = true;
                _selectedTest = selectedTest;
                _inProgressSelected = inProgressSelected;
                if (_selectedTest != null)
                {
                    if (inProgressSelected)
                    {
                        _identificationProxy.SelectNextIdentification();
                        _measureInfo.SetFipMeasureInfo();
                        if (lastIsMicrometer)
                        {
                            _measureInfo.ReuseSavedFibers();
                        }
                        // A flow test whose capture is already complete is redone when selected as
                        // in-progress, so it starts a fresh capture.
                        var newTest = _selectedTest as TestFlowTest;
                        if (newTest != null && newTest.Measure.MeasureInfo.CaptureState.IsComplete())
                        {
                            newTest.Redo();
                        }
                    }
                    else
                    {
                        // In the measure slot, the identification comes from the test itself, not
                        // from the next one.
                        _identificationProxy.SelectMeasureIdentification(_selectedTest.GetMeasureIdentification(_identificationProxy));
                        var flowTest = _selectedTest as TestFlowTest;
                        if (flowTest != null)
                        {
                            // For a CmaxWorkingMeasure the measure info is left as it is; only the
                            // redo state is cleared.
                            if (!(flowTest.Measure is CmaxWorkingMeasure))
                            {
                                _measureInfo.SetMeasureInfo(_selectedTest.Measure.MeasureInfo);
                            }
                            flowTest.RemoveRedo();
                        }
                        else
                        {
                            _measureInfo.SetMeasureInfo(_selectedTest.Measure.MeasureInfo);
                        }
                    }
                }
                if (selectedTest != null)
                {
                    selectedTest.ApplyNewTestInfo();
                }
                // Observers are called before the SelectedTest property change is raised.
                CallRegistredObservers(_selectedTest);
                OnPropertyChanged(PropertySelectedTest);
            }
            finally
            {
                _changingCurrentModification = false;
            }
        }

        public FipTest InProgressTest
        {
            get { return _inProgressTest; }
            private set
            {
                // Passes an action that initializes the test with the new test info and the user
                // preferences.
                ChangeProperty(PropertyInProgressTest, value, ref _inProgressTest, null,
                    inProgressTest => inProgressTest.Initialize(NewTestInfo, _userPreferences));
            }
        }

        public FipTest MeasureTest
        {
            get { return _measureTest; }
            private set { ChangeProperty(PropertyMeasureTest, value, ref _measureTest); }
        }

        #region Changes

        /// <summary>
        /// Puts the same test in both slots.
        /// </summary>
        public void ChangeTests(FipTest inProgressAndsMeasureTest, bool selectInProgress)
        {
            ChangeTests(inProgressAndsMeasureTest, inProgressAndsMeasureTest, selectInProgress);
        }

        public void ChangeTests(FipTest inProgressTest, FipTest measureTest, bool selectInProgress)
        {
            // The slot being selected is replaced first, with selection; the other slot is then
            // replaced without changing the selection.
            if (selectInProgress)
            {
                ChangeInProgressTest(inProgressTest, true);
                ChangeMeasureTest(measureTest, false);
            }
            else
            {
                ChangeMeasureTest(measureTest, true);
                ChangeInProgressTest(inProgressTest, false);
            }
        }

        public void ChangeSelectedTest(bool selectInProgress)
        {
            // Picks the test held by the chosen slot, which may be null.
            FipTest selectedTest = (selectInProgress) ? InProgressTest : MeasureTest;
            ChangeCurrentModification(selectedTest, selectInProgress);
        }

        public void ChangeInProgressTest(FipTest inProgressTest, bool select)
        {
            // Same test: nothing is replaced or disposed; it is only reselected if asked.
            if (_inProgressTest == inProgressTest)
            {
                if (select)
                {
                    ChangeSelectedTest(true);
                }
            }
            else
            {
                // The old in-progress test is disposed when the block ends, after the assignment
                // and selection, unless it is the current measure test. Example: with A in both
                // slots, ChangeInProgressTest(B) keeps A alive.
                using (new SmartDispose(_inProgressTest, _measureTest))
                {
                    InProgressTest = inProgressTest;
                    if (select)
                    {
                        ChangeSelectedTest(true);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors ChangeInProgressTest for the measure slot.
        /// </summary>
        public virtual void ChangeMeasureTest(FipTest measureTest, bool select)
        {
            if (_measureTest == measureTest)
            {
                if (select)
                {
                    ChangeSelectedTest(false);
                }
            }
            else
            {
                using (new SmartDispose(_measureTest, _inProgressTest))
                {
                    MeasureTest = measureTest;
                    if (select)
                    {
                        ChangeSelectedTest(false);
                    }
                }
            }
        }

        #endregion Changes

        #region Save

        /// <summary>
        /// A flow measure test reports success without setting a path or saving.
        /// </summary>
        public bool SaveTestAs(string filePath)
        {
            if (MeasureTest is TestFlowTest)
            {
                return true;
            }
            ChangeTestFilePath(filePath);
            return SaveTest(true);
        }

        public void ChangeTestFilePath(string filePath)
        {
            MeasureTest.ChangeSaveFilePath(filePath);
        }

        public bool SaveTest()
        {
            // Overwrites when the in-progress test is a flow test or the measure test was already
            // saved.
            bool overwrite = (InProgressTest is TestFlowTest || MeasureTest.IsStateSet(FipTestState.Saved));
            return SaveTest(overwrite);
        }

        protected bool SaveTest(bool overwrite)
        {
            // A test in the Validate state is not saved.
            if (MeasureTest.IsStateSet(FipTestState.Validate))
            {
                return false;
            }
            bool askOverwrite;
            // The path may be confirmed by the user; a null or empty path means no save, and the
            // call returns false.
            var filePath = GetTestFilePath(MeasureTest, true, out askOverwrite);
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }
            // The user confirming an overwrite forces overwrite mode.
            if (askOverwrite)
            {
                overwrite = true;
            }
            // Captured before Saved is set below, so the identification increment can tell a first
            // save.
            bool lastIsSaved = MeasureTest.IsStateSet(FipTestState.Saved);
            if (overwrite)
            {
                MeasureTest.ReportFilePath = string.Empty;
            }
            if (string.IsNullOrEmpty(MeasureTest.Name))
            {
                MeasureTest.ChangeSaveFilePath(filePath);
            }
            // The save path and test name are then taken from the measure's own file path and file
            // name.
            MeasureTest.ChangeSaveFilePath(MeasureTest.Measure.FilePath);
            MeasureTest.ChangeTestName(MeasureTest.Measure.FilenameWithoutExtension);
            var lastTestName = MeasureTest.GetTestName();
            // On failure Failed is added and Saved is left unchanged.
            if (!_fileService.SaveMeasure(MeasureTest.Measure, overwrite))
            {
                MeasureTest.State |= FipTestState.Failed;
                return false;
            }
            var currentTestName = MeasureTest.GetTestName();
            // If saving changed the test name, the path is refreshed from the measure.
            if (!lastTestName.Equals(currentTestName))
            {
                MeasureTest.ChangeSaveFilePath(MeasureTest.Measure.FilePath);
            }
            MeasureTest.State |= FipTestState.Saved;
            // The stored identification advances only on the first save without overwrite while
            // the in-progress test is a NextFipTest. Example: the first save of a new capture
            // increments it, and a second save does not, since lastIsSaved is true.
            if (lastIsSaved || overwrite || !(InProgressTest is NextFipTest))
            {
                return true;
            }
            _identificationService.IncrementStoredIdentification();
            return true;
        }

        /// <summary>
        /// The test path is updated only if the move succeeds.
        /// </summary>
        public void MoveTest(string newFileName)
        {
            if (_fileService.MoveMeasure(MeasureTest.Measure, newFileName))
            {
                MeasureTest.ChangeSaveFilePath(MeasureTest.Measure.FilePath);
            }
        }

        #endregion Save

        #region Capture

        /// <summary>
        /// Returns info with Completed false when the capture is not finished. Otherwise disposing
        /// the info installs and selects the new measure test, so callers can wrap the hand-off in
        /// a using block.
        /// </summary>
        public CompleteCaptureInfo CompleteCapture(IMeasureInfo measureInfo)
        {
            var info = new CompleteCaptureInfo();
            if (!IsCaptureComplete(measureInfo))
            {
                return info;
            }
            FipTest previousMeasureTest = MeasureTest;
            // When the in-progress test is neither a NextFipTest nor a TestFlowTest, the previous
            // measure test is reused.
            FipTest newMeasureTest = previousMeasureTest;
            ICmaxMeasure cmaxMeasure = measureInfo.CaptureParameters.Measure;

            // Previous
            _identificationProxy.UpdateNewMeasureIdentification(cmaxMeasure.Identification);

            // New
            if (InProgressTest is NextFipTest)
            {
                newMeasureTest = GetCaptureTest(measureInfo.CaptureParameters);
            }
            else if (InProgressTest is TestFlowTest)
            {
                // A flow test is reused as the measure test and given the captured measure.
                var flowTest = (TestFlowTest)InProgressTest;
                flowTest.ChangeMeasure(cmaxMeasure);
                newMeasureTest = flowTest;
            }
            newMeasureTest.ApplyNewTestInfo();
            // Non-flow tests are named from the capture identification; for flow tests the proxy's
            // flow identification is updated instead.
            if (!(newMeasureTest is TestFlowTest))
            {
                newMeasureTest.ChangeTestName(FileNamePreviewer.GetTestName(cmaxMeasure.Identification));
            }
            else
            {
                _identificationProxy.SetTestFlowIdentification(cmaxMeasure.Identification, _identificationProxy.NextIdentification, cmaxMeasure);
            }

            // Deferred until the info is disposed, so replacing and disposing the old measure test
            // waits for the caller.
            info.OnDispose = () =>
                {
                    ChangeMeasureTest(newMeasureTest, true);
                };

            return info;
        }

        public bool IsCaptureComplete(IMeasureInfo measureInfo)
        {
            // A stopped capture counts as complete, as does a completed one.
            return (measureInfo.CaptureState == CaptureState.Completed || measureInfo.CaptureState == CaptureState.Stopped);
        }

        private FipTest GetCaptureTest(CaptureParameters captureParameters)
        {
            // The file path joins the default file folder with the next test name.
            var test = TestFactory.GeTest<CaptureFipTest>();
            string testName = _identificationProxy.GetNextTestName();
            string filePath = _fileService.Combine(_userPreferences.DefaultFileFolder, testName);
            test.Initialize(NewTestInfo, _userPreferences);
            test.ChangeSaveFilePath(filePath);
            return test;
        }

        private bool TestIsMicrometric(FipTest fipTest)
        {
            // True only for a non-null test with a micrometric measure and test configurations.
            return fipTest != null && fipTest.Measure is ICmaxMicrometricMeasure && fipTest.TestConfigurations != null;
        }

        private string GetTestFilePath(FipTest test, bool askUserIfInvalid)
        {
            bool askAfterOverwrite;
            string filePath = GetTestFilePath(test, askUserIfInvalid, out askAfterOverwrite);
            // If validation fails or is declined, the path falls back to the default folder.
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = _userPreferences.DefaultFileFolder.AddFileNameAsPath();
            }
            return filePath;
        }

        private string GetTestFilePath(FipTest test, bool askUserIfInvalid, out bool overwriteAsked)
        {
            string filePath;
            if (_fileService.ValidateFilePath(test.SaveFilePath, askUserIfInvalid, out filePath, out overwriteAsked))
            {
                // Case-insensitive extension check. Example: "run1" becomes "run1" plus the
                // extension, while a path already ending in the extension in any case is returned
                // unchanged.
                if (filePath.ToUpper().EndsWith(_fileService.Infos.CMax2FileExtension.ToUpper()))
                {
                    return filePath;
                }
                // Flow test paths are returned without adding the extension.
                if (test is TestFlowTest)
                {
                    return filePath;
                }
                return filePath + _fileService.Infos.CMax2FileExtension;
            }
            return null;
        }

        #endregion Capture

        private void NewTestInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only update-count changes trigger the re-apply, and only when an in-progress test
            // exists.
            if (e.PropertyName == NewTestInfo.PropertyUpdateCount && InProgressTest != null)
            {
                InProgressTest.ApplyNewTestInfo();
            }
        }

        #region SmartDispose

        /// <summary>
        /// Disposes one test when its using block ends unless it is null or the same object as the
        /// test kept alive.
        /// </summary>
        private class SmartDispose : IDisposable
        {
            private readonly FipTest _testToDispose;
            private readonly FipTest _testAlive;

            public SmartDispose(FipTest testToDispose, FipTest testAlive)
            {
                _testToDispose = testToDispose;
                _testAlive = testAlive;
            }

            public void Dispose()
            {
                if (_testToDispose == null || _testToDispose == _testAlive)
                {
                    return;
                }
                _testToDispose.Dispose();
            }
        }

        #endregion

        #region CompleteCapture

        public class CompleteCaptureInfo : IDisposable
        {
            /// <summary>
            /// Completed is true exactly when a dispose action has been set.
            /// </summary>
            public bool Completed { get { return OnDispose != null; } }

            public Action OnDispose { get; set; }

            public void Dispose()
            {
                if (OnDispose != null) OnDispose();
            }
        }

        #endregion
    }
}
