/*
 * Wraps one connector type as a picker entry, displayed through AsString, with GetValue returning
 * the enum value boxed. The connector type picker filters and selects entries by its Connector
 * property.
 */
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    public class ConnectorTypeViewModel : PickerItem
    {
        public ConnectorType Connector { get; private set; }

        internal ConnectorTypeViewModel(ConnectorType connector)
        {
            Connector = connector;
        }

        public override string ToString()
        {
            return Connector.AsString();
        }

        public override object GetValue()
        {
            return Connector;
        }
    }
}
