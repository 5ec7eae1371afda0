// Stand-in for the maker's Kernos measure file model (Ralsanex.Kernos), written from the program's callers.
namespace Ralsanex.Kernos.Optical
{
    /// <summary>
    /// Direction between the two locations of a fiber.
    /// </summary>
    public enum LocationsDirection
    {
        None,
        Unidirectional,
        Downstream,
        Upstream
    }
}
