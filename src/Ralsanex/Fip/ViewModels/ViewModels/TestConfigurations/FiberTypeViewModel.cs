/*
 * Picker item holding one UiFiberType. Its text comes from the AsString extension brought in by
 * the static using, and GetValue returns the enum itself.
 */
using Ralsanex.Mvvm;
using static Ralsanex.Fip.ViewModels.ViewModels.Extensions;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    /// <summary>
    /// View model for the fiber type picker item
    /// </summary>
    public class FiberTypeViewModel : PickerItem
    {
        public UiFiberType FiberType { get; private set; }

        internal FiberTypeViewModel(UiFiberType uiFiberType)
        {
            FiberType = uiFiberType;
        }

        public override string ToString()
        {
            return FiberType.AsString();
        }

        public override object GetValue()
        {
            return FiberType;
        }
    }
}
