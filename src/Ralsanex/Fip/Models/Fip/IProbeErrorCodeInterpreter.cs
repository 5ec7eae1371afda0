namespace Ralsanex.Fip.Models.Fip
{
    /// <summary>
    /// Turns a probe error code into its messages.
    /// </summary>
    public interface IProbeErrorCodeInterpreter
    {
        /// <summary>
        /// One code may give several messages; every implementation must set criticalError, as it
        /// is an out value.
        /// </summary>
        string[] ConvertErrorCode(int errorCode, out bool criticalError);
    }
}
