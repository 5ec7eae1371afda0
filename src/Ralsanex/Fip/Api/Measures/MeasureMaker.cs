/*
 * Converts between stored optical data and in-memory connector measurements, in both directions.
 * Loading goes through GetMeasure: it picks a micrometric, MPO or single-fiber measure by the
 * stored type. It rebuilds a MeasureConnector with the matching GetConnector overload, wraps it in
 * a SavedMeasureInfo, and copies identification before UpdateMeasure sets the file path and
 * commits. Saving goes through GetData, GetSaveData and the CreateOriginalMeasure methods, which
 * turn a live connector back into saveable multi-measures with images, per-fiber analysis results
 * and enabled-analysis flags. Fibers keep a reference to their CmaxV2Measure and produce capture
 * and result images lazily through CmaxDrawableLambda.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Api.TestConfigurations;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.TestConfiguration;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.SignalProcessing;
using Ralsanex.Kernos.Optical;
using FipResources = Ralsanex.Fip.Resources.Properties.Fip.Resources;

namespace Ralsanex.Fip.Api.Measures
{
    public static class MeasureExtensions
    {
        /// <summary>
        /// The checks run in a fixed order: the data object itself as a micrometric multi-measure
        /// first, then the type of its first entry in Measures. Data matching none of the three
        /// shapes yields null.
        /// </summary>
        public static ICmaxMeasure GetMeasure(string filePath, OpticalData data, bool openFilePreview)
        {
            if (data is CmaxV2MultiMeasures measure)
            {
                return CreateMeasure(measure, filePath);
            }

            if (data.Measures[0] is CmaxV2MultiMeasures3Images measures)
            {
                return CreateMeasure(measures, data, filePath, openFilePreview);
            }

            if (data.Measures[0] is CmaxV2Measure oldMeasure)
            {
                return CreateMeasure(oldMeasure, data, filePath);
            }

            return null;
        }

        public static CmaxV2Measure GetMeasure(this ICmaxMeasure measure)
        {
            return GetMeasure(measure.GetData());
        }

        /// <summary>
        /// Takes the first CmaxV2 measure found in the data, or null when the data holds none.
        /// </summary>
        public static CmaxV2Measure GetMeasure(this OpticalData data)
        {
            var measures = data.GetAllCmaxV2();

            return measures.Count > 0 ? measures[0] : null;
        }

        /// <summary>
        /// For a plain measure, the current Identification is pushed into the first CmaxV2 measure
        /// before Data is returned, so saved data carries any identification edits. Micrometric
        /// measures, and MPO measures without an OriginalMeasure, return null; GetSaveData relies
        /// on that null to rebuild the stored form.
        /// </summary>
        public static OpticalData GetData(this ICmaxMeasure measure)
        {
            if (measure is CmaxMeasure canonicMeasure)
            {
                var cmaxV2Measure = GetMeasure(canonicMeasure.Data);
                cmaxV2Measure?.SetIdentification(measure.Identification);
                return canonicMeasure.Data;
            }

            if (measure is CmaxMicrometricMeasure)
            {
                return null;
            }

            if (measure is CmaxMpoMeasure { OriginalMeasure: { } micromMeasure })
            {
                micromMeasure.SetIdentification(measure.Identification);
                return micromMeasure.AsOpticalData();
            }

            return null;
        }

        /// <summary>
        /// GetData is tried first. When it returns null, the stored form is rebuilt from the live
        /// connector and stored on the measure with UpdateOriginalMeasure before OriginalMeasure is
        /// read back. Reversing those two steps would return the previous original.
        /// </summary>
        public static OpticalData GetSaveData(this ICmaxMeasure measure)
        {
            var data = measure.GetData();
            if (data != null)
            {
                return data;
            }

            if (measure is CmaxMpoMeasure mpoMeasure)
            {
                var measures = mpoMeasure.MeasureInfo.Connector.CreateOriginalMeasure(measure.Identification);
                mpoMeasure.UpdateOriginalMeasure(measures);
                return mpoMeasure.OriginalMeasure.AsOpticalData();
            }
            
            if (measure is CmaxMicrometricMeasure micMeasure)
            {
                var measures = micMeasure.MeasureInfo.Connector.CreateOriginalMeasureMicrometric(measure.Identification);
                micMeasure.UpdateOriginalMeasure(measures);
                return micMeasure.OriginalMeasure;
            }

            return null;
        }

        /// <summary>
        /// Null data and a null or empty power meter list both count as having no power meter
        /// measure.
        /// </summary>
        public static bool HasPowerMeterMeasure(this OpticalData data)
        {
            if (data == null)
            {
                return false;
            }

            return data.PMMeasures != null && data.PMMeasures.Count > 0;
        }

        /// <summary>
        /// A ToleranceCount of int.MaxValue marks an unlimited count and is shown as the
        /// abbreviation resource; any other count is printed as a number.
        /// </summary>
        public static string GetThreshold<T>(this Criterion<T> scratchesCriterion) where T : Imperfection
        {
            if (scratchesCriterion.ToleranceCount == int.MaxValue)
            {
                return FipResources.UnlimitedToleranceAbrev;
            }

            return scratchesCriterion.ToleranceCount.ToString();
        }

        /// <summary>
        /// Both bounds are compared as formatted micrometre text, so a minimum is treated as zero
        /// only when its converted text is exactly "0". An infinite maximum keeps the Infinity
        /// resource text. Example: minimum "0" with finite maximum "5" gives the less-than format
        /// filled with "5"; both open ends give the unlimited text.
        /// </summary>
        public static string GetCriterion<T>(this Criterion<T> scratchesCriterion) where T : Imperfection
        {
            var minimum = AnalysisSetupExtensions.ConvertToMicroMeter(scratchesCriterion.MinimumSize);
            var maximum = FipResources.Infinity;
            if (!double.IsInfinity(scratchesCriterion.MaximumSize))
            {
                maximum = AnalysisSetupExtensions.ConvertToMicroMeter(scratchesCriterion.MaximumSize);
            }

            var minimumIsZero = string.Equals(minimum, "0", StringComparison.CurrentCultureIgnoreCase);
            var maximumIsInfinity = string.Equals(maximum, FipResources.Infinity, StringComparison.CurrentCultureIgnoreCase);

            if (minimumIsZero && maximumIsInfinity)
            {
                return FipResources.UnlimitedSizeTolerance;
            }

            if (minimumIsZero)
            {
                return string.Format(FipResources.CriterionFormatLessThan, maximum);
            }

            if (maximumIsInfinity)
            {
                return string.Format(FipResources.CriterionFormatGreaterThan, minimum);
            }

            return string.Format(FipResources.CriterionFormatRange, minimum, maximum);
        }

        /// <summary>
        /// Builds the three-image stored form from a live MPO connector in this order: global
        /// verdict, connector overview image, three section images, connector info and analysis
        /// flags, per-fiber results, then one MeasuresInfo entry per fiber.
        /// </summary>
        public static CmaxV2MultiMeasures3Images CreateOriginalMeasure(this MeasureConnector measureConnector, FipIdentification identification)
        {
            var multiMeasure = new CmaxV2MultiMeasures3Images();
            multiMeasure.SetIdentification(identification);

            multiMeasure.GlobalResult = measureConnector.GlobalResult.ToNullableVerdict();

            // The rendered connector image is disposed once its bytes are copied into the MFImage.
            var imageConnector = DrawingServiceBase.Current.CreateConnectorImage(measureConnector);
            var mfImage = new MFImage { ImgPosition = ImagePosition.Connector, Img = imageConnector.GetBytes() };
            multiMeasure.MFImages.Add(mfImage);
            imageConnector.Dispose();

            // AddSectionImage clears each section's Image, so after these three calls the live
            // connector no longer holds its section images.
            multiMeasure.AddSectionImage(measureConnector, 0, measureConnector.HighResolution);
            multiMeasure.AddSectionImage(measureConnector, 1, measureConnector.HighResolution);
            multiMeasure.AddSectionImage(measureConnector, 2, measureConnector.HighResolution);

            MFConnectorInfo connectorInfo = multiMeasure.MFConnectorInfo;
            connectorInfo.IsUp = measureConnector.TestConfig.IsKeyUp;
            measureConnector.TestConfig.FiberArrangement.AssignToConnectorInfo(connectorInfo);
            // Flags are OR-ed together for each enabled analysis. Polarity values are copied only
            // when polarity analysis is on.
            AnalysisConfiguration configuration = AnalysisConfiguration.Empty;
            if (measureConnector.TestConfig.PolarityAnalysis)
            {
                configuration |= AnalysisConfiguration.Polarity;
                multiMeasure.MFConnectorInfo.Polarity = measureConnector.Polarity;
                multiMeasure.MFConnectorInfo.PolarityExpected = measureConnector.PolarityExpected;
            }

            if (measureConnector.TestConfig.ContinuityAnalysis)
            {
                configuration |= AnalysisConfiguration.Continuity;
            }

            if (measureConnector.TestConfig.InspectionAnalysis)
            {
                configuration |= AnalysisConfiguration.Analysis;
            }

            multiMeasure.MFConnectorInfo.AnalysisConfiguration = configuration;

            // Results are stored in ascending FiberNumber order. The three-image GetConnector
            // reads FiberResults[Index - 1], so that lookup finds the right entry only while
            // fibers are numbered from 1 without gaps.
            var fibers = measureConnector.Fibers.OrderBy(x => x.FiberNumber);
            multiMeasure.FiberResults.Clear();
            multiMeasure.AnalysisSetup = measureConnector.TestConfig.GetAnalysisSetup();
            foreach (var item in fibers)
            {
                var fiberResult = multiMeasure.CreateNewFiberResult();
                fiberResult.CapturedImage = item.ImageCapture.ToDrawingImage();
                fiberResult.Index = item.FiberNumber;
                fiberResult.ImgPosition = item.FullSensorImageIndex.SensorIndexToImagePosition();
                fiberResult.Comment = identification.Comments;
                fiberResult.FiberLine = item.FiberLine;
                fiberResult.PositionX = item.PositionX;
                fiberResult.PositionY = item.PositionY;

                // Continuity is left at its default when continuity analysis is disabled.
                if (measureConnector.TestConfig.ContinuityAnalysis)
                {
                    fiberResult.Continuity = item.ContinuityResult;
                }

                var measure = (CmaxV2Measure)item.CmaxV2Measure;
                // Analysis details are copied only for fibers that have a measure with a valid
                // result or an analysis error. Other fibers keep no MFAnalysisResults, which
                // GetInspectionResult later maps to None.
                if (measure != null && (measure.HasValidResult() || measure.HasAnalysisError()))
                {
                    var analysisSetup = measure.AnalysisSetup;
                    fiberResult.MFAnalysisResults = new FiberAnalysisResult
                    {
                        AnalysisError = analysisSetup.Result.AnalysisError,
                        FiberCenter = analysisSetup.Result.FiberCenter,
                        MicrometerPerPixel = analysisSetup.Result.MicrometerPerPixel,
                        Pass = analysisSetup.Result.Pass
                    };

                    foreach (var analysis in analysisSetup.Zones)
                    {
                        var element = new FiberZoneAnalysisResult();
                        // A zone without a Result keeps default AnalysisCompleted and Pass values
                        // but still records its geometry and criteria.
                        if (analysis.Result != null)
                        {
                            element.AnalysisCompleted = analysis.Result.AnalysisCompleted;
                            element.Pass = analysis.Result.Pass;
                        }

                        element.IsDefectsAnalysisActive = analysis.IsDefectsAnalysisActive;
                        element.IsScratchesAnalysisActive = analysis.IsScratchesAnalysisActive;
                        element.ExternalDiameter = analysis.ExternalDiameter;
                        element.InternalDiameter = analysis.InternalDiameter;
                        element.IsVisible = analysis.IsVisible;
                        element.Name = analysis.Name;

                        // ToList gives each zone result its own list object, holding the same
                        // criterion elements as the setup.
                        element.Defects = analysis.DefectsCriteria.ToList();
                        element.Scratches = analysis.ScratchesCriteria.ToList();
                        fiberResult.MFAnalysisResults.FiberZoneAnalysisResults.Add(element);
                    }
                }

                multiMeasure.FiberResults.Add(fiberResult);
            }

            // Has to do because a default group is created when the object is created
            multiMeasure.MeasuresInfo.Clear();
            // Entries are added in the same order as FiberResults and named by fiber index, so
            // MeasuresInfo[i] describes FiberResults[i].
            foreach (var fiberResult in multiMeasure.FiberResults)
            {
                multiMeasure.MeasuresInfo.Add(new MultiMeasureInfo(fiberResult.Index.ToString()));
            }

            return multiMeasure;
        }

        /// <summary>
        /// Fibers without a CmaxV2Measure are skipped. For every other fiber, the identification is
        /// stamped on the live measure before it is cloned, so both the live measure and the stored
        /// clone carry it, keyed by fiber number.
        /// </summary>
        public static CmaxV2MultiMeasures CreateOriginalMeasureMicrometric(this MeasureConnector measureConnector, FipIdentification identification)
        {
            var multiMeasure = new CmaxV2MultiMeasures();

            foreach (var item in measureConnector.Fibers)
            {
                if (item.CmaxV2Measure is CmaxV2Measure cmaxMeasure)
                {
                    cmaxMeasure.SetIdentification(identification);
                    multiMeasure.AddMeasure((CmaxV2Measure)cmaxMeasure.Clone(), item.FiberNumber.ToString());
                }
            }

            // Connector info comes from the fiber arrangement. The flags and polarity copy follow
            // the same rules as the three-image form.
            multiMeasure.Connector = measureConnector.TestConfig.FiberArrangement.CreateConnectorInfo();

            multiMeasure.Connector.IsUp = measureConnector.TestConfig.IsKeyUp;
            AnalysisConfiguration configuration = AnalysisConfiguration.Empty;
            if (measureConnector.TestConfig.PolarityAnalysis)
            {
                configuration |= AnalysisConfiguration.Polarity;
                multiMeasure.Connector.Polarity = measureConnector.Polarity;
                multiMeasure.Connector.PolarityExpected = measureConnector.PolarityExpected;
            }

            if (measureConnector.TestConfig.ContinuityAnalysis)
            {
                configuration |= AnalysisConfiguration.Continuity;
            }

            if (measureConnector.TestConfig.InspectionAnalysis)
            {
                configuration |= AnalysisConfiguration.Analysis;
            }

            multiMeasure.Connector.AnalysisConfiguration = configuration;

            return multiMeasure;
        }

        /// <summary>
        /// Returns the analysis setup of the first fiber that has a measure, or null when none do.
        /// </summary>
        private static AnalysisSetup GetAnalysisSetup(List<MpoFiber> fibers)
        {
            foreach (var fiber in fibers)
            {
                var cmaxMeasure = (CmaxV2Measure)fiber.CmaxV2Measure;
                if (cmaxMeasure != null)
                {
                    return cmaxMeasure.AnalysisSetup;
                }
            }

            return null;
        }

        /// <summary>
        /// Image bytes are stored only in high-resolution mode, while the section's live image is
        /// always dropped afterwards. The log line records whether bytes were kept.
        /// </summary>
        private static void AddSectionImage(this CmaxV2MultiMeasures3Images measure, MeasureConnector connector, int index, bool highResolution)
        {
            var section = connector.GetSectionByIndex(index);

            var mfIMage = new MFImage
            {
                DeltaX = section.DeltaX,
                DeltaY = section.DeltaY,
                ImgPosition = index.SectionIndexToImagePosition(),
                FocusLevel = section.FocusLevel,
                FocusLikeliness = section.FocusQuality
            };

            if (highResolution)
            {
                mfIMage.Img = section.Image.GetBytes();
            }

            section.Image = null;
            Mvvm.Log.LogInfo(measure, $"AddSectionImage index: {index}, mfIMage.Img == null : {mfIMage.Img == null}, highResolution: {highResolution}, ");
            measure.MFImages.Add(mfIMage);
        }

        /// <summary>
        /// Sensor index 1 is near field and 2 is far field. Any other value, including 0 or an
        /// out-of-range number, falls back to microscope.
        /// </summary>
        public static ImagePosition SensorIndexToImagePosition(this int sensorImage)
        {
            switch (sensorImage)
            {
                case 1:
                    return ImagePosition.NearField;
                case 2:
                    return ImagePosition.FarField;
                default:
                    return ImagePosition.Microscope;
            }
        }

        /// <summary>
        /// Unlike the forward mapping, positions other than the three sensor ones, such as
        /// Connector, throw.
        /// </summary>
        public static int ImagePositionToSensorIndex(this ImagePosition imagePosition)
        {
            switch (imagePosition)
            {
                case ImagePosition.Microscope:
                    return 0;
                case ImagePosition.NearField:
                    return 1;
                case ImagePosition.FarField:
                    return 2;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static int ImagePositionToSectionIndex(this ImagePosition imagePosition)
        {
            return imagePosition.ImagePositionToSensorIndex().SensorIndexToSectionIndex();
        }

        /// <summary>
        /// Converts through the sensor index, so the section-to-sensor helper decides which field a
        /// section number means.
        /// </summary>
        public static ImagePosition SectionIndexToImagePosition(this int index)
        {
           return index.SectionIndexToSensorIndex().SensorIndexToImagePosition();
        }

        /// <summary>
        /// Section numbering reverses the sensor numbering for near and far. Section 1 is far and 2
        /// is near, while sensor 1 is near field. Every other index is microscopic.
        /// </summary>
        public static Field SectionIndexToField(this int index)
        {
            switch (index)
            {
                case 1:
                    return Field.Far;
                case 2:
                    return Field.Near;
                default:
                    return Field.Microscopic;
            }
        }

        /// <summary>
        /// Inverse of SectionIndexToField: Microscopic, and any other value, maps to section 0.
        /// </summary>
        public static int FieldToSectionIndex(this Field field)
        {
            switch (field)
            {
                case Field.Near:
                    return 2;
                case Field.Far:
                    return 1;
                default:
                    return 0;
            }
        }

        public static ImagePosition ToImagePosition(this Field field)
        {
            switch (field)
            {
                case Field.Microscopic:
                    return ImagePosition.Microscope;
                case Field.Near:
                    return ImagePosition.NearField;
                case Field.Far:
                    return ImagePosition.FarField;
                default:
                    throw new ArgumentOutOfRangeException(nameof(field));
            }
        }

        public static Field ToField(this ImagePosition imagePosition)
        {
            switch (imagePosition)
            {
                case ImagePosition.Microscope:
                    return Field.Microscopic;
                case ImagePosition.FarField:
                    return Field.Far;
                case ImagePosition.NearField:
                    return Field.Near;
                default:
                    throw new ArgumentOutOfRangeException(nameof(imagePosition));
            }
        }

        /// <summary>
        /// Chooses the measure class from the saved connector type. The micrometric branch returns
        /// early after ApplyIdentification, so it does not receive the completion dates and
        /// software version that the other types get. Unknown connector types throw.
        /// </summary>
        public static ICmaxMeasure ToMeasure(this IMeasureInfo measureInfo, CompletionParameters completionParameters)
        {
            ICmaxMeasure measure = null;
            var saveMeasureInfo = new SavedMeasureInfo(measureInfo);
            switch (saveMeasureInfo.Connector.TestConfig.Connector)
            {
                case ConnectorType.Crimp:
                case ConnectorType.Straight:
                    measure = new CmaxMeasure(saveMeasureInfo);
                    break;
                case ConnectorType.Micrometric:
                    var micromMeasure = new CmaxMicrometricMeasure(saveMeasureInfo, false);
                    micromMeasure.ApplyIdentification();
                    return micromMeasure;
                case ConnectorType.Mpo8:
                case ConnectorType.Mpo12:
                    measure = new CmaxMpoMeasure(saveMeasureInfo, false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            measure.Identification.InspectionDate = completionParameters.InspectionDate;
            measure.Identification.AnalysisDate = completionParameters.AnalysisDate;
            measure.Identification.AnalysisSoftwareVersion = completionParameters.AnalysisSoftwareVersion;

            return measure;
        }

        internal static CmaxMicrometricMeasure CreateMeasure(this CmaxV2MultiMeasures originalMeasure, string filePath)
        {
            // A CmaxV2MultiMeasures is itself the optical data here, so it is passed as both the
            // connector source and the saved data.
            var measure = new CmaxMicrometricMeasure(CreateSavedMeasureInfo(originalMeasure.GetConnector(), originalMeasure), true);
            originalMeasure.GetIdentification(measure.Identification);
            return measure.UpdateMeasure(filePath);
        }

        internal static CmaxMpoMeasure CreateMeasure(this CmaxV2MultiMeasures3Images originalMeasure,
            OpticalData data, string filePath, bool openFilePreview)
        {
            // The original three-image measure is handed to the new measure, which lets GetData
            // return it later without rebuilding.
            var measure = new CmaxMpoMeasure(CreateSavedMeasureInfo(originalMeasure.GetConnector(openFilePreview), data), true, originalMeasure);
            originalMeasure.GetIdentification(measure.Identification);
            return measure.UpdateMeasure(filePath);
        }

        internal static CmaxMeasure CreateMeasure(this CmaxV2Measure originalMeasure, OpticalData data,
            string filePath)
        {
            // Only one fiber is rebuilt, but identification is read using the whole data object.
            var measure = new CmaxMeasure(CreateSavedMeasureInfo(originalMeasure.GetConnector(data), data), data);
            originalMeasure.GetIdentification(measure.Identification, data);
            return measure.UpdateMeasure(filePath);
        }

        private static SavedMeasureInfo CreateSavedMeasureInfo(MeasureConnector connector, OpticalData data)
        {
            return new SavedMeasureInfo(connector, data);
        }

        /// <summary>
        /// The file path is changed before CommitChanges runs, and the same instance is returned so
        /// creation and update can be chained.
        /// </summary>
        internal static T UpdateMeasure<T>(this T measure, string filePath) where T : ICmaxMeasure
        {
            measure.ChangeFilePath(filePath);
            measure.CommitChanges();
            return measure;
        }

        /// <summary>
        /// Returns null when no CmaxV2 measures exist. Otherwise it builds fiberPerLine × lineCount
        /// fiber slots. Excluded slot numbers (1-based) and slots beyond the available measures
        /// become NotAnalyzed placeholders that consume no measure. Example: with excluded {2} and
        /// measures A, B, slot 1 gets A, slot 2 is a placeholder and slot 3 gets B.
        /// </summary>
        public static MeasureConnector GetConnector(this CmaxV2MultiMeasures measure)
        {
            var measures = measure.GetAllCmaxV2();
            if (measures.Count == 0)
            {
                return null;
            }

            var firstSetup = measures[0].AnalysisSetupBase;
            var testConfigRepository = new MeasureTestConfigRepository(firstSetup, measure.Connector, true);
            var connectorFixer = testConfigRepository.FiberArrangement;
            var fiberPerLine = connectorFixer.GetFibersPerLine();
            var linePerConnector = connectorFixer.GetLinesCount();

            var excludedIndexes = connectorFixer.GetExcludedIndexes().ToList();
            var fibers = new List<MpoFiber>();

            var fiberLine = 1;
            var indexFiber = 1;
            var index = 0;
            for (var i = 0; i < (fiberPerLine * linePerConnector); i++)
            {
                MpoFiber fiber = null;
                if (excludedIndexes.Contains(i + 1) || measures.Count <= index)
                {
                    fiber = new MpoFiber { State = FiberState.NotAnalyzed };
                }
                else
                {
                    var item = measures[index];
                    // MeasuresInfo is read at the same index as the measure list, so the two are
                    // expected to run in parallel.
                    var measureInfo = measure.MeasuresInfo[index];
                    index++;
                    fiber = item.CreateFiberFromMeasure();
                    fiber.Identifier = measureInfo.Identifier;
                    fiber.State = FiberState.Analyzed;
                }

                fiber.FiberLine = fiberLine;
                fiber.FiberNumber = indexFiber++;
                if (indexFiber > (fiberLine * fiberPerLine))
                {
                    fiberLine++;
                }

                fibers.Add(fiber);
            }

            // The global verdict is computed against the first measure only.
            var result = measure.GetGlobalPassFail(measures[0]).AsCompletionStatus();
            var config = new TestConfigWrapper(firstSetup, testConfigRepository);

            return new MeasureConnector(fibers, config, result);
        }

        /// <summary>
        /// With openFilePreview set, no fibers are built; only sections, configuration and the
        /// global result are restored. Otherwise each stored fiber result becomes an MpoFiber.
        /// </summary>
        public static MeasureConnector GetConnector(this CmaxV2MultiMeasures3Images measure, bool openFilePreview)
        {
            var fibers = new List<MpoFiber>();
            var hasVerdict = false;
            if (!openFilePreview)
            {
                foreach (var currentFiber in measure.FiberResults)
                {
                    var index = currentFiber.Index;
                    var indexZeroBased = index - 1;
                    // First throws when no stored image shares the fiber's position. Focus values
                    // come from that image.
                    var image = measure.MFImages.First(x => x.ImgPosition == currentFiber.ImgPosition);
                    // This entry is found by number through Index - 1 and may differ from
                    // currentFiber if stored results were not in ascending order. Continuity and
                    // the analyzed state are read from it.
                    var fiberResult = measure.FiberResults[indexZeroBased];
                    var fiber = new MpoFiber
                    {
                        ImageCapture = new CmaxDrawableLambda(() => currentFiber.CapturedImage),
                        FiberNumber = index,
                        FiberLine = currentFiber.FiberLine,
                        FullSensorImageIndex = currentFiber.ImgPosition.ImagePositionToSensorIndex(),
                        InspectionResult = currentFiber.MFAnalysisResults.GetInspectionResult(),
                        ContinuityResult = fiberResult.Continuity,
                        Magnification = Magnification._5x,
                        FocusLevel = image.FocusLevel,
                        FocusQuality = image.FocusLikeliness,
                        MeasureResult = measure.GetMeasureResult(indexZeroBased)
                    };

                    if (fiberResult.CapturedImage == null)
                    {
                        fiber.State = FiberState.NotAnalyzed;
                    }
                    else
                    {
                        fiber.State = FiberState.Analyzed;
                    }

                    // One fiber with a verdict is enough to set hasVerdict for the whole test
                    // configuration. Only such fibers get a result image.
                    if (fiber.InspectionResult.HasVerdict())
                    {
                        hasVerdict = true;
                        fiber.ImageResult = new CmaxDrawableLambda(() => currentFiber.ResultImage);
                    }

                    fibers.Add(fiber);
                }
            }

            var sections = new List<MpoSection>();
            foreach (var item in measure.MFImages)
            {
                // Every stored image except the connector overview becomes a section. Image bytes
                // exist only when the measure was saved in high-resolution mode.
                if (item.ImgPosition != ImagePosition.Connector)
                {
                    var section = new MpoSection(item.ImgPosition.ImagePositionToSectionIndex())
                    {
                        Magnification = Magnification._5x,
                        DeltaX = item.DeltaX,
                        DeltaY = item.DeltaY,
                        FocusLevel = item.FocusLevel,
                        FocusQuality = item.FocusLikeliness
                    };
                    if (item.Img != null)
                    {
                        section.Image = new CmaxDrawable(new DrawingImage(item.Img));
                    }

                    sections.Add(section);
                }
            }

            var testConfigRepository = new MeasureTestConfigRepository(measure.AnalysisSetupBase, measure.MFConnectorInfo, hasVerdict);
            var config = new TestConfigWrapper(measure.AnalysisSetupBase, testConfigRepository);
            var result = measure.GlobalResult.AsCompletionStatus();
            var mConnector = new MeasureConnector(fibers, config, sections, result);
            mConnector.UpdatePolarity(measure.MFConnectorInfo.Polarity, measure.MFConnectorInfo.PolarityExpected, false);
            return mConnector;
        }

        public static MeasureConnector GetConnector(this CmaxV2Measure measure, OpticalData data)
        {
            var fiber = measure.CreateFiberFromMeasure();
            var analysisSetup = measure.AnalysisSetupBase;
            // A single-fiber measure has no MPO connector info, and it is treated as having a
            // verdict whenever an analysis setup exists.
            var testConfigRepository = new MeasureTestConfigRepository(analysisSetup, null, analysisSetup != null);
            var config = new TestConfigWrapper(measure.AnalysisSetupBase, testConfigRepository);
            var result = data.GetGlobalPassFail(measure).AsCompletionStatus();
            return new MeasureConnector(new List<MpoFiber> { fiber }, config, result);
        }

        /// <summary>
        /// Checks run in order: missing results give None, any analysis error gives Error before
        /// the pass state is consulted, and a null, false or true result gives None, Fail or Pass.
        /// </summary>
        public static InspectionResult GetInspectionResult(this FiberAnalysisResult mfAnalysisResults)
        {
            if (mfAnalysisResults == null)
            {
                return InspectionResult.None;
            }

            if (mfAnalysisResults.AnalysisError != AnalysisError.None)
            {
                return InspectionResult.Error;
            }

            var result = mfAnalysisResults.GetResult();
            if (result == null)
            {
                return InspectionResult.None;
            }

            if (result == false)
            {
                return InspectionResult.Fail;
            }

            return InspectionResult.Pass;
        }

        public static MpoFiber CreateFiberFromMeasure(this CmaxV2Measure measure)
        {
            var fiber = new MpoFiber();
            UpdateFiberInfoAndResultFromMeasure(measure, fiber);

            return fiber;
        }

        public static void UpdateFiberInfoAndResultFromMeasure(this CmaxV2Measure measure, MpoFiber fiber)
        {
            UpdateFiberInfoFromMeasure(measure, fiber);
            UpdateFiberResultFromMeasure(measure, fiber);
        }

        /// <summary>
        /// Links the fiber back to its measure. An existing capture image is kept, and one is only
        /// created when the fiber has none.
        /// </summary>
        public static void UpdateFiberInfoFromMeasure(this CmaxV2Measure measure, MpoFiber fiber)
        {
            fiber.FocusLevel = measure.FocusLevel;
            fiber.FocusQuality = measure.FocusLikeliness;
            measure.UpdateFiberImageCaptureFromMeasure(fiber);
            fiber.CmaxV2Measure = measure;
        }

        private static void UpdateFiberImageCaptureFromMeasure(this CmaxV2Measure measure, MpoFiber fiber)
        {
            if (fiber.ImageCapture == null)
            {
                fiber.ImageCapture = new CmaxDrawableLambda(() => measure.CapturedDrawingImage);
            }
        }
        
        /// <summary>
        /// An analysis error takes precedence over the converted verdict. The result image is
        /// attached lazily and only when there is a verdict. The fiber is always marked Analyzed,
        /// even when no verdict exists.
        /// </summary>
        public static void UpdateFiberResultFromMeasure(this CmaxV2Measure measure, MpoFiber fiber)
        {
            if (measure.HasAnalysisError())
            {
                fiber.InspectionResult = InspectionResult.Error;
            }
            else
            {
                fiber.InspectionResult = measure.GetFipResult().Convert();
            }

            measure.UpdateFiberImageCaptureFromMeasure(fiber);
            fiber.MeasureResult = measure.GetMeasureResult();
            if (fiber.InspectionResult.HasVerdict())
            {
                fiber.ImageResult = new CmaxDrawableLambda(() => GetImageResult(fiber));
            }

            fiber.State = FiberState.Analyzed;
        }

        /// <summary>
        /// Builds the result image on first request when it is missing and the measure has a valid
        /// result, validating the setup and applying default colours before drawing. Otherwise
        /// whatever ResultDrawingImage holds is returned, possibly null.
        /// </summary>
        private static DrawingImage GetImageResult(MpoFiber fiber)
        {
            var measure = (CmaxV2Measure)fiber.CmaxV2Measure;
            if (measure.ResultDrawingImage == null && measure.HasValidResult())
            {
                TestConfigWrapper.ValidateAnalysisSetup(measure.AnalysisSetup);
                measure.AnalysisSetup.ApplyDefaultColors();
                MeasureConstructor.CreateResultImage(measure);
            }

            return measure.ResultDrawingImage;
        }
    }
}
