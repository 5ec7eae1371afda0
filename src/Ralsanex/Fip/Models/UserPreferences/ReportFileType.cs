/*
 * Report formats with Unknown as 0. The mixed-case names, including Mht, alias the upper-case
 * ones.
 */
namespace Ralsanex.Fip.Models.UserPreferences
{
    public enum ReportFileType
    {
        Unknown,
        PDF,
        XML,
        MHTML,
        HTML,
        Pdf = PDF,
        Xml = XML,
        Html = HTML,
        Mhtml = MHTML,
        Mht = MHTML
    }
}
