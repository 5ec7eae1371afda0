namespace Ralsanex.Fip.Models.UserPreferences
{
    public enum ReportFileType
    {
        Unknown,
        PDF,
        XML,
        MHTML,
        HTML
    }
}
