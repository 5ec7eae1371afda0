/*
 * Starts with JPEG at factor 75 and retargets from the measured frame rate.
 */
namespace Ralsanex.Fip.WiFi.Probe.LiveVideo
{
    public class LiveVideoStrategyDefault : LiveVideoStrategyBase
    {
        public LiveVideoStrategyDefault()
            : base(LiveVideoStreamType.Jpg, 75)
        {
        }

        protected override void UpdateTarget()
        {
            // A rate of 1 to 3 frames per second targets JPEG at 85; 0 means not measured yet, and
            // then a raw stream keeps its targets while others target JPEG at 100.
            if (Fps < 4 && Fps != 0)
            {
                TargetStream = LiveVideoStreamType.Jpg;
                TargetFactor = 85;
            }
            else
            {
                if (ConfirmedStream == LiveVideoStreamType.Raw)
                {
                    return;
                }
                TargetStream = LiveVideoStreamType.Jpg;
                TargetFactor = 100;
            }
        }
    }
}
