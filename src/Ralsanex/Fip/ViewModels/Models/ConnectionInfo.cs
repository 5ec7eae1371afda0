/*
 * Connection state for the view models that forwards every change of the device handle to the
 * measure-info proxy, then raises the normal property notification.
 */
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.ViewModels.Models
{
    public class ConnectionInfo : ConnectionInfoBase
    {
        private readonly MeasureInfoProxy _measureInfoProxy;
        public ConnectionInfo(MeasureInfoProxy measureInfoProxy)
        {
            _measureInfoProxy = measureInfoProxy;
            // Starts with no device, so `FipHandle` is never null.
            FipHandle = FipHandle.Invalid;
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // The proxy is updated before the base notification, so subscribers see the measure
            // info already switched or disconnected.
            if (propertyName == PropertyFipHandle)
            {
                if (FipHandle.IsValid)
                {
                    _measureInfoProxy.SetFipMeasureInfo(FipHandle.MeasureInfo, true);
                }
                else
                {
                    _measureInfoProxy.Disconnect(true);
                }
            }
            
            base.OnPropertyChanged(propertyName);
        }
    }
}
