/*
 * Offers a two-way key orientation setting for an analysis configuration. The localized "key up"
 * label maps to true and "key down" to false, and each generated choice also gets an image name
 * picked from that value.
 */
using System.Collections.Generic;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    public class AnalysisConfigurationKeyOrientationViewModel : AnalysisConfigurationItem<bool>
    {
        public AnalysisConfigurationKeyOrientationViewModel(bool keyUp)
            : base(Resources.Properties.Fip.Resources.KeyOrientationTitle, keyUp)
        {
            Choices = new Dictionary<string, bool>()
            {
                {Resources.Properties.Fip.Resources.KeyUp, true},
                {Resources.Properties.Fip.Resources.KeyDown, false},
            };
        }

        protected override AnalysisConfigurationItemChoiceViewModel CreateChoice(KeyValuePair<string, bool> choice)
        {
            var retVal = base.CreateChoice(choice);
            // The image follows the bool value rather than the label text, so it stays right in
            // every language.
            retVal.Image = choice.Value ? "KeyUp" : "KeyDown";
            return retVal;
        }
    }
}
