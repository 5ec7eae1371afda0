/*
 * Probe power modes; the third name is an alias of Active.
 */
namespace Ralsanex.Fip.Device
{
    public enum PowerMode
    {
        Active = 0,
        PowerSave = 1,
        FocusingAndIlluminationOn = Active
    }
}
