/*
 * Classifies primary application states: InProgressState returns true for Measure, GeoLocation,
 * Save, Upload and Jobs, and false for every other value, Settings included.
 */
namespace FipApp.States
{
    static class ApplicationStateExtensions
    {
        public static bool InProgressState(this ApplicationState applicationState)
        {
            switch (applicationState)
            {
                case ApplicationState.Measure:
                case ApplicationState.GeoLocation:
                case ApplicationState.Save:
                case ApplicationState.Upload:
                case ApplicationState.Jobs:
                    return true;
                default:
                    return false;
            }
        }
    }
}
