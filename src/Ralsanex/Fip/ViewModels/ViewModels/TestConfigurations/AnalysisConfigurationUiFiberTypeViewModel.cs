/*
 * Offers the UI fiber type choices for one connector, built from the available test
 * configurations. A type is offered only when some configuration with that connector maps to it
 * through its mode and polish. SetChoices runs at construction and again when the parent's
 * connector changes. When the current type is no longer offered, the value moves to the first one
 * offered.
 */
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    public class AnalysisConfigurationUiFiberTypeViewModel : AnalysisConfigurationItem<UiFiberType>
    {
        /// <summary>
        /// Kept so SetChoices can rebuild the choices later; a null list means no choices are ever
        /// offered.
        /// </summary>
        private readonly List<ITestConfig> _testConfigs;

        public AnalysisConfigurationUiFiberTypeViewModel(ConnectorType connector, List<ITestConfig> testConfigs, UiFiberType uiTipType)
            : base(Resources.Properties.Fip.Resources.FiberType, uiTipType)
        {
            _testConfigs = testConfigs;
            Choices = new Dictionary<string, UiFiberType>();
            SetChoices(connector, uiTipType);
        }

        public void SetChoices(ConnectorType connector, UiFiberType uiTipType)
        {
            Choices.Clear();

            // With no list, the choices stay empty and the value is left as it was, because the
            // return comes before the fallback below.
            if (_testConfigs == null)
                return;

            // Add single mode.
            if (_testConfigs.Any((tc) => tc.Connector == connector && tc.Mode.ToUiFiberType(tc.Polish) == UiFiberType.SingleMode))
                Choices.Add(UiFiberType.SingleMode.AsString(), UiFiberType.SingleMode);

            // Add single mode apc.
            if (_testConfigs.Any((tc) => tc.Connector == connector && tc.Mode.ToUiFiberType(tc.Polish) == UiFiberType.SingleModeAPC))
                Choices.Add(UiFiberType.SingleModeAPC.AsString(), UiFiberType.SingleModeAPC);

            // Add multi mode
            if (_testConfigs.Any((tc) => tc.Connector == connector && tc.Mode.ToUiFiberType(tc.Polish) == UiFiberType.MultiMode))
                Choices.Add(UiFiberType.MultiMode.AsString(), UiFiberType.MultiMode);

            // Add multi mode apc
            if (_testConfigs.Any((tc) => tc.Connector == connector && tc.Mode.ToUiFiberType(tc.Polish) == UiFiberType.MultiModeAPC))
                Choices.Add(UiFiberType.MultiModeAPC.AsString(), UiFiberType.MultiModeAPC);

            // Choices are added in the fixed order SingleMode, SingleModeAPC, MultiMode,
            // MultiModeAPC, so the fallback takes the first present in that order. For example,
            // MultiMode requested where the connector only has SingleModeAPC and MultiModeAPC
            // configurations gives SingleModeAPC. If no configuration matches the connector,
            // Choices is empty and First throws InvalidOperationException.
            if (!Choices.ContainsValue(uiTipType))
                Value = Choices.Keys.First();
        }
    }
}
