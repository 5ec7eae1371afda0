using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    /// <summary>
    /// Base of the items shown in a picker: each item gives the value it stands for.
    /// </summary>
    public abstract class PickerItem : NotifierObject
    {
        /// <summary>
        /// Gets the value the item stands for.
        /// </summary>
        public abstract object GetValue();
    }
}
