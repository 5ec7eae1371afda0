/*
 * Offers the connector tip setting as SM, HighDensity or MultiMode, each labelled by its AsString
 * text, starting from the given tip.
 */
using System.Collections.Generic;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    public class AnalysisConfigurationTipViewModel : AnalysisConfigurationItem<Tip>
    {
        public AnalysisConfigurationTipViewModel(Tip tip)
            : base(Resources.Properties.Fip.Resources.ConnectorSubTypeTitle, tip)
        {
            // The collection initializer calls Add, so two tips whose AsString text matched would
            // throw ArgumentException here.
            Choices = new Dictionary<string, Tip>
            {
                {Tip.SM.AsString(),  Tip.SM},
                {Tip.HighDensity.AsString(),  Tip.HighDensity},
                {Tip.MultiMode.AsString(),  Tip.MultiMode},
            };
        }
    }
}
