/*
 * Runs multi-fiber analysis on top of the base analyzer and defers image work. For each fiber it
 * updates fiber info, analyzes the fiber's measure through the SF analysis facade, sends a
 * heartbeat and completes the fiber. The threaded finalize step only queues result-image and
 * watermark work into a shared list. After the base has analyzed all fibers, watermark work is
 * also queued for fibers that have a capture image but no measure. One thread pool item then runs
 * the whole list, so AnalyzeAllFibers returns before the images are final.
 */
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Api.TestConfigurations;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.WiFi;
using System;

using System.Collections.Generic;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal class MfPlatformAnalyzer : MfAnalyzerBase
    {
        protected readonly ISfAnalysisFacade _sfAnalysis;

        protected override string AnalysisSoftwareversion => _analysisSoftwareVersion;
        /// <summary>
        /// Overwritten by every fiber's analysis, so it holds the version from the last analyzed
        /// fiber.
        /// </summary>
        private string _analysisSoftwareVersion = String.Empty;

        /// <summary>
        /// Filled by AddImageFinalizer and drained by the thread pool item; both take the lock on
        /// the list itself.
        /// </summary>
        private List<Action> actions = new List<Action>();

        public MfPlatformAnalyzer(MfPlatformFiberDetection fiberDetection,
            ISfAnalysisFacade sfAnalysisFacade) : base(fiberDetection)
        {
            _sfAnalysis = sfAnalysisFacade;
        }

        protected override MpoResultCompletionStatus AnalyzeAllFibers(CaptureCommandValue commandValue, CompletionParameters completionParameters)
        {
            var result = base.AnalyzeAllFibers(commandValue, completionParameters);
            MpoFiber[] fibers = commandValue.MeasureInfo.Connector.Fibers.GetAllFibers();
            for (int i = 0; i < fibers.Length; i++)
            {
                MpoFiber fiber = fibers[i];
                // The fiber variable is declared inside the loop, so each queued lambda watermarks
                // its own fiber.
                if (fiber.CmaxV2Measure == null && fiber.ImageCapture != null)
                {
                    AddImageFinalizer(() =>
                    {
                        DrawingImage image = fiber.ImageCapture.ToDrawingImage();
                        fiber.ImageCapture = image.AddWatermark().ToDrawable();
                    });
                }
            }

            // The queued item runs the actions in the order they were added and clears the list
            // while holding the lock. An AddImageFinalizer call from another thread therefore
            // waits until the batch is done, and its action goes to a later batch.
            System.Threading.ThreadPool.QueueUserWorkItem(x =>
            {
                using (new BenchMark("Finalizers/serial", 0))
                {
                    lock (actions)
                    {
                        foreach (var action in actions)
                        {
                            action();
                        }
                        actions.Clear();
                    }
                }
            });

            return result;
        }

        protected override MpoResultCompletionStatus PerformAnalysis(CaptureCommandValue commandValue, MpoFiber fiber, ITestConfig testConfig, MpoResultCompletionStatus globalStatus)
        {
            using (new BenchMark("UpdateFiberInfo"))
            {
                UpdateFiberInfo(fiber, fiber.ImageCapture.ToDrawingImage(), false);
            }

            using (new BenchMark("PerformAnalysis"))
            {
                PerformAnalysis(commandValue, fiber, testConfig);
            }

            // The heartbeat comes after the analysis and before completion, once per fiber.
            FiberDetection.MeasureAndImageAccessor.SendHeartBeat();
            using (new BenchMark("CompleteAnalysis"))
            {
                return CompleteAnalysis(commandValue, fiber, globalStatus);
            }
        }

        protected virtual void PerformAnalysis(CaptureCommandValue commandValue, MpoFiber fiber, ITestConfig testConfig)
        {
            var measureInfo = commandValue.MeasureInfo;
            var connector = measureInfo.Connector;

            // A fresh object per fiber; only the software version is read back from it, so its
            // AnalysisDate does not leave this method.
            var completionParameters = new CompletionParameters();

            AnalyzeMeasure(commandValue, fiber, connector.TestConfig, completionParameters);

            // If the analysis reported an error, the version was not copied, so this takes
            // whatever a new CompletionParameters holds.
            _analysisSoftwareVersion = completionParameters.AnalysisSoftwareVersion;
        }

        public void AnalyzeMeasure(CaptureCommandValue commandValue, MpoFiber fiber, ITestConfig testConfig, CompletionParameters completionParameters)
        {
            using (new BenchMark("AnalyzeMeasure"))
            {
                // The fiber's measure must be a CmaxV2Measure; the cast throws for any other type.
                CmaxV2Measure measure = (CmaxV2Measure)fiber.CmaxV2Measure;
                _sfAnalysis.AnalyzeMeasure(measure, testConfig);
                if (!measure.HasAnalysisError())
                {
                    completionParameters.AnalysisSoftwareVersion = measure.AnalysisSoftwareVersion;
                }
            }

            using (new BenchMark("FinalizeImagesAfterAnalysis"))
            {
                FinalizeImagesAfterAnalysisThreaded(fiber, completionParameters);
            }
        }

        private void AddImageFinalizer(Action action)
        {
            lock (actions)
            {
                actions.Add(action);
            }
        }

        public void FinalizeImagesAfterAnalysisThreaded(MpoFiber fiber, CompletionParameters completionParameters)
        {
            var measure = (CmaxV2Measure)fiber.CmaxV2Measure;
            // The date is stamped now, but the result image is built only when the queued
            // finalizers run.
            if (measure.HasValidResult())
            {
                completionParameters.AnalysisDate = CaptureCommandValue.GetCurrentDateTime();
                AddImageFinalizer(() =>
                {
                    using (new BenchMark("AddResultImage"))
                    {
                        measure.AddResultImage();
                    }
                });
            }

            AddImageFinalizer(() =>
            {
                using (new BenchMark("ApplyWatermarkOnCaptureImage"))
                {
                    measure.ApplyWatermarkOnCaptureImage();
                }

                // ImageCapture is replaced only once the finalizer runs, so until then the fiber
                // keeps its earlier capture image.
                fiber.ImageCapture = new CmaxDrawableLambda(() => measure.CapturedDrawingImage);
            });
        }

        /// <summary>
        /// Same steps as the threaded version, but run on the calling thread, so the images are
        /// final when it returns.
        /// </summary>
        public void FinalizeImagesAfterAnalysis(MpoFiber fiber, CompletionParameters completionParameters)
        {
            var measure = (CmaxV2Measure)fiber.CmaxV2Measure;
            if (measure.HasValidResult())
            {
                using (new BenchMark("AddResultImage"))
                {
                    completionParameters.AnalysisDate = CaptureCommandValue.GetCurrentDateTime();
                    measure.AddResultImage();
                }
            }

            using (new BenchMark("ApplyWatermarkOnCaptureImage"))
            {
                measure.ApplyWatermarkOnCaptureImage();
            }

            fiber.ImageCapture = new CmaxDrawableLambda(() => measure.CapturedDrawingImage);
        }
    }
}
