/*
 * Receives firmware update progress as an integer, then completion with a failure flag.
 */
namespace Ralsanex.Fip.ViewModels.ViewModels.Firmware
{
    public interface IFirmwareUpdateObserver
    {
        void UpdateProgress(int progress);
        void Complete(bool failed);
    }
}
