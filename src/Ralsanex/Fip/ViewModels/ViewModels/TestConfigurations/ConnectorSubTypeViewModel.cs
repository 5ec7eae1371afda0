/*
 * Wraps one connector sub-type as a picker entry, displayed by its abbreviated text, with GetValue
 * returning the enum value boxed.
 */
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    public class ConnectorSubTypeViewModel : PickerItem
    {
        public ConnectorSubType ConnectorSub { get; private set; }

        /// <summary>
        /// Internal, so entries are created inside this assembly, as by the sub-type picker.
        /// </summary>
        internal ConnectorSubTypeViewModel(ConnectorSubType connectorSub)
        {
            ConnectorSub = connectorSub;
        }

        public override string ToString()
        {
            return ConnectorSub.AsAbbreviatedString();
        }

        public override object GetValue()
        {
            return ConnectorSub;
        }
    }
}
