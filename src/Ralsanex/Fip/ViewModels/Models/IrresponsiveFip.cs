/*
 * Counter record for a device that stopped responding, counting how many scans it has been hidden
 * from.
 */
namespace Ralsanex.Fip.ViewModels.Models
{
    public class IrresponsiveFip
    {
        public string SerialNumber { get; private set; }
        public int ConsecutiveView { get; set; }

        public IrresponsiveFip(string serialNumber)
        {
            SerialNumber = serialNumber;
            ConsecutiveView = 0;
        }
    }
}
