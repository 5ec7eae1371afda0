/*
 * Polish kinds; Apc and ApcPolishing equal APC, UpcPolishing equals Pc.
 */
namespace Ralsanex.Fip.Models
{
    public enum PolishingType
    {
        Pc = 0,
        APC = 1,
        Zero = 2,
        Apc = APC,
        ApcPolishing = APC,
        UpcPolishing = Pc
    }
}
