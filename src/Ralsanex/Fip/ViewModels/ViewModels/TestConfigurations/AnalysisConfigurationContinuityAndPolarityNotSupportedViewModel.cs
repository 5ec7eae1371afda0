/*
 * Lists the reasons why continuity and polarity analysis cannot run, mapping each resource message
 * to its NoContinuityAndPolarityError, and starts at None with an empty title.
 */
using System.Collections.Generic;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    using Ralsanex.Fip.Resources.Properties.Fip;

    public class AnalysisConfigurationContinuityAndPolarityNotSupportedViewModel :
        AnalysisConfigurationItem<NoContinuityAndPolarityError>
    {
        public AnalysisConfigurationContinuityAndPolarityNotSupportedViewModel() : base("", NoContinuityAndPolarityError.None)
        {
            // None is keyed by the same empty string that is used as the title, so Value returns
            // that key while no reason is set.
            Choices = new Dictionary<string, NoContinuityAndPolarityError>
            {
                {"", NoContinuityAndPolarityError.None},
                {Resources.NoContinuityAndPolarityFiberArrangement, NoContinuityAndPolarityError.BadFiberArrangement},
                {Resources.NoContinuityAndPolarityProbeNotSupported, NoContinuityAndPolarityError.ProbeNotSupported},
            };
        }
    }
}
