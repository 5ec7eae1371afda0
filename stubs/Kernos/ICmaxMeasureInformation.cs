// Stand-in for the maker's Kernos measure file model (Ralsanex.Kernos), written from the program's callers.
using System.Collections.Generic;

namespace Ralsanex.Kernos.Optical
{
    /// <summary>
    /// A measure that carries the configuration of its custom identification fields.
    /// </summary>
    public interface ICmaxMeasureInformation
    {
        List<FipCustomIDConfiguration> FipCustomIDConfigurationList { get; }
    }
}
