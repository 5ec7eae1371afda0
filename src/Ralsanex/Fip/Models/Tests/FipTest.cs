/*
 * Wraps one capture measure as a test and tracks its state flags, verdict and save or redo flags,
 * raising a change notification for each through ChangeProperty. Callers are expected to construct
 * the test, then call Initialize. Initialize stores the device info and user preferences and then
 * runs ApplyNewTestInfo, which may recompute multi-fiber compatibility and push it to both the
 * preferences and the measure's test configurations. ChangeMeasure swaps in a new measure while
 * keeping the old save path and marking a result as present. The extension class adds
 * null-tolerant queries that tell live working measures apart from stored ones.
 */
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Mvvm;
using System;

namespace Ralsanex.Fip.Models.Tests
{
    public abstract class FipTest : NotifierObject
	{
		/// <summary>
		/// Names passed to ChangeProperty and OnPropertyChanged so observers can tell which
		/// property changed.
		/// </summary>
		public static string PropertyMeasure = "Measure";
		public static string PropertyName = "Name";
		public static string PropertyState = "State";
		public static string PropertyResult = "Result";
		public static string PropertyReportFilePath = "ReportFilePath";
		public static string PropertySaveInProgress = "SaveInProgress";
		public static string PropertyRedoCancelled = "RedoCancelled";

		private ICmaxMeasure _measure;
        private FipTestState _state;
        private Verdict _result;
        private bool _saveInProgress;
        private bool _redoCancelled;
        private string _reportFilePath;

        protected UserPreferencesModel UserPreferences { get; private set; }
        protected NewTestInfo NewTestInfo { get; private set; }

        /// <summary>
        /// A test built from an existing measure starts as having a result and as already saved.
        /// </summary>
        protected FipTest(ICmaxMeasure measure)
            : this(measure, FipTestState.HaveResult | FipTestState.Saved)
        {
        }

        /// <summary>
        /// The measure must be non-null because its verdict is read at once to seed Result.
        /// </summary>
        protected FipTest(ICmaxMeasure measure, FipTestState state)
        {
            _measure = measure;
            _state = state;
            _result = _measure.Result;
        }

        #region "Dispose Implementation"

        /// <summary>
        /// Disposes the owned measure once and clears the reference, so a second Dispose skips it;
        /// after this TestConfigurations returns null.
        /// </summary>
        public override void Dispose()
        {
            if (_measure != null)
            {
                _measure.Dispose();
                _measure = null;
            }

            base.Dispose();
        }

        #endregion

        #region "Fip properties"

        /// <summary>Gets the FIP measure.</summary>
        public ICmaxMeasure Measure
        {
            get { return _measure; }
            protected set { ChangeProperty(PropertyMeasure, value, ref _measure); }
        }

        /// <summary>Gets the short file name of this FIP measure.</summary>
        public string Name
        {
            // Derived from the measure's file name, so renaming or moving the file changes it.
            get { return _measure.FilenameWithoutExtension; }
        }

        public virtual string GetTestName()
        {
            return Name;
        }

        public virtual void ChangeTestName(string testName)
        {
            // The comparison ignores case, so renaming "Fiber01" to "FIBER01" returns here without
            // touching the file name or raising a notification.
            if (String.Compare(Name, testName, StringComparison.OrdinalIgnoreCase) == 0)
                return;

            _measure.ChangeFileName(testName);
            OnPropertyChanged(PropertyName);
        }

        public virtual void ChangeSaveFilePath(string filePath)
        {
            _measure.ChangeFilePath(filePath);
            // Name is read from the file path, so changing the path also raises a Name
            // notification.
            OnPropertyChanged(PropertyName);
        }

        /// <summary>Gets a boolean value indicating a save is in progress.</summary>
        public bool SaveInProgress
        {
            get { return _saveInProgress; }
            set { ChangeProperty(PropertySaveInProgress, value, ref _saveInProgress); }
        }

        /// <summary>Gets the current state of this FIP measure.</summary>
        public FipTestState State
        {
            get { return _state; }
            set { ChangeProperty(PropertyState, value, ref _state); }
        }
        /// <summary>Gets the verdict of this FIP measure.</summary>
        public Verdict Result
        {
            get { return _result; }
            internal set { ChangeProperty(PropertyResult, value, ref _result); }
        }

        public string ReportFilePath
        {
            get { return _reportFilePath; }
            set { ChangeProperty(PropertyReportFilePath, value, ref _reportFilePath); }
        }
        public bool RedoCancelled
        {
            get { return _redoCancelled; }
            set { ChangeProperty(PropertyRedoCancelled, value, ref _redoCancelled); }
        }

        public string SaveFilePath
        {
            get { return _measure.FilePath; }
        }

        #endregion

        #region "Test Configurations"

        public virtual TestConfigurationsBase TestConfigurations
        {
            get
            {
                if (_measure != null)
                    return _measure.TestConfigurations;
                return null;
            }
        }

        #endregion

        #region "Public methods"

        public bool IsStateSet(FipTestState state)
        {
            // True only when every bit of the argument is set. With State = HaveResult | Saved,
            // IsStateSet(Saved) is true but IsStateSet(Saved | Redo) is false; an argument with no
            // bits set always gives true.
            return (State & state) == state;
        }

		public bool HasResult()
		{
			// Both the flag and a real verdict are needed, so a test flagged HaveResult whose
			// verdict is still None reports no result.
			return (IsStateSet(FipTestState.HaveResult) && Result != Verdict.None);
		}

		public virtual void Initialize(NewTestInfo newTestInfo, UserPreferencesModel userPreferences)
        {
            this.NewTestInfo = newTestInfo;
            this.UserPreferences = userPreferences;
            // NewTestInfo and UserPreferences must be set before this call because
            // ValidateConnectorCompatibility reads both.
            this.ApplyNewTestInfo();
        }

        public virtual void ApplyNewTestInfo()
        {
            // Saved or redo tests keep the compatibility they already have.
            if (IsStateSet(FipTestState.Saved) || IsStateSet(FipTestState.Redo))
                return;

            this.ValidateConnectorCompatibility();
        }

        public virtual void ValidateConnectorCompatibility()
        {
            // Unlike ApplyNewTestInfo, a direct call still runs for a saved test as long as Redo
            // is also set.
            if (IsStateSet(FipTestState.Saved) && !IsStateSet(FipTestState.Redo))
                return;

            var mfCompatibility = MfCompatibility.None;
            
			// Mobile platforms support only the three-position mode. With a three-step-tip probe,
			// mobile gets ThreePosition and other platforms get Both. On other platforms an
			// MF-capable probe without that support gives Micrometric, and anything else stays
			// None.
			if (RunningDevice.Current.PlatformType.IsMobile())
            {
                if (NewTestInfo.SupportThreeStepTriggerTip)
                    mfCompatibility = MfCompatibility.ThreePosition;
            }
            else
            {
                if (NewTestInfo.SupportThreeStepTriggerTip)
                    mfCompatibility = MfCompatibility.Both;
                else if (NewTestInfo.ProbeIsMfCapable)
                    mfCompatibility = MfCompatibility.Micrometric;
            }

            UserPreferences.ChangeMfCompatibility(mfCompatibility);
            // TestConfigurations must be non-null here, meaning a measure is still attached.
            TestConfigurations.ChangeMfCompatibility(mfCompatibility);
        }

        public virtual void ChangeMeasure(ICmaxMeasure measure)
        {
            // The new measure inherits the current save path, so the replacement is saved where
            // the old one was. The old measure is not disposed here.
            if (Measure != null && !String.IsNullOrEmpty(Measure.FilePath))
                measure.ChangeFilePath(Measure.FilePath);

            Measure = measure;
            Result = measure.Result;

            // A swapped-in measure always counts as having a result.
            State &= ~FipTestState.NoResult;
            State |= FipTestState.HaveResult;
        }

        public virtual void SetInProgressTest()
        {
            // Empty by default
        }

        public virtual void CompleteTest(CaptureState state)
        {
            // Empty by default
        }

        public virtual FipIdentification GetMeasureIdentification(IdentificationProxy proxy)
        {
            return Measure.Identification;
        }

        #endregion
    }

    public static class FipTestExtensions
    {
        public static bool HasWorkingMeasure(this FipTest test)
        {
            // A working measure is the live one being captured, as opposed to one loaded from a
            // file.
            return (test.Measure is IWorkingMeasure);
        }

        public static ICmaxMeasure GetValidMeasure(this FipTest test)
        {
            // Null for a missing test or a working measure. Otherwise this returns Measure, which
            // can itself be null after Dispose.
            if (test == null || test.HasWorkingMeasure())
                return null;

            return test.Measure;
        }

        public static bool IsInvalidMeasure(this FipTest test)
        {
            // True for a null test, a working measure or a missing measure.
            return test.GetValidMeasure() == null;
        }

        public static ITestConfig GetSelectedTestConfig(this FipTest test)
        {
            if (test == null || test.TestConfigurations == null)
                return null;

            return test.TestConfigurations.SelectedTestConfig;
        }
    }
}
