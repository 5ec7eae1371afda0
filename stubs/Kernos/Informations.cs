// Stand-in for the maker's Kernos measure file model (Ralsanex.Kernos), written from the program's callers.
using System;

namespace Ralsanex.Kernos.Optical
{
    /// <summary>
    /// Job identification of a measure.
    /// </summary>
    public class JobInformation : ICloneable
    {
        public string Id { get; set; }

        public string CompanyName { get; set; }

        public string CustomerName { get; set; }

        public object Clone() => MemberwiseClone();
    }

    /// <summary>
    /// Fiber identification of a measure.
    /// </summary>
    public class FiberInformation : ICloneable
    {
        public string Id { get; set; }

        public string LocationA { get; set; }

        public string LocationB { get; set; }

        public LocationsDirection LocationsDirection { get; set; }

        public object Clone() => MemberwiseClone();
    }

    /// <summary>
    /// Cable identification of a measure.
    /// </summary>
    public class CableInformation : ICloneable
    {
        public string Id { get; set; }

        public object Clone() => MemberwiseClone();
    }

    /// <summary>
    /// Location of a measure.
    /// </summary>
    public class LocationInformation : ICloneable
    {
        public string Name { get; set; }

        public object Clone() => MemberwiseClone();
    }

    /// <summary>
    /// Instrument that took a measure.
    /// </summary>
    public class UnitInformation : ICloneable
    {
        public string ModelName { get; set; }

        public string SerialNumber { get; set; }

        public object Clone() => MemberwiseClone();
    }

    /// <summary>
    /// Platform and probe that took a measure.
    /// </summary>
    public class UnitInformationProbe : UnitInformation
    {
        public string ProbeSerialNumber { get; set; }

        public string ProbeName { get; set; }

        public string ProbeFirmwareVersion { get; set; }
    }
}
