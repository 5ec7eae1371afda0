/*
 * Outcomes of a dialog; None (0) means no answer recorded yet.
 */
namespace Ralsanex.Mvvm.Dialog
{
    public enum DialogResponse
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        Destroy = 3,
        Other = 4
    }
}
