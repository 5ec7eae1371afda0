// Stand-in for the maker's Kernos measure file model (Ralsanex.Kernos), written from the program's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralsanex.Kernos.Optical
{
    /// <summary>
    /// One measure of a measure file, with its identification.
    /// </summary>
    public abstract class Measure
    {
        public JobInformation JobInformation { get; set; }

        public FiberInformation FiberInformation { get; set; }

        public CableInformation CableInformation { get; set; }

        public LocationInformation LocationInformation { get; set; }

        public UnitInformationProbe UnitInformationProbe { get; set; }

        public string OperatorA { get; set; }

        public string OperatorB { get; set; }

        public string Comment { get; set; }

        public string ConnectorId { get; set; }

        public string Frame { get; set; }

        public DateTime DateTime { get; set; } = DateTime.Now;

        public DateTime AnalysisDate { get; set; }

        public string AnalysisSoftwareVersion { get; set; }

        public GeoCoordinate GeoPosition { get; set; }

        public List<FipCustomID> FipCustomIDList { get; set; } = new List<FipCustomID>();

        /// <summary>
        /// Gives another measure the custom identification fields of this one.
        /// </summary>
        public void SynchronizeCustomIDCollections(Measure other)
        {
            if (other == null || ReferenceEquals(other, this))
            {
                return;
            }

            other.FipCustomIDList = FipCustomIDList
                .Select(x => new FipCustomID { OriginalField = x.OriginalField, Name = x.Name, Value = x.Value, Level = x.Level })
                .ToList();
        }

        /// <summary>
        /// Copies the identification of this measure, deep for its information objects.
        /// </summary>
        protected void CopyIdentificationTo(Measure copy)
        {
            copy.JobInformation = (JobInformation)JobInformation?.Clone();
            copy.FiberInformation = (FiberInformation)FiberInformation?.Clone();
            copy.CableInformation = (CableInformation)CableInformation?.Clone();
            copy.LocationInformation = (LocationInformation)LocationInformation?.Clone();
            copy.UnitInformationProbe = (UnitInformationProbe)UnitInformationProbe?.Clone();
            SynchronizeCustomIDCollections(copy);
        }
    }

    /// <summary>
    /// A power meter measure.
    /// </summary>
    public class PMMeasure : Measure
    {
        public UnitInformation UnitA { get; set; }

        public double Power { get; set; }

        public double Wavelength { get; set; }
    }

    /// <summary>
    /// The power meter measures of a measure file.
    /// </summary>
    public class PMMeasureCollection : List<PMMeasure>
    {
    }
}
