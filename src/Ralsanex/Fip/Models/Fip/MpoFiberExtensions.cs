/*
 * Folds one fiber's results into a running MPO completion status. Fibers that are not in analysis
 * leave the status as it was. An inspection failure gives StoppedOnFirstFail or Fail depending on
 * the flag, and a continuity failure gives Fail. A Pass is lowered to Unknown when continuity is
 * required but missing, or when inspection ended in Error.
 */
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Models.Fip
{
    public static class MpoFiberExtensions
    {
        public static MpoResultCompletionStatus GetCompletionStatusFromFiberResult(this MpoFiber fiber, MpoResultCompletionStatus previousResultCompletion, 
            ITestConfig testConfig, bool stopOnFirstFail)
        {
            if (!fiber.InAnalysis)
            {
                return previousResultCompletion;
            }

            if (fiber.InspectionResult == InspectionResult.Fail)
            {
                return stopOnFirstFail ? MpoResultCompletionStatus.StoppedOnFirstFail : MpoResultCompletionStatus.Fail;
            }

            if (fiber.ContinuityResult == Continuity.Fail)
            {
                return MpoResultCompletionStatus.Fail;
            }

            // Only a running Pass is lowered. Fail, Unknown and other statuses pass through
            // unchanged when this fiber has no failure.
            if (previousResultCompletion == MpoResultCompletionStatus.Pass)
            {
                if (testConfig.ContinuityAnalysis && fiber.ContinuityResult == Continuity.NoInformation)
                {
                    return MpoResultCompletionStatus.Unknown;
                }

                if (fiber.InspectionResult == InspectionResult.Error)
                {
                    return MpoResultCompletionStatus.Unknown;
                }
            }

            return previousResultCompletion;
        }
    }
}
