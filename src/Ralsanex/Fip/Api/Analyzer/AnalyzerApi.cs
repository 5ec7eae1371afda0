/*
 * Gives the app its analyzer entry points: test configs are loaded through an importer resolved
 * from the container, an analysis setup is wrapped as a test config, and a diagnostic dump is
 * built. Building a dump first fills in missing section images, then adds the section images and a
 * context text file. When the test config has polarity or continuity analysis, that image is
 * fetched on a background task while the context is written. The WiFi-analysis-in-probe flag is
 * static, so one setting is shared by every instance. Any failure while building the dump is
 * logged and reported as false.
 */
using Ralsanex.Fip.Api.Abstractions;
using Ralsanex.Fip.Api.Files;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Api.TestConfigurations;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Mvvm;

using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal class AnalyzerApi : IAnalyzerApi
    {
        private readonly IIoc _container;
        
        /// <summary>
        /// Static, so the value set through any instance applies to all of them and to internal
        /// readers that never hold an instance.
        /// </summary>
        internal static bool WifiAnalysisInProbe { get; private set; }

        public void SetWifiAnalysisInProbe(bool wifiAnalysisInProbe)
        {
            WifiAnalysisInProbe = wifiAnalysisInProbe;
        }

        public AnalyzerApi(IIoc container)
        {
            _container = container;
        }

        public ITestConfig[] LoadTestConfigs(string testConfigFilePath)
        {
            return _container.Get<TestConfigImporter>().Import(testConfigFilePath);
        }

        public void AnalyzeMeasure(ICmaxMeasure captureMeasure, CaptureParameters captureParameters)
        {
        }

        public ITestConfig CreaTestConfigFromAnalysisSetup(object analysisSetup)
        {
            AnalysisSetup? setup = analysisSetup as AnalysisSetup;
            // Clears the result held by the setup object itself, not a copy, so the caller's setup
            // is changed too before it is wrapped.
            setup.CleanSetupResult();
            return new TestConfigWrapper(setup, this._container.Get<ITestConfigRepository>());
        }

        public bool CreateDumpFile(FipHandle handle, IMeasureInfo measureInfo)
        {
            try
            {
                var dumpGenerator = _container.Get<DumpFileGenerator>();
                // Runs before the dump is created so that AddSectionsImage sees the recovered
                // images; it never throws, so a failed fetch only leaves some sections without an
                // image.
                TryGetMissingImages(handle, measureInfo);
                using (var dump = dumpGenerator.Create())
                {
                    var testConfig = measureInfo.Connector.TestConfig;

                    // Shared by both branches; in the polarity branch it runs on the calling
                    // thread while the image fetch runs on the task runner.
                    Action addSectionContext = () =>
                    {
                        dump.AddSectionsImage(measureInfo);
                        dump.AddTextFile("context.txt", GetContext(handle, testConfig));
                    };

                    bool hasPolarityOrContinuityTest = testConfig.HavePolarityOrContinuityAnalysis();

                    if (hasPolarityOrContinuityTest)
                    {
                        ICmaxDrawable? polarityImage = null;
                        // The event is set in a finally block so WaitOne returns even when the
                        // image fetch throws, in which case polarityImage stays null.
                        using (var setEvent = new AutoResetEvent(false))
                        {
                            TaskRunner.Current.Run(() =>
                            {
                                try
                                {
                                    polarityImage = CmaxApi.Current.Fip.GetPolarityContinuityImage(handle);
                                }
                                finally
                                {
                                    setEvent.Set();
                                }
                            });

                            addSectionContext();
                            // Waiting here keeps the event alive until the task has set it, and
                            // makes polarityImage ready to read below.
                            setEvent.WaitOne();
                        }

                        // Null when the fetch failed or returned nothing; the dump is still
                        // written, just without this image.
                        if (polarityImage != null)
                        {
                            dump.AddPolarityContinuityImage(polarityImage);
                        }
                    }
                    else
                    {
                        addSectionContext();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from resolving the generator, writing sections or writing the
                // context ends here, after the dump's using block has disposed it; the caller only
                // sees false.
                Log.LogException(this, ex);
                return false;
            }
            

            return true;
        }

        /// <summary>
        /// Fills null section images from the MPO accessor by section index. The accessor is
        /// resolved again for every section, and the first exception stops the loop and is
        /// swallowed, so later sections keep a null image.
        /// </summary>
        private void TryGetMissingImages(FipHandle handle, IMeasureInfo measureInfo)
        {
            try
            {
                var missingImageFibers = measureInfo.Connector.Sections.Where(x => x.Image == null);
                foreach (var fiber in missingImageFibers)
                {
                    IMeasureAndImageAccessor ff = _container.Get<WiFiMeasureAndImageAccessor>();
                    fiber.Image = ff.GetMpoImage(fiber.Index);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Builds a plain-text report in titled blocks separated by blank lines: platform,
        /// application, test config, then probe.
        /// </summary>
        private string GetContext(FipHandle handle, ITestConfig testConfig)
        {
            var sb = new StringBuilder();

            sb.AppendLine("PLATFORM INFO ===========");
            sb.AppendLine($"OS: {RunningDevice.Current.OsVersion.ToString()}");
            sb.AppendLine($"OS version: {RunningDevice.Current.OsVersion.ToString()}");
            sb.AppendLine($"Platform type: {RunningDevice.Current.PlatformType.ToString()}");
            sb.AppendLine($"Manufacturer: {RunningDevice.Current.PlatformManufacturer.ToString()}");

            sb.AppendLine("");

            sb.AppendLine("APPLICATION INFO ========");
            sb.AppendLine($"Version: {RunningDevice.Current.ApplicationVersion}");
            sb.AppendLine($"Build: {RunningDevice.Current.ApplicationBuild}");

            sb.AppendLine("");

            sb.AppendLine("TEST CONFIG =============");
            sb.AppendLine($"Name: {testConfig.Name}");
            sb.AppendLine($"UserImported: {testConfig.UserImported.ToString()}");
            sb.AppendLine($"Connector: {testConfig.Connector.ToString()}");
            sb.AppendLine($"ConnectorSub: {testConfig.ConnectorSub.ToString()}");
            sb.AppendLine($"Arrangement: {testConfig.FiberArrangement.ToString()}");
            sb.AppendLine($"KeyUp: {testConfig.IsKeyUp.ToString()}");
            sb.AppendLine($"Polarity-Continuity analysis: {testConfig.HavePolarityOrContinuityAnalysis().ToString()}");

            // The probe block is written only for a valid handle, so a dump made without a
            // connected probe ends after the test config block.
            if (handle.IsValid)
            {
                sb.AppendLine("");

                sb.AppendLine("PROBE INFO ==============");
                sb.AppendLine($"Model: {handle.Descriptor.Type.ToString()}");
                sb.AppendLine($"S/N: {handle.Descriptor.SerialNumber}");
                // The null-conditional leaves the value blank when the descriptor has no firmware
                // or hardware version.
                sb.AppendLine($"Firmware: {handle.Descriptor.FirmwareVersion?.ToString()}");
                sb.AppendLine($"Hardware: {handle.Descriptor.HardwareVersion?.ToString()}");
            }

            return sb.ToString();
        }
    }
}
