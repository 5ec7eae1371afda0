using System.Collections.Generic;

namespace Ralsanex.Fip.Models.Analytics
{
    /// <summary>
    /// Records the use of the application (events with optional metadata).
    /// </summary>
    public interface IAnalyticsTracker
    {
        /// <summary>
        /// Prepares the tracker before its first use.
        /// </summary>
        void Configure();

        /// <summary>
        /// Turns the data collection on or off, as the user preference says.
        /// </summary>
        void UpdateAnalyticsState(bool enabled);

        /// <summary>
        /// Configure must run before the first event.
        /// </summary>
        void TrackEvent(string eventName);

        void TrackEvent(string eventName, IDictionary<string, string> metadata);

        void TrackEvent(string eventName, string key, string value);
    }
}
