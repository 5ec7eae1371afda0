/*
 * Holds one auto-connect flag that raises change notifications. The public constructor starts it
 * enabled, while subclasses can choose the starting value and later change it through the
 * protected setter.
 */
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Fip
{
    public class AutoConnectActivator : NotifierObject
    {
        public static readonly string PropertyCanAutoConnect = "CanAutoConnect";

        private bool _canAutoConnect;

        public AutoConnectActivator() : this(true)
        {
        }

        protected AutoConnectActivator(bool canAutoConnect)
        {
            CanAutoConnect = canAutoConnect;
        }

        public bool CanAutoConnect
        {
            get { return _canAutoConnect; }
            protected set { ChangeProperty(PropertyCanAutoConnect, value, ref _canAutoConnect); }
        }
    }
}
