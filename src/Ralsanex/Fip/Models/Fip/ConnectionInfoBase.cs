/*
 * Holds the connection parameters and the device handle of a connection, and raises a notification
 * when either changes. The handle is never null: it starts as FipHandle.Invalid, and assigning
 * null stores Invalid instead.
 */
using Ralsanex.Fip.Device;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Fip
{
    public class ConnectionInfoBase : NotifierObject
    {
        public static readonly string PropertyConnectParameters = "ConnectParameters";
        public static readonly string PropertyFipHandle = "FipHandle";

        private ConnectParameters _connectParameters;
        private FipHandle _handle;

        public ConnectionInfoBase()
        {
            _handle = FipHandle.Invalid;
        }

        public FipHandle FipHandle
        {
            get { return _handle; }
            // Unlike ConnectParameters, this setter calls OnPropertyChanged on every assignment,
            // even when the value is unchanged.
            set
            {
                if (value == null)
                {
                    value = FipHandle.Invalid;
                }

                _handle = value;
                OnPropertyChanged(PropertyFipHandle);
            }
        }

        public ConnectParameters ConnectParameters
        {
            get { return _connectParameters; }
            set { ChangeProperty(PropertyConnectParameters, value, ref _connectParameters); }
        }

        public bool FipHandleIsValid()
        {
            return FipHandle.IsValid;
        }

        /// <summary>
        /// When the handle is not valid, the out value is null rather than FipHandle.Invalid, so
        /// callers should branch on the return value.
        /// </summary>
        public bool GetValidHandle(out FipHandle handle)
        {
            if (FipHandleIsValid())
            {
                handle = FipHandle;
                return true;
            }

            handle = null;
            return false;
        }
    }
}
