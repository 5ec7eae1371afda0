/*
 * Maps a probe source status to the capture state of the same name; only AlwaysOff and AlwaysOn
 * are mapped.
 */
using System;
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.Api.Fip.WiFi.Probe.Analysis
{
    internal static class SourceStatusExtensions
    {
        public static CaptureState ToCaptureState(this SourceStatus sourceStatus)
        {
            switch (sourceStatus)
            {
                case SourceStatus.AlwaysOff:
                    return CaptureState.AlwaysOff;
                case SourceStatus.AlwaysOn:
                    return CaptureState.AlwaysOn;
                // Any other value, including an undefined one produced by a raw byte cast, throws
                // ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException("sourceStatus");
            }
        }
    }
}
