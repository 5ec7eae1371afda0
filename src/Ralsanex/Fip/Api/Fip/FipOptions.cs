/*
 * Flags enum whose values combine bitwise; CentrinoAnalysis is its only bit.
 */
namespace Ralsanex.Fip.Api.Fip
{
    [System.Flags]
    public enum FipOptions
    {
        None = 0,
        CentrinoAnalysis = 1
    }
}
