/*
 * A Factory subclass for the WiFi actions, built over the supplied IIoc kernel.
 */
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.WiFi
{
    public class ActionFactory : Factory
    {
        public ActionFactory(IIoc kernel) : base(kernel) { }
    }
}
