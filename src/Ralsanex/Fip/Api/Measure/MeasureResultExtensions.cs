/*
 * Turns CmaxV2 analysis data into result objects and images. Watermark and overlay helpers keep
 * the capture and its watermark consistent, restoring the unmarked picture before drawing a result
 * overlay. GetMeasureResult builds a MeasureResult from a single measure's analysis setup or from
 * one fiber of a three-image multi-measure. It walks zones, then defect and scratch criteria, down
 * to ImperfectionResult arrays, and inactive analyses get placeholder entries so arrays keep one
 * element per criterion.
 */
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Results;
using Ralsanex.Fip.Models.TestConfiguration;

namespace Ralsanex.Fip.Api.Measure
{
    internal static class MeasureResultExtensions
    {
        public static void ApplyWatermarkOnCaptureImage(this ICmaxMeasure measure) => measure.GetMeasure().ApplyWatermarkOnCaptureImage();
        /// <summary>
        /// Watermarks at most once: after WatermarkDrawingImage is stored, later calls leave the
        /// capture untouched, and the stored watermark lets CreateOverlay undo it.
        /// </summary>
        public static void ApplyWatermarkOnCaptureImage(this CmaxV2Measure measure)
        {
            if (measure.WatermarkDrawingImage != null)
            {
                return;
            }
            measure.CapturedDrawingImage = measure.CapturedDrawingImage.AddWatermark(out var watermarkImage);
            measure.WatermarkDrawingImage = watermarkImage;
        }

        public static void AddResultImage(this ICmaxMeasure measure) => measure.GetMeasure().AddResultImage();
        /// <summary>
        /// Stores null when the measure has no valid result, since CreateOverlay returns null then.
        /// </summary>
        public static void AddResultImage(this CmaxV2Measure measure) => measure.ResultDrawingImage = measure.CreateOverlay();

        public static DrawingImage CreateOverlay(this CmaxV2Measure measure)
        {
            if (!measure.HasValidResult())
            {
                return null;
            }
            var captureImage = measure.CapturedDrawingImage;
            // The overlay is drawn on the unwatermarked capture, recovered with the stored
            // watermark image when one was applied.
            if (measure.WatermarkDrawingImage != null)
            {
                captureImage = captureImage.RestoreWatermarkedImage(measure.WatermarkDrawingImage);
            }
            return measure.CreateOverlay(captureImage);
        }
        private static DrawingImage CreateOverlay(this CmaxV2Measure measure, DrawingImage captureImage)
        {
            if (!measure.HasValidResult())
            {
                return null;
            }

            var analysisSetup = measure.AnalysisSetup;
            // The overlay is sized from the capture so result marks line up with image pixels.
            var overlay = analysisSetup.CreateOverlay(captureImage.Size);
            return overlay.CreateResultImage(captureImage, analysisSetup.CreateOverlayOptions());
        }

        /// <summary>
        /// Chooses between a regular Overlay and one built from an unprepared setup, based on
        /// IsReadyForAnalysis.
        /// </summary>
        public static Overlay CreateOverlay(this AnalysisSetup analysisSetup, System.Drawing.Size imageSize)
        {
            if (analysisSetup.IsReadyForAnalysis())
            {
                return new Overlay(analysisSetup, imageSize);
            }
            return Overlay.FromUnpreparedAnalysisSetup(analysisSetup, imageSize);
        }

        public static bool IsReadyForAnalysis(this AnalysisSetup analysisSetup)
        {
            // Ready means the first zone's external diameter exceeds 1; Zones must hold at least
            // one zone.
            return analysisSetup.Zones[0].ExternalDiameter > 1;
        }

        /// <summary>
        /// Returns null for a null measure or one without a valid result, and a result with only
        /// AnalysisError set when analysis failed. The error check comes first, so a failed measure
        /// is reported as an error rather than as missing.
        /// </summary>
        public static MeasureResult GetMeasureResult(this CmaxV2Measure measure)
        {
            if (measure == null)
            {
                return null;
            }
            if (measure.HasAnalysisError())
            {
                return new MeasureResult()
                {
                    AnalysisError = true
                };
            }
            if (!measure.HasValidResult())
            {
                return null;
            }
            return new MeasureResult()
            {
                Zones = GetZonesResult(measure.AnalysisSetup)
            };
        }

        public static MeasureResult GetMeasureResult(this CmaxV2MultiMeasures3Images measure, int fiberIndex)
        {
            if (measure == null)
            {
                return null;
            }
            // fiberIndex must be a valid index into FiberResults. The null and error rules match
            // the single-measure overload, with the outcome taken from MFAnalysisResults.
            var fiberResult = measure.FiberResults[fiberIndex];

            if (fiberResult.MFAnalysisResults.AnalysisError != AnalysisError.None)
            {
                return new MeasureResult()
                {
                    AnalysisError = true
                };
            }
            if (!fiberResult.MFAnalysisResults.GetResult().HasValue)
            {

                return null;
            }
            return new MeasureResult()
            {
                Zones = GetZonesResult(fiberResult, measure)
            };
        }

        public static ZoneResult[] GetZonesResult(this AnalysisSetup analysisSetup)
        {
            var zonesResult = new List<ZoneResult>();
            foreach (var zone in analysisSetup.Zones)
            {
                zonesResult.Add(zone.GetResult());
            }
            return zonesResult.ToArray();
        }

        public static ZoneResult[] GetZonesResult(this FiberResult fiberResult, CmaxV2MultiMeasures3Images measure)
        {
            var zonesResult = new List<ZoneResult>();
            // Walks the fiber's zone results and pairs each with the setup zone at the same index
            // for its name and sizes, so AnalysisSetup.Zones needs at least as many entries.
            for (var i = 0; i < fiberResult.MFAnalysisResults.FiberZoneAnalysisResults.Count; i++)
            {
                var partialZone = GetPartialResult(measure.AnalysisSetup.Zones[i]);
                zonesResult.Add(GetResult(fiberResult.MFAnalysisResults.FiberZoneAnalysisResults[i], partialZone));
            }

            return zonesResult.ToArray();
        }
        /// <summary>
        /// Fills only the descriptive fields; defects and scratches are added by a GetResult
        /// overload.
        /// </summary>
        public static ZoneResult GetPartialResult(this Zone zone)
        {
            return new ZoneResult()
            {
                Name = zone.GetZoneName(),
                AbreviatedName = zone.GetAbreviatedZoneName(),
                ZoneSizes = zone.GetZoneSize()
            };
        }

        public static ZoneResult GetResult(this Zone zone)
        {
            ZoneResult zoneResult = zone.GetPartialResult();

            zoneResult.IsDefectsAnalysisActive = zone.IsDefectsAnalysisActive;
            zoneResult.IsScratchesAnalysisActive = zone.IsScratchesAnalysisActive;
            zoneResult.Defects = zone.GetDefects();
            zoneResult.Scratches = zone.GetScratches();
            return zoneResult;
        }

        public static ZoneResult GetResult(this FiberZoneAnalysisResult zone, ZoneResult zoneResult)
        {
            zoneResult.IsDefectsAnalysisActive = zone.IsDefectsAnalysisActive;
            zoneResult.IsScratchesAnalysisActive = zone.IsScratchesAnalysisActive;
            zoneResult.Defects = zone.GetDefects();
            zoneResult.Scratches = zone.GetScratches();
            return zoneResult;
        }

        public static ImperfectionResult[] GetDefects(this Zone zone)
        {
            return zone.DefectsCriteria.GetImperfections(zone.IsDefectsAnalysisActive);
        }

        public static ImperfectionResult[] GetDefects(this FiberZoneAnalysisResult zone)
        {
            return zone.Defects.GetImperfections(zone.IsDefectsAnalysisActive);
        }

        public static ImperfectionResult[] GetScratches(this Zone zone)
        {
            return zone.ScratchesCriteria.GetImperfections(zone.IsScratchesAnalysisActive);
        }

        public static ImperfectionResult[] GetScratches(this FiberZoneAnalysisResult zone)
        {
            return zone.Scratches.GetImperfections(zone.IsScratchesAnalysisActive);
        }

        /// <summary>
        /// The output has one entry per criterion either way: real counts and verdicts when the
        /// analysis is active, otherwise the placeholder from GetEmptyImperfection. Two criteria
        /// therefore give a two-element array in both cases.
        /// </summary>
        public static ImperfectionResult[] GetImperfections<T>(this List<Criterion<T>> imperfections, bool isAnalysisActive) where T : Imperfection
        {
            var imperfectionsResult = new List<ImperfectionResult>();
            if (isAnalysisActive)
            {
                foreach (var imperfection in imperfections)
                {
                    imperfectionsResult.Add(imperfection.GetImperfection());
                }
            }
            else
            {
                foreach (var imperfection in imperfections)
                {
                    imperfectionsResult.Add(GetEmptyImperfection());
                }
            }

            return imperfectionsResult.ToArray();
        }

        /// <summary>
        /// Count -1 and NoValue text mark a criterion that was not evaluated; Pass is not set here.
        /// </summary>
        public static ImperfectionResult GetEmptyImperfection()
        {
            return new ImperfectionResult()
            {
                Count = -1,
                Criterion = Ralsanex.Fip.Resources.Properties.Fip.Resources.NoValue,
                Threshold = Ralsanex.Fip.Resources.Properties.Fip.Resources.NoValue
            };
        }

        /// <summary>
        /// Count is the number of imperfections found for the criterion, and Pass comes from the
        /// criterion's Results.
        /// </summary>
        public static ImperfectionResult GetImperfection<T>(this Criterion<T> imperfection) where T : Imperfection
        {
            return new ImperfectionResult()
            {
                Pass = imperfection.Results.Pass,
                Count = imperfection.Results.Imperfections.Count,
                Criterion = imperfection.GetCriterion(),
                Threshold = imperfection.GetThreshold()
            };
        }
    }
}
