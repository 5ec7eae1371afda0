/*
 * Pairs a separator string with the label shown for it; both are fixed once constructed.
 */
namespace Ralsanex.Fip.ViewModels.ViewModels.Identifications
{
    public class AutonamingSeparatorViewModel
    {
        public string Value { get; private set; }
        public string DisplayName { get; private set; }

        public AutonamingSeparatorViewModel(string value, string displayName)
        {
            Value = value;
            DisplayName = displayName;
        }
    }
}
