/*
 * Overwrites a measure's analysis results with simulated values. The values come only from the
 * fiber's preset inspection outcome and the image size, so no image is examined. The setup gets a
 * fresh result object. Every zone, and every scratch and defect criterion in it, then gets the
 * same pass flag and an empty imperfection list. Default colors are applied last.
 */
using System.Drawing;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.Api.Fip.Simulator
{
    internal static class AnalysisHelper
    {
        internal static void FillAnalysisResults(CmaxV2Measure measure, FiberInfo fiber, int imageSize)
        {
            AnalysisSetup analysisSetup = measure.AnalysisSetup;
            // The chained assignment stores the new object in the setup and keeps a local to it,
            // so the later write through analysisSetup.Result reaches the same object.
            AnalysisResult analysisResult = analysisSetup.Result = new AnalysisResult();
            FipInspectionResult inspectionResult = fiber.InspectionResult;

            measure.AnalysisSoftwareVersion = "simulator";
            analysisResult.Pass = inspectionResult == FipInspectionResult.Pass;
            // An Error outcome is reported as the forty-five-degree-angle analysis error; every
            // other outcome reports no error.
            analysisResult.AnalysisError = inspectionResult == FipInspectionResult.Error
                ? AnalysisError.FortyFiveDegreesAngle
                : AnalysisError.None;
            // The center is the image midpoint under integer division; for example, 480 pixels
            // gives (240, 240).
            analysisResult.FiberCenter = new Point(imageSize / 2, imageSize / 2);
            // The scale spreads 300 micrometers across the image width; for example, 480 pixels
            // gives 0.625 micrometers per pixel.
            analysisSetup.Result.MicrometerPerPixel = 300.0 / imageSize;
            
            foreach (Zone zone in analysisSetup.Zones)
            {
                zone.Result = new ZoneAnalysisResult
                    {
                        AnalysisCompleted = true,
                        Pass = inspectionResult == FipInspectionResult.Pass
                    };

                foreach (Criterion<Scratch> scratchesCriterion in zone.ScratchesCriteria)
                {
                    scratchesCriterion.Results.Pass = inspectionResult == FipInspectionResult.Pass;
                    // Each criterion's imperfection list is emptied, so no imperfections from an
                    // earlier result remain beside the new pass flag.
                    scratchesCriterion.Results.Imperfections.Clear();
                }

                foreach (Criterion<Defect> defectsCriterion in zone.DefectsCriteria)
                {
                    defectsCriterion.Results.Pass = inspectionResult == FipInspectionResult.Pass;
                    defectsCriterion.Results.Imperfections.Clear();
                }
            }

            // This is called once, after every zone and criterion result has been filled in.
            analysisSetup.ApplyDefaultColors();
        }
    }
}
