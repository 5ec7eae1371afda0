/*
 * Drives the analysis configuration form. From a snapshot model and a set of flags it builds one
 * item view model per setting, then keeps the items' visibility and enabled state consistent as
 * they are edited. The item handlers react only to Value changes. A connector change rebuilds the
 * fiber type choices and reruns the visibility rules, and a sub-type change resets the fiber
 * arrangement choices. The inspection and polarity switches update the items that depend on them.
 * GetSavedModel reads the items back into a new model, while Validate clears the dirty marks and
 * bumps UpdateCount.
 */
using System;
using System.Collections.Generic;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
	public class AnalysisConfigurationViewModel : BaseViewModel
    {
        /// <summary>
        /// Bit values meant to be combined with |. For example, CanChangeConnector | ReadOnly is
        /// 17, which still leaves the connector item disabled because ReadOnly is set.
        /// </summary>
        [Flags]
        public enum Flags
        {
            None                =  0,
            CanChangeConnector  =  1,
            SupportContinuity   =  2,
            UseMfAsOneType      =  4,
            MfSupported         =  8,
            ReadOnly            = 16,
            CanEditAnalysis     = 32,
        }

        /// <summary>
        /// Names passed to ChangeProperty so change notifications carry them and listeners can
        /// compare against them.
        /// </summary>
        public static readonly string PropertyUpdateCount = nameof(UpdateCount);
        public static readonly string PropertyEnableContinuityAndPolarityChange = nameof(EnableContinuityAndPolarityChange);
        public static readonly string PropertyEnableInspectionChange = nameof(EnableInspectionChange);

        /// <summary>
        /// Fixed at construction; every visibility and enable rule reads it through IsFlagSet.
        /// </summary>
        private readonly Flags _flags;
        private readonly AnalysisConfigurationModel _model;
        /// <summary>
        /// Incremented by Validate each time dirty edits are accepted.
        /// </summary>
        private int _updateCount;

        public AnalysisConfigurationConnectorViewModel ConnectorType { get; private set; }
        public AnalysisConfigurationUiFiberTypeViewModel ConnectorFiberType { get; private set; }
        public AnalysisConfigurationTipViewModel ConnectorTip { get; private set; }
        public AnalysisConfigurationConnectorSubViewModel ConnectorSubType { get; private set; }
        public AnalysisConfigurationKeyOrientationViewModel KeyOrientation { get; private set; }
        public AnalysisConfigurationFiberArrangementViewModel FiberArrangement { get; private set; }

        public AnalysisConfigurationContinuityAndPolarityNotSupportedViewModel ContinuityAndPolarityNotSupported { get; private set; }
        public AnalysisConfigurationSwitchViewModel InspectionAnalysis { get; private set; }
        public AnalysisConfigurationSwitchViewModel ContinuityAnalysis { get; private set; }
        public AnalysisConfigurationSwitchViewModel PolarityAnalysis { get; private set; }
        public AnalysisConfigurationPolarityViewModel PolarityExpected { get; private set; }
        public AnalysisConfigurationSwitchViewModel StopOnFirstFail { get; private set; }

        /// <summary>
        /// Both fields are seeded in the constructor without notification, then replaced by
        /// UpdateItemsVisibility through the notifying setters.
        /// </summary>
        private bool _enableInspectionChange;
        private bool _enableContinuityAndPolarityChange;


        /// <summary>
        /// Passes null test configurations, so the fiber type item ends up with no choices.
        /// </summary>
        public AnalysisConfigurationViewModel(ITestConfig testConfig, bool stopOnFirstFail, Flags flags)
            : this(new AnalysisConfigurationModel(testConfig, stopOnFirstFail), null, flags)
        {
        }

        public AnalysisConfigurationViewModel(AnalysisConfigurationModel model, List<ITestConfig> testConfigs, Flags flags)
        {
            _flags = flags;
            _model = model;

            // The connector item and the enable seeds use the AsMfOneType form, while the fiber
            // type item below still receives the raw model.Connector.
            var mfConnecotr = model.Connector.AsMfOneType();
            // True only with CanChangeConnector set and ReadOnly clear; for example, flags 1 give
            // true and flags 17 give false.
            var enableAnalysisChanges =  IsFlagSet(Flags.CanChangeConnector) && !IsFlagSet(Flags.ReadOnly);
            ConnectorType = new AnalysisConfigurationConnectorViewModel(mfConnecotr, IsFlagSet(Flags.MfSupported), IsFlagSet(Flags.UseMfAsOneType)) { Visible = true, Enabled = enableAnalysisChanges };
            _enableInspectionChange = mfConnecotr.IsMf();
            // MTPndMM is excluded even though it passes IsMf.
            _enableContinuityAndPolarityChange = mfConnecotr.IsMf() && mfConnecotr != Ralsanex.Fip.Models.ConnectorType.MTPndMM;

            // This Enabled value is overwritten to !ReadOnly by UpdateItemsVisibility a few lines
            // below.
            ConnectorFiberType = new AnalysisConfigurationUiFiberTypeViewModel(model.Connector, testConfigs, model.Mode.ToUiFiberType(model.Polish)) { Visible = true, Enabled = enableAnalysisChanges };
            ConnectorTip = new AnalysisConfigurationTipViewModel(model.Tip);
            ConnectorSubType = new AnalysisConfigurationConnectorSubViewModel(model.ConnectorSub);
            KeyOrientation = new AnalysisConfigurationKeyOrientationViewModel(model.IsKeyUp);
            FiberArrangement = new AnalysisConfigurationFiberArrangementViewModel(model.FiberArrangement, model.ConnectorSub);
            InspectionAnalysis = new AnalysisConfigurationSwitchViewModel(Resources.Properties.Fip.Resources.InspectionAnalysis, model.InspectionAnalysis);
            StopOnFirstFail = new AnalysisConfigurationSwitchViewModel(Resources.Properties.Fip.Resources.StopOnFirstFail, model.StopOnFirstFail);
            ContinuityAnalysis = new AnalysisConfigurationSwitchViewModel(Resources.Properties.Fip.Resources.ContinuityAnalysis, model.ContinuityAnalysis);
            PolarityAnalysis = new AnalysisConfigurationSwitchViewModel(Resources.Properties.Fip.Resources.PolarityAnalysis, model.PolarityAnalysis);
            PolarityExpected = new AnalysisConfigurationPolarityViewModel(model.PolarityExpected);
            ContinuityAndPolarityNotSupported = new AnalysisConfigurationContinuityAndPolarityNotSupportedViewModel();
            // Must come after every item exists, since it reads and writes almost all of them.
            // Handlers are attached afterwards, so this first pass triggers none of them.
            UpdateItemsVisibility();

            ConnectorType.PropertyChanged += ConnectorTypeOnPropertyChanged;
            ConnectorSubType.PropertyChanged += ConnectorSubTypeOnPropertyChanged;
            FiberArrangement.PropertyChanged += FiberArrangementOnPropertyChanged;
            InspectionAnalysis.PropertyChanged += InspectionAnalysisOnPropertyChanged;
            PolarityAnalysis.PropertyChanged += PolarityAnalysisOnPropertyChanged;
            ConnectorFiberType.PropertyChanged += ConnectorFiberType_PropertyChanged;
        }

        private void ConnectorFiberType_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Value changes matter; any other property name is ignored.
            if (e.PropertyName == AnalysisConfigurationItem.PropertyValue)
            { 
                UpdateItemsVisibility();
            }
        }

        /// <summary>
        /// For MTPndMM the saved model has continuity and polarity analysis off and expected
        /// polarity None, whatever the switches show. For example, polarity ON expecting B on
        /// MTPndMM saves false and None. Mode and Polish are split back out of the single UI fiber
        /// type.
        /// </summary>
        public AnalysisConfigurationModel GetSavedModel()
        {
            var isMfType = ConnectorType.TypedValue == Ralsanex.Fip.Models.ConnectorType.MTPndMM;
            return new AnalysisConfigurationModel
                       {
                           Connector = ConnectorType.TypedValue, 
                           Tip = ConnectorTip.TypedValue, 
                           ConnectorSub = ConnectorSubType.TypedValue, 
                           IsKeyUp = KeyOrientation.TypedValue,
                           FiberArrangement = FiberArrangement.TypedValue,
                           InspectionAnalysis = InspectionAnalysis.TypedValue,
                           StopOnFirstFail = StopOnFirstFail.TypedValue,
                           ContinuityAnalysis = !isMfType && ContinuityAnalysis.TypedValue,
                           PolarityAnalysis = !isMfType && PolarityAnalysis.TypedValue,
                           PolarityExpected = isMfType ? Polarity.None : PolarityExpected.TypedValue,
                           Mode = ConnectorFiberType.TypedValue.Mode(),
                           Polish = ConnectorFiberType.TypedValue.Polish(),
            };
        }

        public int UpdateCount
        {
            get { return _updateCount; }
            private set { this.ChangeProperty(PropertyUpdateCount, value, ref _updateCount); }
        }

        public bool EnableInspectionChange
        {
            get { return _enableInspectionChange; }
            private set { this.ChangeProperty(PropertyEnableInspectionChange, value, ref _enableInspectionChange); }
        }

        public bool EnableContinuityAndPolarityChange
        {
            get { return _enableContinuityAndPolarityChange; }
            private set { this.ChangeProperty(PropertyEnableContinuityAndPolarityChange, value, ref _enableContinuityAndPolarityChange); }
        }

        /// <summary>
        /// If any of the eleven items is dirty, all of them are cleared and UpdateCount rises by
        /// exactly one. With nothing dirty, no state changes and no notification is raised.
        /// </summary>
        public void Validate()
        {
            if (ConnectorType.IsDirty || ConnectorTip.IsDirty || ConnectorFiberType.IsDirty || ConnectorSubType.IsDirty || KeyOrientation.IsDirty || FiberArrangement.IsDirty || InspectionAnalysis.IsDirty || StopOnFirstFail.IsDirty || ContinuityAnalysis.IsDirty || PolarityExpected.IsDirty || PolarityAnalysis.IsDirty)
            {
                ConnectorType.IsDirty = ConnectorTip.IsDirty = ConnectorFiberType.IsDirty = ConnectorSubType.IsDirty = KeyOrientation.IsDirty = FiberArrangement.IsDirty = InspectionAnalysis.IsDirty = StopOnFirstFail.IsDirty = ContinuityAnalysis.IsDirty = PolarityExpected.IsDirty = PolarityAnalysis.IsDirty = false;
                UpdateCount++;
            }
        }

        /// <summary>
        /// Arrangement choices depend on the sub-type; if SetChoices changes the arrangement's
        /// Value, FiberArrangementOnPropertyChanged then reruns the visibility rules.
        /// </summary>
        private void ConnectorSubTypeOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == AnalysisConfigurationItem.PropertyValue)
            {
                FiberArrangement.SetChoices(ConnectorSubType.TypedValue);
            }
        }

        /// <summary>
        /// Choices are rebuilt first so the fiber type value fits the new connector before
        /// UpdateItemsVisibility reads it. A fiber type Value change raised by SetChoices also
        /// triggers its own handler, so the visibility rules can run twice.
        /// </summary>
        private void ConnectorTypeOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == AnalysisConfigurationItem.PropertyValue)
            {
                ConnectorFiberType.SetChoices(ConnectorType.TypedValue, ConnectorFiberType.TypedValue);
                UpdateItemsVisibility();
            }
        }

        private void FiberArrangementOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == AnalysisConfigurationItem.PropertyValue)
            {
                UpdateItemsVisibility();
            }
        }

        private void InspectionAnalysisOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == AnalysisConfigurationItem.PropertyValue)
            {
                UpdateStopOnFirstFailVisibility();
            }
        }

        private void PolarityAnalysisOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == AnalysisConfigurationItem.PropertyValue)
            {
                UpdateExpectedPolarityVisibility();
            }
        }

        /// <summary>
        /// Any shared bit counts, so a combined argument is true when at least one of its flags is
        /// set.
        /// </summary>
        private bool IsFlagSet(Flags flags)
        {
            return (_flags & flags) != 0;
        }

        /// <summary>
        /// The SF test drives most rules: the tip is for SF only, the sub-type, key, arrangement
        /// and inspection items are for non-SF only, and ReadOnly disables every item.
        /// </summary>
        private void UpdateItemsVisibility()
        {
            var isReadOnly = IsFlagSet(Flags.ReadOnly);

            var isSF = ConnectorType.TypedValue.IsSf();
            var isApc = ConnectorFiberType.TypedValue == UiFiberType.SingleModeAPC;
            #region Tip

            ConnectorFiberType.Visible = true;
            ConnectorFiberType.Enabled = !isReadOnly;

            #endregion

            #region Connection Tip

            // Can only change the connector tip on SF with single mode APC
            ConnectorTip.Visible = isSF && isApc;
            // Enabled ignores the APC test, which only controls visibility.
            ConnectorTip.Enabled = isSF && !isReadOnly;

            #endregion

            #region Misc

            // Only these are valid on MF
            ConnectorSubType.Visible = !isSF;
            ConnectorSubType.Enabled = !isSF && !isReadOnly;
            KeyOrientation.Visible = !isSF;
            KeyOrientation.Enabled = !isSF && !isReadOnly;
            FiberArrangement.Visible = !isSF;
            FiberArrangement.Enabled = !isSF && !isReadOnly;
            InspectionAnalysis.Visible = !isSF;
            InspectionAnalysis.Enabled = !isSF && !isReadOnly;

            // Placed after InspectionAnalysis.Visible is set, because that helper reads it.
            UpdateStopOnFirstFailVisibility();

            #endregion

            #region Continuity/ Polarity

            // Can be enabled if supported
            var hasProbe = IsFlagSet(Flags.SupportContinuity);
            // Continuity and polarity need a non-SF connector, the SupportContinuity flag and
            // exactly 12 fibers per line; otherwise both switches are hidden.
            var areFibersValid = FiberArrangement.TypedValue.GetFibersPerLine() == 12;
            var enabled = !isSF && hasProbe && areFibersValid;

            // Enabled or disable polarity / continuity
            ContinuityAnalysis.Visible = enabled;
            ContinuityAnalysis.Enabled = enabled && !isReadOnly;

            PolarityAnalysis.Visible = enabled;
            PolarityAnalysis.Enabled = enabled && !isReadOnly;

            // The reasons why they can't be enabled shall be shown instead.
            ContinuityAndPolarityNotSupported.Visible = !PolarityAnalysis.Visible && !ContinuityAnalysis.Visible;

            // Missing probe support is reported ahead of a bad arrangement. This choice uses
            // SupportPolarityAndContinuity rather than the 12-fiber test, so an SF connector with
            // a probe and a valid arrangement gets None.
            if (!IsFlagSet(Flags.SupportContinuity))
                ContinuityAndPolarityNotSupported.TypedValue = NoContinuityAndPolarityError.ProbeNotSupported;
            else if (!FiberArrangement.TypedValue.SupportPolarityAndContinuity())
                ContinuityAndPolarityNotSupported.TypedValue = NoContinuityAndPolarityError.BadFiberArrangement;
            else
                ContinuityAndPolarityNotSupported.TypedValue = NoContinuityAndPolarityError.None;

            // Must follow the PolarityAnalysis.Visible assignment above, which it reads.
            UpdateExpectedPolarityVisibility();

            // For example, an MF connector with CanEditAnalysis gives true, but MTPndMM gives
            // false.
            EnableContinuityAndPolarityChange = !isSF && IsFlagSet(Flags.CanEditAnalysis) && !(ConnectorType.TypedValue == Ralsanex.Fip.Models.ConnectorType.MTPndMM);

            EnableInspectionChange = !isSF && IsFlagSet(Flags.CanEditAnalysis);

            #endregion
        }

        /// <summary>
        /// Stop-on-first-fail only applies while inspection analysis is both shown and switched on.
        /// </summary>
        private void UpdateStopOnFirstFailVisibility()
        {
            var isReadOnly = IsFlagSet(Flags.ReadOnly);
            var enabled = InspectionAnalysis.Visible && InspectionAnalysis.TypedValue;
            StopOnFirstFail.Visible = enabled;
            StopOnFirstFail.Enabled = enabled && !isReadOnly;
        }

        /// <summary>
        /// The expected polarity is shown only while polarity analysis is shown and switched on.
        /// </summary>
        private void UpdateExpectedPolarityVisibility()
        {
            var isReadOnly = IsFlagSet(Flags.ReadOnly);
            var enabled = PolarityAnalysis.Visible && PolarityAnalysis.TypedValue;
            PolarityExpected.Visible = enabled;
            PolarityExpected.Enabled = enabled && !isReadOnly;
        }
    }
}
