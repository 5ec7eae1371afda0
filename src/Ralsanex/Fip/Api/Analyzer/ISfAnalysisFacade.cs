/*
 * Single entry point that analyzes a measure against a test config.
 */
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal interface ISfAnalysisFacade
    {
        void AnalyzeMeasure(CmaxV2Measure measure, ITestConfig testConfig);
    }
}
