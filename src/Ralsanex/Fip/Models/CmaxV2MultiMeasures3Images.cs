// Stand-in for the maker's Kernos measure file model (its FIP measures), written from the program's callers.
using System;
using System.Collections.Generic;
using Ralsanex.Kernos.Optical;

namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// A multi-fiber measure made of three sensor images and the connector image, with one result a fiber.
    /// </summary>
    public class CmaxV2MultiMeasures3Images : Measure, ICmaxMeasureInformation, IDisposable
    {
        public CmaxV2MultiMeasures3Images()
        {
            // A new measure holds one default group.
            MeasuresInfo.Add(new MultiMeasureInfo("1"));
        }

        [Newtonsoft.Json.JsonIgnore]
        public AnalysisSetup AnalysisSetup
        {
            get => AnalysisSetupBase as AnalysisSetup;
            set => AnalysisSetupBase = value;
        }

        public AnalysisSetupBase AnalysisSetupBase { get; set; }

        public MFConnectorInfo MFConnectorInfo { get; set; } = new MFConnectorInfo();

        public List<MFImage> MFImages { get; set; } = new List<MFImage>();

        public List<FiberResult> FiberResults { get; set; } = new List<FiberResult>();

        public List<MultiMeasureInfo> MeasuresInfo { get; set; } = new List<MultiMeasureInfo>();

        public bool? GlobalResult { get; set; }

        public List<FipCustomIDConfiguration> FipCustomIDConfigurationList { get; set; } = new List<FipCustomIDConfiguration>();

        /// <summary>
        /// The index is 1-based and the result is not added to the list; two calls before an add
        /// give the same index.
        /// </summary>
        public FiberResult CreateNewFiberResult()
        {
            return new FiberResult { Index = FiberResults.Count + 1 };
        }

        public OpticalData AsOpticalData()
        {
            var data = new OpticalData();
            data.Measures.Add(this);
            return data;
        }

        public void Dispose()
        {
            // Only the fiber results are disposed.
            foreach (var fiberResult in FiberResults)
            {
                fiberResult.Dispose();
            }
        }
    }
}
