/*
 * Probe models; the aliases reuse earlier values, so Cmax and FIP_24_12_WiFi are FIP435B (7), and
 * Universal and FIP_45 are FIP425B (6).
 */
namespace Ralsanex.Fip.Models
{
    public enum ProbeType
    {
        Undefined = 0,
        FIP_24_12 = 1,
        FIP_24_32 = 2,
        FIP_25_36 = 3,
        FIP_35_48 = 4,
        FIP415B = 5,
        FIP425B = 6,
        FIP435B = 7,
        LF = 8,
        Ffp400Sm = 9,
        Ffp400Mm = 10,
        Ffp400Del = 11,
        FIP_45B = FIP415B,
        FIP_45 = FIP425B,
        FIP_24_12_WiFi = FIP435B,
        Cmax = FIP435B,
        Universal = FIP425B
    }
}
