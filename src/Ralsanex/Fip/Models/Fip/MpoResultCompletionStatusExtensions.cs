/*
 * HaveVerdict is true for Fail, Pass and StoppedOnFirstFail; Unknown and any other status have no
 * verdict. AsCompletionStatus maps null to Unknown, true to Pass and false to Fail.
 */
namespace Ralsanex.Fip.Models.Fip
{
    public static class MpoResultCompletionStatusExtensions
    {
        public static bool HaveVerdict(this MpoResultCompletionStatus status)
        {
            switch (status)
            {
                case MpoResultCompletionStatus.Fail:
                case MpoResultCompletionStatus.Pass:
                case MpoResultCompletionStatus.StoppedOnFirstFail:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Convert from bool? to MpoResultCompletionStatus
        /// </summary>
        public static MpoResultCompletionStatus AsCompletionStatus(this bool? result)
        {
            if (!result.HasValue)
            {
                return MpoResultCompletionStatus.Unknown;
            }
            
            return result.Value ? MpoResultCompletionStatus.Pass : MpoResultCompletionStatus.Fail;
        }
    }
}
