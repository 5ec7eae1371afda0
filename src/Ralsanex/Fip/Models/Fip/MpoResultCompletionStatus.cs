/*
 * Completion states of a multi-fiber result, with many aliases mapped onto the first fifteen
 * values.
 */
namespace Ralsanex.Fip.Models.Fip
{
    public enum MpoResultCompletionStatus
    {
        None = 0,
        Unknown = 1,
        Pass = 2,
        Fail = 3,
        StoppedOnFirstFail = 4,
        Completed = 5,
        Cancelled = 6,
        Timeout = 7,
        Ok = 8,
        CommunicationError = 9,
        AnalysisFailed = 10,
        ConnectionError = 11,
        Warning = 12,
        Warning_Pass = 13,
        Passed = Pass,
        Failed = Fail,
        SoftwareCompleted = StoppedOnFirstFail,
        Success = Ok,
        /// <summary>
        /// Abort is a new value (14), not an alias; the MpoResult names that follow reuse earlier
        /// values, e.g. MpoResultFinished equals Pass (2) and MpoResultReady equals Completed (5).
        /// </summary>
        Abort = 14,
        Cancel = Cancelled,
        MpoResultPending = None,
        MpoResultReady = Completed,
        MpoResultFinished = Pass,
        MpoResultPartiallyFailed = Fail,
        MpoResultError = CommunicationError,
        MpoResultFailedRetriable = Timeout,
        MpoResultMeasurementIncoherence = AnalysisFailed,
        MpoResultFailedIrresponsive = ConnectionError
    }
}
