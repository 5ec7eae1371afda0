/*
 * Wraps one ITestConfig as a picker item. It exposes the config's fields read-only and adds
 * selection, highlight and hidden state for the UI. IsHidden is a local copy seeded in the
 * constructor, and the OnPropertyChanged override writes it back to the config's Hidden on each
 * change. Hidden, by contrast, reads the config directly. GetValue hands the picker the wrapped
 * config itself.
 */
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Resources.Properties.Fip;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    public class TestConfigViewModel: PickerItem
    {
        public static readonly string PropertyName = "Name";
        public static readonly string PropertyFiberMode = "FiberMode";
        public static readonly string PropertyPolish = "Polish";
        public static readonly string PropertyAnalysisSensitivity = "AnalysisSensitivity";


        /// <summary>
        /// Assigned only in the constructor. Every forwarding property below reads through it, so
        /// they always show the config's current values.
        /// </summary>
        internal ITestConfig TestConfig { get; private set; }

        public TestConfigViewModel(ITestConfig testConfig)
        {
            TestConfig = testConfig;
            // Going through the setter rather than the field means the write-back in
            // OnPropertyChanged can run here as well, giving the config the value it already has.
            IsHidden = testConfig.Hidden;
        }

        public static readonly string PropertyIsHighlighted = "IsHighlighted";
        public static readonly string PropertyIsSelected = "IsSelected";
        

        public static readonly string PropertyCladding = "Cladding";

        private bool _isHighlighted;
        private bool _isSelected;

        private bool _isHidden;

        public static readonly string PropertyIsHidden = "IsHidden";

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // Keeps the config's Hidden flag in step with the UI flag. Without this, hiding an
            // item would only change this wrapper.
            if (propertyName == PropertyIsHidden)
                TestConfig.Hidden = IsHidden;
        }
        public string Name
        {
            get { return TestConfig.Name; }
        }

        public string Key
        {
            get { return TestConfig.Key; }
        }

        public ConnectorType Connector
        {
            get { return TestConfig.Connector; }
        }

        public FiberType FiberMode
        {
            get { return TestConfig.Mode; }
        }

        public PolishingType Polish
        {
            get { return TestConfig.Polish; }
        }

        public bool ARCoated
        {
            get { return TestConfig.ARCoated; }
        }

        public FipThresholdStandard FipThresholdStandard
        {
            get { return TestConfig.FipThresholdStandard; }
        }

        public AnalysisSensitivityMode AnalysisSensitivity
        {
            get { return TestConfig.Sensitivity; }
        }

        public int Cladding
        {
            get { return TestConfig.Cladding; }
        }

        public bool IsUserImported
        {
            get { return TestConfig.UserImported; }
        }
        public bool Hidden
        {
            get { return TestConfig.Hidden; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                ChangeProperty(PropertyIsSelected, value, ref _isSelected);
            }
        }


        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            set { ChangeProperty(PropertyIsHighlighted, value, ref _isHighlighted); }
        }

        public bool IsHidden
        {
            get { return _isHidden; }
            set { ChangeProperty(PropertyIsHidden, value, ref _isHidden); }
        }


        /// <summary>
        /// Multi-fiber connectors are never compliant. Otherwise only PC1250 or PC1550 on a
        /// Pc-polished config qualifies; for example, Tip.Flat returns false even when the polish
        /// is Pc.
        /// </summary>
        public bool IsTipCompliant(Tip tip)
        {
            if (Connector.IsMf())
                return false;

            // Tip is selectable only when Polish Type = PC and
            // The selected Analysis Configuration (test config) supports Tip PC
            return ((tip == Tip.PC1250) || (tip == Tip.PC1550)) && (TestConfig.Polish == PolishingType.Pc);
        }

        /// <summary>
        /// The picker receives the ITestConfig, not this wrapper.
        /// </summary>
        public override object GetValue()
        {
            return TestConfig;
        }
    }
}
