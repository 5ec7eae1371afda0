namespace Ralsanex.Fip.Models
{
    public enum ImagePosition
    {
        Microscope = 0,
        NearField = 1,
        FarField = 2,
        Connector = 3,
        Left = Microscope,
        Middle = NearField,
        Right = FarField,
        Both = Connector
    }
}
