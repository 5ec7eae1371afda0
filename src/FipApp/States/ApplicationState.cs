/*
 * Names the application's states, numbered in order from NotSet as 0 to Closed as 22.
 */
namespace FipApp.States
{
    public enum ApplicationState
    {
        NotSet = 0,
        Disconnected = 1,
        ConnectionInProgress = 2,
        FirmwareUpdateInProgress = 3,
        LiveVideo = 4,
        Capture = 5,
        CaptureInProgress = 6,
        AnalysisInProgress = 7,
        Measure = 8,
        MeasureReceived = 9,
        MeasureResult = 10,
        SaveInProgress = 11,
        Save = 12,
        ReportGenerated = 13,
        ReportAvailable = 14,
        ArchiveMeasureDisplayed = 15,
        ImportBegin = 16,
        ImportEnd = 17,
        GeoLocation = 18,
        Jobs = 19,
        Upload = 20,
        Settings = 21,
        Closed = 22,
        /// <summary>
        /// None is an alias of NotSet, since both are 0, so a switch cannot list both as cases.
        /// </summary>
        None = NotSet
    }
}
