/*
 * Applies a test configuration to a handle. It first adjusts the configuration to the probe's
 * compatibility, then pushes connector, tip and cladding into the controls, connector info and
 * measure info.
 */
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Models.Fip
{
  public static class FipHandleExtensions
  {
    public static void SetTestConfig(this FipHandle handle, ITestConfig testConfig)
    {
      // A three-capture connector other than Mto is replaced with Mpo1x8 when the probe is not
      // MfReady; this changes the caller's configuration object.
      if (testConfig.Connector.IsThreeCapture() && !handle.Compatibility.MfReady && testConfig.Connector != ConnectorType.Mto)
      {
        testConfig.Connector = ConnectorType.Mpo1x8;
      }

      testConfig.PolarityAndContinuityCompatible = handle.Compatibility.PolarityContinuity;
      handle.ConnectorInfo.SetTestConfig(testConfig, handle.Controls);
      handle.Controls.Connector = testConfig.Connector;
      handle.Controls.Tip = testConfig.Tip;
      handle.Controls.CladdingSize = testConfig.Cladding;
      handle.MeasureInfo.ChangeTestConfig(testConfig);
    }
  }
}
