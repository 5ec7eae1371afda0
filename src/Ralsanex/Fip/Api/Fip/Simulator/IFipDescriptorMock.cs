/*
 * Gives read-only access to a SimulationConfig.Fip simulation configuration.
 */
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.Api.Fip.Simulator
{
    public interface IFipDescriptorMock
    {
        SimulationConfig.Fip SimulationConfig { get; }
    }
}
