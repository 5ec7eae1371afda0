/*
 * Capture settings for a probe, with automatic capture, centering, focus and brightness on by
 * default, x500 magnification and brightness 50. Apply, Load and Save are hooks that do nothing
 * here. Its properties are plain auto-properties and raise no notifications.
 */
using Ralsanex.Fip.Device;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Tests
{
    public class TestParameters : NotifierObject
    {
        public TestParameters()
        {
            AutoCaptureSf = true;
            AutoCenterSf = true;
            AutoFocus = true;
            Magnification = Magnification.x500;
            AutoBrightness = true;
            // Takes effect only when AutoBrightness is turned off, if derived code honors it.
            Brightness = 50;
        }

        public bool AutoFocus { get; set; }
        public bool AutoCaptureSf { get; set; }
        public bool AutoCenterSf { get; set; }
        public Magnification Magnification { get; set; }
        public bool AutoBrightness { get; set; }
        public int Brightness { get; set; }

        public virtual void Apply()
        {

        }

        public virtual void Load(string serialNumber)
        {
            // Do nothing
        }
        public virtual void Save()
        {
        }
    }
}
