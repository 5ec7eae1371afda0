/*
 * Reports the frame rate and paired confirmed and target stream types and factors, with an Update
 * call and a settable Modified flag.
 */
using Ralsanex.Fip.WiFi.Tcp;
using System;

namespace Ralsanex.Fip.WiFi.Probe.LiveVideo
{
    public interface ILiveVideoStrategy
    {
        int Fps { get; }
        LiveVideoStreamType ConfirmedStream { get; }
        int ConfirmedFactor { get; }
        LiveVideoStreamType TargetStream { get; }
        int TargetFactor { get; }
        void Update();
        Boolean Modified { get; set; }
    }
}
