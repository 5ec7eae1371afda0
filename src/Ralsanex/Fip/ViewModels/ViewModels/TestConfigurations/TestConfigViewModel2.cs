/*
 * Provides two view models for showing a test configuration: a fixed title and value pair, and a
 * wrapper around an ITestConfig. The wrapper builds five such lines once in its constructor, from
 * localized titles and formatted config values. Unlike TestConfigViewModel, IsHidden keeps no
 * field of its own. It reads and writes the config's Hidden directly, so the config is the single
 * place that flag lives. Selection and highlight are held only in this object and never reach the
 * config.
 */
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Resources.Properties.Base;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    /// <summary>
    /// An immutable pair for one labelled row. Both values are fixed at construction.
    /// </summary>
    public class TestConfigLineViewModel: BaseViewModel
    {
        public string Title
        {
            get;
            private set;
        }

        public string Value
        {
            get;
            private set;
        }

        public TestConfigLineViewModel(string title, string value)
        {
            Title = title;
            Value = value;
        }
    }

    public class TestConfigViewModel2: BaseViewModel
    {
        public static readonly string PropertyIsHighlighted = "IsHighlighted";
        public static readonly string PropertyIsSelected = "IsSelected";
        public static readonly string PropertyIsHidden = "IsHidden";

        /// <summary>
        /// Set only in the constructor. The lines and all forwarding properties read it.
        /// </summary>
        public ITestConfig TestConfig {get; private set;}

       
        public TestConfigViewModel2(ITestConfig testConfig)
        {
            TestConfig = testConfig;
            // The lines are snapshots built once, so they do not follow later changes to the
            // config. The fiber type text depends on both Mode and Polish through ToUiFiberType.
            FiberModeViewModel = new TestConfigLineViewModel(Resources.Properties.Fip.Resources.FiberTypeColon , TestConfig.Mode.ToUiFiberType(TestConfig.Polish).AsString());
            AnalysisSensitivityViewModel = new TestConfigLineViewModel(Resources.Properties.Fip.Resources.AnalysisMode , TestConfig.Sensitivity.AsString());
            // The cladding number is inserted into CladdingFormat rather than shown as a bare
            // number.
            CladdingViewModel = new TestConfigLineViewModel(Resources.Properties.Fip.Resources.CladdingDiameter, string.Format(Resources.Properties.Base.Resources.CladdingFormat, TestConfig.Cladding));
            ARCoatedViewModel = new TestConfigLineViewModel(Resources.Properties.Fip.Resources.ARCoated , TestConfig.ARCoated.AsARCoatedString());
            FipThresholdStandardViewModel = new TestConfigLineViewModel(Resources.Properties.Fip.Resources.FipThresholdStandard , TestConfig.FipThresholdStandard.AsFipThrestholdStandardString());
        }
        
        public TestConfigLineViewModel FiberModeViewModel
        {
            get;
            private set;
        }
        
        public TestConfigLineViewModel AnalysisSensitivityViewModel
        {
            get;
            private set;
        }
        
        public TestConfigLineViewModel CladdingViewModel
        {
            get;
            private set;
        }

        public TestConfigLineViewModel ARCoatedViewModel
        {
            get;
            private set;
        }

        public TestConfigLineViewModel FipThresholdStandardViewModel
        {
            get;
            private set;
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
        
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                ChangeProperty(PropertyIsSelected , value , ref _isSelected);
            }
        }


        private bool _isHighlighted;
        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            set { ChangeProperty(PropertyIsHighlighted , value , ref _isHighlighted); }
        }

        public bool IsHidden
        {
            // Reads straight from the config, so external changes to Hidden are seen, but without
            // a change notification.
            get { return TestConfig.Hidden; }
            set 
            {
                // Copies Hidden into a local so ChangeProperty can compare it and raise the
                // notification. The config is written back only when ChangeProperty returns true.
                bool isHidden = TestConfig.Hidden;
                if (ChangeProperty(PropertyIsHidden, value, ref isHidden))
                    TestConfig.Hidden = isHidden;
            }
        }


        /// <summary>
        /// Uses the same rule as TestConfigViewModel.IsTipCompliant: multi-fiber is never
        /// compliant, and otherwise only a PC tip on a Pc-polished config qualifies.
        /// </summary>
        public bool IsTipCompliant(Tip tip)
        {
            if (Connector.IsMf())
                return false;

            // Tip is selectable only when Polish Type = PC and
            // The selected Analysis Configuration (test config) supports Tip PC
            return ((tip == Tip.PC1250) || (tip == Tip.PC1550)) && (TestConfig.Polish == PolishingType.Pc);
        }
    }
}
