namespace Ralsanex.Fip.Models.Monitoring.Port
{
    public enum PortPictureSharingFileFormat
    {
        CMax2FileFormat = 0,
        PngFileFormat = 1,
        FullMfPngFileFormat = 2
    }
}
