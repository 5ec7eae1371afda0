/*
 * Offers a generic on/off setting with a caller-supplied title, mapping the fixed labels "ON" and
 * "OFF" to true and false.
 */
using System.Collections.Generic;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    public class AnalysisConfigurationSwitchViewModel : AnalysisConfigurationItem<bool>
    {
        public AnalysisConfigurationSwitchViewModel(string title, bool on)
            : base(title, on)
        {
            Choices = new Dictionary<string, bool>
            {
                {"ON", true}, 
                {"OFF", false}
            };
        }
    }
}
