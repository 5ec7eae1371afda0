/*
 * Holds a probe's compatibility status and feature flags; MfReady and PolarityContinuity are read
 * when a test configuration is applied.
 */
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Fip
{
  public class FipCompatibility : NotifierObject
  {
    public FipCompatibilityStatus Status { get; set; }
    public bool MfReady { get; set; }
    public bool PolarityContinuity { get; set; }
    public bool ARCoated { get; set; }
    public bool OptionsSupport { get; set; }
  }
}
