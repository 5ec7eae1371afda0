/*
 * Holds a probe's feature-support flags, which subclasses set through the protected setters. The
 * shared Empty instance leaves every flag false and serves as the default before a probe's real
 * capabilities are known.
 */
namespace Ralsanex.Fip.Models.Fip
{
  public class FipCapabilityBase
  {
    public static FipCapabilityBase Empty = new FipCapabilityBase();

    public bool HasBattery { get; protected set; }

    public bool SupportAnalysis { get; protected set; }
    public bool SupportAutoAnalysis { get; protected set; }
    public bool SupportAutoCapture { get; protected set; }
    public bool SupportAutoCenter { get; protected set; }
    public bool SupportAutoFocus { get; protected set; }
    public bool SupportAutonomous { get; protected set; }
    public bool SupportBrightness { get; protected set; }
  }
}
