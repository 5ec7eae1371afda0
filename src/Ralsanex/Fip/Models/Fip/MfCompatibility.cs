/*
 * Multi-fiber compatibility; All and Yes equal Both (3), IsA equals ThreePosition.
 */
namespace Ralsanex.Fip.Models.Fip
{
    public enum MfCompatibility
    {
        None = 0,
        Micrometric = 1,
        ThreePosition = 2,
        Both = 3,
        ThreePositionTranceiver = 4,
        All = Both,
        Yes = Both,
        IsA = ThreePosition
    }
}
