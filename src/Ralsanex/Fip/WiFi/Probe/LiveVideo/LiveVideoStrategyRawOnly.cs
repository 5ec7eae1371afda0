/*
 * Fixes the stream to raw with factor 2 and never changes its targets.
 */
namespace Ralsanex.Fip.WiFi.Probe.LiveVideo
{
    public class LiveVideoStrategyRawOnly : LiveVideoStrategyBase
    {
        public LiveVideoStrategyRawOnly()
            : base(LiveVideoStreamType.Raw,2) // do not increase quality
        {
        }

        protected override void UpdateTarget()
        {
        }
    }
}
