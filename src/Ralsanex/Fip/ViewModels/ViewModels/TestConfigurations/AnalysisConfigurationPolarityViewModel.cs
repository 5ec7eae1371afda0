/*
 * Offers the expected polarity setting, starting from the given polarity. Four localized labels
 * map to Polarity.A, B, C and None.
 */
using System.Collections.Generic;
using Ralsanex.Fip.Models;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    public class AnalysisConfigurationPolarityViewModel : AnalysisConfigurationItem<Polarity>
    {
        public AnalysisConfigurationPolarityViewModel(Polarity polarity)
            : base(Resources.Properties.Fip.Resources.ExpectedPolarity, polarity)
        {
            // Polarity.None is also the value the configuration view model saves for MTPndMM
            // connectors, whatever is chosen here.
            Choices = new Dictionary<string, Polarity>()
            {
                {Resources.Properties.Fip.Resources.FailIfNotPolarityA, Polarity.A},
                {Resources.Properties.Fip.Resources.FailIfNotPolarityB, Polarity.B},
                {Resources.Properties.Fip.Resources.FailIfNotPolarityC, Polarity.C},
                {Resources.Properties.Fip.Resources.DoNotAffectVerdict, Polarity.None},
            };
        }
    }
}
