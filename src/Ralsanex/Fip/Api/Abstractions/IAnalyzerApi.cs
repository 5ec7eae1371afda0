/*
 * Analyzer contract covering test configs loaded from a file or built from an untyped setup
 * object, analysis of a captured measure, and dump-file creation for a connected handle.
 */
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Api.Abstractions
{
    public interface IAnalyzerApi
    {
        ITestConfig[] LoadTestConfigs(string testConfigFilePath);

        void AnalyzeMeasure(ICmaxMeasure captureMeasure, CaptureParameters captureParameters);

        ITestConfig CreaTestConfigFromAnalysisSetup(object analysisSetup);

        bool CreateDumpFile(FipHandle handle, IMeasureInfo measureInfo);
    }
}
