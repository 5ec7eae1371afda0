/*
 * Wraps the measure found in an IMeasureInfo's capture parameters as a saved test that already has
 * a result.
 */
using Ralsanex.Mvvm;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.Models.Tests
{
    public class CaptureFipTest : SavedMeasureTest
    {
        public CaptureFipTest( IMeasureInfo measureInfo )
            : base( measureInfo.CaptureParameters.Measure, FipTestState.HaveResult )
        {
        }
    }
}
