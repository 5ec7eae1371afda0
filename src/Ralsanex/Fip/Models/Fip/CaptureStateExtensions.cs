/*
 * Treats a capture state as complete when it is CaptureComplete or AnalysisComplete. Every other
 * state counts as incomplete.
 */
namespace Ralsanex.Fip.Models.Fip
{
    public static class CaptureStateExtensions
    {
        public static bool IsComplete(this CaptureState captureState)
        {
            switch (captureState)
            {
                case CaptureState.CaptureComplete: return true;
                case CaptureState.AnalysisComplete: return true;
                default: return false;
            }
        }
    }
}
