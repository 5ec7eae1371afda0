/*
 * Groups primary application states for UI decisions: probe-control states are Save, Upload,
 * Settings, GeoLocation and Jobs, and focus states are those plus Measure.
 */
namespace FipApp.States
{
    static class ApplicationStatesExtensions
    {
        public static bool IsProbeControlState(this ApplicationStates states)
        {
            var state = states.ApplicationState;
            switch (state)
            {
                case ApplicationState.Save:
                case ApplicationState.Upload:
                case ApplicationState.Settings:
                case ApplicationState.GeoLocation:
                case ApplicationState.Jobs:
                    return true;
            }

            return false;
        }

        public static bool IsFocusState(this ApplicationStates states)
        {
            // Unlike InProgressState, this counts Settings, so Settings is a focus state but not
            // an in-progress one.
            return states.IsProbeControlState() || states.ApplicationState == ApplicationState.Measure;
        }
    }
}
