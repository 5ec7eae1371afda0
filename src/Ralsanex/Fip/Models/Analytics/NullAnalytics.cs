using System.Collections.Generic;

namespace Ralsanex.Fip.Models.Analytics
{
    /// <summary>
    /// The analytics tracker bound when no analytics service is given: it records nothing.
    /// </summary>
    public class NullAnalytics : IAnalyticsTracker
    {
        /// <summary>
        /// Every member does nothing, so callers can use the tracker without a null check.
        /// </summary>
        public void Configure()
        {
        }

        public void UpdateAnalyticsState(bool enabled)
        {
        }

        public void TrackEvent(string eventName)
        {
        }

        public void TrackEvent(string eventName, IDictionary<string, string> metadata)
        {
        }

        public void TrackEvent(string eventName, string key, string value)
        {
        }
    }
}
