/*
 * Holds the list of test configurations and the current selection. Most selection settings are not
 * stored here but read from and written to the repository passed in, with a change notification
 * raised for each. OnPropertyChanged reacts to some changes. A new selection is remembered per
 * connector type before listeners are notified. A switch of MfCompatibility to None moves a
 * multi-fiber selection back to the last single-fiber one. The list methods edit TestConfigs in
 * place and then reassign it sorted with user-imported entries first, so each edit raises one
 * TestConfigs notification. Save, ChangeMfCompatibility and CanEdit are hooks that do nothing
 * here.
 */
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralsanex.Fip.Models.Tests
{
    public abstract class TestConfigurationsBase : NotifierObject
    {
        public static readonly string PropertyTestConfigs = "TestConfigs";
        public static readonly string PropertySelectedTestConfig = "SelectedTestConfig";
        public static readonly string PropertySelectedConnectorSubType = "ConnectorSubType";
        public static readonly string PropertySelectedTip = "Tip";
        public static readonly string PropertySelectedKeyOrientation = "KeyOrientation";
        public static readonly string PropertySelectedFiberArrangement = "FiberArrangement";
        public static readonly string PropertyMfCompatibility = "MfCompatibility";
        public static readonly string PropertyPolarityExpected = "PolarityExpected";
        public static readonly string PropertyPolarityAnalysis = "PolarityAnalysis";
        public static readonly string PropertyContinuityAnalysis = "ContinuityAnalysis";
        public static readonly string PropertyARCoatingAnalysis = "ARCoatingAnalysis";
        public static readonly string PropertyInspectionAnalysis = "InspectionAnalysis";

        private List<ITestConfig> _testConfigs;
        private ITestConfig _selectedTestConfig;
        private MfCompatibility _mfCompatibility;
		private bool _arCoating;

        /// <summary>
        /// The backing store for the selection properties that have no field here.
        /// </summary>
        protected readonly ITestConfigRepository TestConfigRepository;

        protected TestConfigurationsBase(ITestConfigRepository testConfigRepository)
        {
            TestConfigRepository = testConfigRepository;
        }

        public List<ITestConfig> TestConfigs
        {
            get { return _testConfigs; }
			set { ChangeProperty(PropertyTestConfigs, value, ref _testConfigs); }
        }
        public ITestConfig SelectedTestConfig
        {
            get { return _selectedTestConfig; }
            set { ChangeProperty(PropertySelectedTestConfig, value, ref _selectedTestConfig); }
        }
        /// <summary>
        /// The last selection for each connector family, kept so a selection can be restored when
        /// the connector type or multi-fiber support changes.
        /// </summary>
        public ITestConfig SingleFiberSelectedTestConfig {get; protected set; }
        public ITestConfig TransceiverSelectedTestConfig { get; protected set; }
        public ITestConfig MultiFiberSelectedTestConfig { get; protected set; }
        public ITestConfig MfTransceiverSelectedTestConfig { get; protected set; }
        public Dictionary<string, string> SelectedTestConfigKeys { get; protected set; }
        public ConnectorSubType SelectedConnectorSubType
        {
            get { return TestConfigRepository.ConnectorSubType; }
            // The repository keeps the value. The private ChangeProperty overload below passes the
            // current repository value as the old value and a callback that writes the new one
            // back.
            set { ChangeProperty(PropertySelectedConnectorSubType, value, TestConfigRepository.ConnectorSubType, (repo, val) => repo.ConnectorSubType = val); }
        }
        public Tip SelectedTip
        {
            get { return TestConfigRepository.Tip; }
            set { ChangeProperty(PropertySelectedTip, value, TestConfigRepository.Tip, (repo, val) => repo.Tip = val); }
        }
        public bool SelectedKeyOrientation
        {
            get { return TestConfigRepository.KeyOrientation; }
            set { ChangeProperty(PropertySelectedKeyOrientation, value, TestConfigRepository.KeyOrientation, (repo, val) => repo.KeyOrientation = val); }
        }
        public FiberArrangement SelectedFiberArrangement
        {
            get { return TestConfigRepository.FiberArrangement; }
            set { ChangeProperty(PropertySelectedFiberArrangement, value, TestConfigRepository.FiberArrangement, (repo, val) => repo.FiberArrangement = val); }
        }
        public MfCompatibility MfCompatibility
        {
            get { return _mfCompatibility; }
            // Set by derived classes, typically from ChangeMfCompatibility; the setter triggers
            // the fallback in OnIsMfSupportedChanged.
            protected set { ChangeProperty(PropertyMfCompatibility, value, ref _mfCompatibility); }
        }
        public Polarity PolarityExpected
        {
            get { return TestConfigRepository.PolarityExpected; }
            set { ChangeProperty(PropertyPolarityExpected, value, TestConfigRepository.PolarityExpected, (repo, val) => repo.PolarityExpected = val); }
        }
        public bool PolarityAnalysis
        {
            get { return TestConfigRepository.PolarityAnalysis; }
            set { ChangeProperty(PropertyPolarityAnalysis, value, TestConfigRepository.PolarityAnalysis, (repo, val) => repo.PolarityAnalysis = val); }
        }
        public bool ContinuityAnalysis
        {
            get { return TestConfigRepository.ContinuityAnalysis; }
            set { ChangeProperty(PropertyContinuityAnalysis, value, TestConfigRepository.ContinuityAnalysis, (repo, val) => repo.ContinuityAnalysis = val); }
        }
        public bool ARCoatingAnalysis
        {
            get { return _arCoating; }
            protected set { ChangeProperty(PropertyARCoatingAnalysis, value, ref _arCoating); }
        }
        public bool InspectionAnalysis
        {
            get { return TestConfigRepository.InspectionAnalysis; }
            set { ChangeProperty(PropertyInspectionAnalysis, value, TestConfigRepository.InspectionAnalysis, (repo, val) => repo.InspectionAnalysis = val); }
        }
        public virtual bool CanEdit { get { return false; } }

        #region "Property Changed Events"

        protected override void OnPropertyChanged(string propertyName)
        {
            // The per-connector copy is updated before base notification, so handlers already see
            // the matching family selection.
            if (propertyName == PropertySelectedTestConfig)
                OnSelectedTestConfigChanged();

            base.OnPropertyChanged(propertyName);

            // These run after listeners are notified, so a fallback selection below raises its own
            // SelectedTestConfig notification after the MfCompatibility one.
            if (propertyName == PropertyMfCompatibility)
                OnIsMfSupportedChanged();
            if (propertyName == PropertyARCoatingAnalysis)
                OnARCoatingChanged();
        }

        private void OnSelectedTestConfigChanged()
        {
            if (SelectedTestConfig == null)
                return;
            // Single-fiber and transceiver connectors have their own slot, and every other
            // connector type falls into MultiFiberSelectedTestConfig.
            // MfTransceiverSelectedTestConfig is not assigned by this switch.
            switch (SelectedTestConfig.Connector)
            {
                case ConnectorType.SingleFiber:
                    SingleFiberSelectedTestConfig = SelectedTestConfig;
                    break;
                case ConnectorType.Transceiver:
                    TransceiverSelectedTestConfig = SelectedTestConfig;
                    break;
                default:
                    MultiFiberSelectedTestConfig = SelectedTestConfig;
                    break;
            }
        }

        private void OnIsMfSupportedChanged()
        {
            // Example: an MF config is selected and compatibility drops to None, so the selection
            // becomes the last single-fiber config. That may be null if none was ever selected.
            if (MfCompatibility == MfCompatibility.None && SelectedTestConfig != null && SelectedTestConfig.Connector.IsMf())
                SelectedTestConfig = SingleFiberSelectedTestConfig;
        }

        private void OnARCoatingChanged(){

        }

        #endregion

        #region "Public methods"

        public virtual void Add(ITestConfig item)
        {
            // TestConfigs must already be a list; a null list throws here.
            TestConfigs.Add(item);

            RefreshTestConfigs();
        }

		private void RefreshTestConfigs()
        {
            // OrderByDescending is stable, so imported configs move to the front and otherwise
            // keep their order: [A(local), B(imported), C(local)] becomes [B, A, C]. The new list
            // reference is what raises the TestConfigs notification.
            TestConfigs = TestConfigs.OrderByDescending(x => x.UserImported).ToList();
        }

        public virtual void AddRange(IEnumerable<ITestConfig> items)
        {
            foreach (var item in items)
            {
                TestConfigs.Add(item);
            }

            RefreshTestConfigs();
        }

        public void Remove(ITestConfig item)
        {
            Remove(item.Key);
        }

        public void Remove(string key)
        {
            // First throws InvalidOperationException when no config has the key. With duplicate
            // keys, only the first match is removed.
            TestConfigs.Remove(TestConfigs.First(x => (x.Key == key)));
            RefreshTestConfigs();
        }

        public virtual void Replace(ITestConfig item)
        {
            // The replacement takes the slot of the first config with the same key, so it keeps
            // its place until the re-sort moves it by UserImported. A missing key throws as in
            // Remove.
            int indexOfItemToReplace = TestConfigs.IndexOf(TestConfigs.First(x => (x.Key == item.Key)));
            TestConfigs.RemoveAt(indexOfItemToReplace);
            TestConfigs.Insert(indexOfItemToReplace, item);

            RefreshTestConfigs();
        }

        public virtual void ChangeMfCompatibility(MfCompatibility mfCompatibility)
        {
        }

        public virtual void Save()
        {
        }

        #endregion

        #region "Private methods"

        private void ChangeProperty<T>(string propertyName, T newValue, T oldValue, Action<ITestConfigRepository, T> setValue)
        {
            // oldValue is a local copy, so the ref only affects that copy. The stored value
            // changes only through the callback, which writes newValue into the repository.
            ChangeProperty(propertyName, newValue, ref oldValue, old => setValue(TestConfigRepository, newValue), null);
        }

        #endregion
    }
}
