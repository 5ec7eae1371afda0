/*
 * A test inside a test flow: it keeps its flow id and display name, and forces the flow's file
 * extension onto each measure it holds. It supports redoing a capture with undo. Redo keeps the
 * current measure aside and points the save path to a fresh GUID name in the same folder.
 * ConfirmRedo(true) drops that kept measure, while ConfirmRedo(false) puts it back, commits it and
 * sets RedoCancelled. While Redo is set, TestConfigurations returns the set given at construction
 * instead of the measure's own. IsRedoTest decides from AutoNavigate and the user's preference
 * whether the redo prompt is shown.
 */
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.UserPreferences;
using System;

namespace Ralsanex.Fip.Models.Tests
{
    public class TestFlowTest : FipTest
    {
        public static string PropertyLoadingInProgress = "LoadingInProgress";

        private readonly string _testName;
        /// <summary>
        /// May be null when the shorter constructor is used; TestConfigurations then returns null
        /// during a redo.
        /// </summary>
        private readonly TestConfigurationsBase _testConfigurationFromTask;
        private readonly string _fileExtension;
        private readonly IFileService _fileService;

        /// <summary>
        /// Measure held during a redo so it can be restored on cancel or disposed on confirm.
        /// </summary>
        private ICmaxMeasure _previousMeasure;
        private bool _loadingInProgress;


        public string Id { get; private set; }
		public object OriginalTest { get; set; }
		public bool IsTestConfigurationLoaded { get; set; }
		public bool AutoNavigate { get; set; }

		public TestFlowTest(string id, ICmaxMeasure measure, FipTestState state, string newFileExtension, string testName, IFileService fileService) : this(id, measure, state, newFileExtension, testName, null, fileService)
        {
        }

        public TestFlowTest(string id, ICmaxMeasure measure, FipTestState state, string newFileExtension, string testName, TestConfigurationsBase testConfigs, IFileService fileService)
            : base(measure, state)
        {
            Id = id;
            _fileExtension = newFileExtension;
            // Base construction has already stored the measure, so Measure is the one passed in.
            Measure.Extension = _fileExtension;
            _testName = testName;
			_testConfigurationFromTask = testConfigs;
            _fileService = fileService;
        }

        #region "Dispose Implementation"

        public override void Dispose()
        {
            // The kept redo measure is released before the base disposes the current one.
            DisposePreviousMeasure();
            base.Dispose();
        }

        private void DisposePreviousMeasure()
        {
            if (_previousMeasure != null)
            {
                _previousMeasure.Dispose();
                _previousMeasure = null;
            }
        }

        #endregion 

        #region "Fip properties"

        public bool LoadingInProgress
        {
            get { return _loadingInProgress; }
            set
            {
                // Raises the notification on every assignment, even for an unchanged value, since
                // it bypasses ChangeProperty.
                _loadingInProgress = value;
                OnPropertyChanged(PropertyLoadingInProgress);
            }
        }

        #endregion

        #region "Public methods"

        public override void ChangeMeasure(ICmaxMeasure measure)
        {
            // Set before the base call, so every measure this test holds carries the flow's
            // extension.
            measure.Extension = _fileExtension;
            base.ChangeMeasure(measure);

            // Undoes the HaveResult flag the base just set when inspection is required but the
            // selected fiber has no result. The null-conditional chain treats a missing measure
            // info, connector or fiber as no result, but a null inspection setting never clears
            // the flag.
            if (measure?.MeasureInfo?.Connector?.GetSelectedFiber()?.MeasureResult == null && measure?.TestConfigurations?.InspectionAnalysis == true)
                State &= ~FipTestState.HaveResult;
        }

        public override TestConfigurationsBase TestConfigurations
        {
            get
            {
                if (IsStateSet(FipTestState.Redo))
                    return _testConfigurationFromTask;
                return base.TestConfigurations;
            }
        }

        #endregion

        public override string GetTestName()
        {
            return _testName;
        }

        public virtual void BindMeasureToTask()
        {
        }

        public virtual void SaveCompleted()
        {
        }

        public virtual string NewFilePath
        {
            get
            {
                var directory = _fileService.GetDirectoryName(SaveFilePath);
                // A new GUID is drawn on each read, so two reads give two different paths; no
                // extension is appended here.
                return _fileService.Combine(directory, Guid.NewGuid().ToString());
            }
        }

        /// <summary>
        /// Redo this test's measure by keeping the same file name and folder, but overwriting it with a new temporary name. 
        /// This allows us to propose the user with an Undo option. Once he validate the new test, we can delete the overwritten measure
        /// </summary>
        public void Redo()
        {
			// Resets the cancel flag from an earlier redo so observers see only this redo's
			// outcome.
			RedoCancelled = false;
			State |= FipTestState.Redo;
			// The measure is kept before its path is changed, so it can be restored if the redo is
			// cancelled.
			_previousMeasure = Measure;
            ChangeSaveFilePath(NewFilePath);
        }

        public void RemoveRedo()
        {
            State &= ~FipTestState.Redo;
        }

        /// <summary>
        /// Confirm or cancel redo process
        /// </summary>
        /// <param name="confirm"></param>
        public virtual void ConfirmRedo(bool confirm)
        {
            // Redo is cleared first, so TestConfigurations returns the measure's own configs again
            // for the steps below.
            RemoveRedo();

            if (confirm)
            {
                // Clearing Saved lets ApplyNewTestInfo recompute compatibility for the new
                // capture.
                State &= ~FipTestState.Saved;
                ApplyNewTestInfo();
                DisposePreviousMeasure();
            }
            else if (_previousMeasure != null) //cancel redo process
            {
                // The base ChangeMeasure gives the restored measure the current save path and
                // marks it as having a result.
                ChangeMeasure(_previousMeasure);
                _previousMeasure = null;
                Measure.CommitChanges();
                RedoCancelled = true;
			}
        }

        public override FipIdentification GetMeasureIdentification(IdentificationProxy proxy)
        {
            // A test with nothing captured yet takes the proxy's next identification instead of
            // reading one from the measure.
            if (Measure == null || Measure.MeasureInfo == null || Measure.MeasureInfo.CaptureState == CaptureState.NothingStateSet)
                return proxy.NextIdentification;

            return base.GetMeasureIdentification(proxy);
        }

		public bool IsRedoTest(UserPreferencesModel userPreferences)
		{
			// Always display the dialog box if this::AutoNavigate is false
			if (!AutoNavigate)
				return true;

			// The result is true when the redo prompt should be shown: Never always shows it and
			// Always never does. OnlyOnPass shows it unless the measure's verdict is Pass, or when
			// the measure is missing. Any other preference value gives false.
			switch (userPreferences.AutoNavigateType)
			{
				case AutoNavigateType.Always: return false;
				case AutoNavigateType.Never: return true;
				case AutoNavigateType.OnlyOnPass: return (Measure == null || Measure.Result != Verdict.Pass);
			}

			return false;
		}
    }
}
