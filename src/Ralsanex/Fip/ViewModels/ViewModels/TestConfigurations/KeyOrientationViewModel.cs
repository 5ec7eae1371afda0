/*
 * Picker item for one key orientation flag. The constructor fixes the localized name and the image
 * key once, so neither changes for the life of an item, and GetValue returns the flag itself.
 */
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    /// <summary>
    /// View model for the KeyOrientation picker item
    /// </summary>
    public class KeyOrientationViewModel : PickerItem
    {
        public static readonly string PropertyName = "Name";
        public static readonly string PropertyImage = "Image";

        public bool Orientation { get; private set; }

        public string Name { get; private set; }

        public string Image { get; private set; }

        internal KeyOrientationViewModel(bool orientation)
        {
            Orientation = orientation;
            Name = GetName(orientation);
            Image = GetImage(orientation);
        }

        public override string ToString()
        {
            return Name;
        }

        private string GetName(bool model)
        {
            // true reads the KeyUp resource string and false the KeyDown one; GetImage uses those
            // same words as plain image keys.
            return model ? FipResources.Get("KeyUp") : FipResources.Get("KeyDown");
        }

        private string GetImage(bool model)
        {
            return model ? "KeyUp" : "KeyDown";
        }

        public override object GetValue()
        {
            return Orientation;
        }
    }
}
