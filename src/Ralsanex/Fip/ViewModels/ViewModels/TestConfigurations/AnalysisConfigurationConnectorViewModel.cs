/*
 * Builds the connector type choice list from two switches. SF and TR are always offered, and MF
 * and MFTR are added when MF is supported. MF_APC is added as its own entry only when MF is
 * supported and is not to be used as one type.
 */
using System.Collections.Generic;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    using Ralsanex.Fip.Resources.Properties.Fip;

    public class AnalysisConfigurationConnectorViewModel : AnalysisConfigurationItem<ConnectorType>
    {
        public AnalysisConfigurationConnectorViewModel(ConnectorType connector, bool mfSupported, bool useMfAsOneType) : 
            base(Resources.ConnectorTypeTitle, connector)
        {
            Choices = new Dictionary<string, ConnectorType>
            {
                { ConnectorType.SF.AsString(), ConnectorType.SF },
                { ConnectorType.TR.AsString(), ConnectorType.TR }
            };
            var choices = Choices;

            // Example: mfSupported true and useMfAsOneType true give four entries (SF, TR, MF,
            // MFTR), and useMfAsOneType false adds MF_APC for five; Add throws if two types share
            // an AsString label.
            if (mfSupported)
            {
                choices.Add(ConnectorType.MF.AsString(), ConnectorType.MF);
                choices.Add(ConnectorType.MFTR.AsString(), ConnectorType.MFTR);
                if (!useMfAsOneType)
                {
                    choices.Add(ConnectorType.MF_APC.AsString(), ConnectorType.MF_APC);
                }
                
            }
            Choices = choices;
        }
    }
}
