// Stand-in for the maker's Kernos measure file model (its FIP measures), written from the program's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Kernos.Optical;

namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// A multi-fiber measure made of one single-fiber measure a fiber (micrometric connectors).
    /// </summary>
    public class CmaxV2MultiMeasures : OpticalData, IDisposable
    {
        public MFConnectorInfo Connector { get; set; } = new MFConnectorInfo();

        public List<MultiMeasureInfo> MeasuresInfo { get; set; } = new List<MultiMeasureInfo>();

        /// <summary>
        /// Adds the measure of a fiber with the fiber's identifier.
        /// </summary>
        public void AddMeasure(CmaxV2Measure measure, string identifier)
        {
            // Measures and MeasuresInfo stay paired by index. Adding to either list alone breaks
            // the pairing.
            Measures.Add(measure);
            MeasuresInfo.Add(new MultiMeasureInfo(identifier));
        }

        public void Dispose()
        {
            // Measures that are not disposable are skipped.
            foreach (var measure in Measures.OfType<IDisposable>())
            {
                measure.Dispose();
            }
        }
    }
}
