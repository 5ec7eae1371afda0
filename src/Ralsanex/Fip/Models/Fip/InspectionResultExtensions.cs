/*
 * Converts between a nullable bool and InspectionResult: null maps to None, true to Pass and false
 * to Fail. Only Pass and Fail count as verdicts, so Error and None become null, and Error does not
 * survive a round trip (Error → null → None).
 */
namespace Ralsanex.Fip.Models.Fip
{
    public static class InspectionResultExtensions
    {
        /// <summary>
        /// Convert from bool? to InspectionResult
        /// </summary>
        public static InspectionResult Convert(this bool? result)
        {
            if (!result.HasValue)
            {
                return InspectionResult.None;
            }
            
            return result.Value ? InspectionResult.Pass : InspectionResult.Fail;
        }

        public static bool HasVerdict(this InspectionResult result)
        {
            switch(result)
            {
                case InspectionResult.Pass: return true;
                case InspectionResult.Fail: return true;
                default: return false;
            }
        }

        public static bool? ConvertToNullableVerdict(this InspectionResult result)
        {
            switch (result)
            {
                case InspectionResult.Pass: return true;
                case InspectionResult.Fail: return false;
                default: return null;
            }
        }
    }
}
