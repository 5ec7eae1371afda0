/*
 * Base for analysis providers that give the factory an optional accessor, a detector factory and a
 * single-fiber analysis facade.
 */
using Ralsanex.Fip.Models.Fip;
using System;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal abstract class PlatformAnalysisProvider : AnalysisProviderBase
    {
        public IMeasureAndImageAccessor MeasureAndImageAccessor { get; protected set; }
        public Func<IFiberDetectionFacade> FiberDetectionFacade { get; protected set; }
        public ISfAnalysisFacade SfAnalysisFacade { get; protected set; }
    }
}
