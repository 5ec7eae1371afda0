/*
 * Wraps one FiberArrangement value as a picker item. Its display name comes from GetName, its
 * image key is the enum member's name, and GetValue hands the raw enum back to the picker.
 */
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    /// <summary>
    /// View model for the fiber arrangement picker item
    /// </summary>
    public class FiberArrangementViewModel : PickerItem
    {
        public static readonly string PropertyName = "Name";
        public static readonly string PropertyImage = "Image";

        public FiberArrangement Arrangement { get; private set; }

        public string Name => Arrangement.GetName();

        /// <summary>
        /// Uses the enum member name itself, so MTRJ gives the image key "MTRJ".
        /// </summary>
        public string Image => Arrangement.ToString();

        internal FiberArrangementViewModel(FiberArrangement arrangement)
        {
            Arrangement = arrangement;
        }

        public override string ToString()
        {
            return Name;
        }

        public override object GetValue()
        {
            return Arrangement;
        }
    }
}
