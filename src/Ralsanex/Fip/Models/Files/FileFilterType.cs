/*
 * File kinds offered to the file selector; Cmax2, PdfDocument and XmlFile are aliases.
 */
namespace Ralsanex.Fip.Models.Files
{
    public enum FileFilterType
    {
        CmaxMeasure = 0,
        Reference = 1,
        Csv = 2,
        Pdf = 3,
        Txt = 4,
        Xml = 5,
        Html = 6,
        Cmax2 = CmaxMeasure,
        PdfDocument = Pdf,
        XmlFile = Xml
    }
}
