/*
 * Runs the native single-fiber analysis on a measure, using the setup from the test configuration.
 */
using Ralsanex.Fip.Api.TestConfigurations;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.TestConfiguration;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.SignalProcessing;
using Ralsanex.Mvvm;
using System;
using System.Reflection;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal class StandardAnalysisFacade : ISfAnalysisFacade
    {
        public void AnalyzeMeasure(CmaxV2Measure measure, ITestConfig testConfig)
        {
            var analysisSetup = testConfig.GetAnalysisSetup();
            // The measure gets a clone, so the analysis works on its own copy. The finally block
            // then copies the results back into the configuration's setup, even after a failure.
            measure.AnalysisSetup = (AnalysisSetup)analysisSetup.Clone();

            try
            {
                Analyze.Execute(ref measure);
                measure.AnalysisSoftwareVersion = typeof(Analyze).Assembly.GetName().Version.ToString();
            }
            catch (Exception ex)
            {
                Log.LogException(measure, ex);
                // On failure, the clone's result is replaced with a NativeAnalysisFailed marker.
                measure.AnalysisSetup.Result = new AnalysisResult() { AnalysisError = AnalysisError.NativeAnalysisFailed };
            }
            finally
            {
                AnalysisSetupConverter.RestoreFromAnalysis(analysisSetup, measure.AnalysisSetup);
            }
        }
    }
}
