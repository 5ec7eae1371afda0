/*
 * Offers the connector sub type as a choice among MPO, MTP and UX, each listed under its
 * abbreviated string, and starts from the sub type passed to the constructor.
 */
using System.Collections.Generic;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    using Ralsanex.Fip.Resources.Properties.Fip;

    public class AnalysisConfigurationConnectorSubViewModel : AnalysisConfigurationItem<ConnectorSubType>
    {
        public AnalysisConfigurationConnectorSubViewModel(ConnectorSubType connectorSub) : 
            base(Resources.ConnectorSubTypeTitle, connectorSub)
        {
            // The Value getter finds the current value in this map, so a starting sub type other
            // than these three has no label and reading Value throws from First.
            Choices = new Dictionary<string, ConnectorSubType>
            {
                {ConnectorSubType.MPO.AsAbbreviatedString(), ConnectorSubType.MPO},
                {ConnectorSubType.MTP.AsAbbreviatedString(), ConnectorSubType.MTP},
                {ConnectorSubType.UX.AsAbbreviatedString(), ConnectorSubType.UX},
            };
        }
    }
}
