/*
 * Single-fiber transceiver controller that keeps the single-fiber capture and differs only by
 * passing SingleFibreTransceiver as its connector type.
 */
namespace Ralsanex.Fip.ViewModels.Controllers
{
    using Ralsanex.Fip.Models;
    using Ralsanex.Fip.Models.Measures;
    using Ralsanex.Fip.ViewModels.Commands;
    using Ralsanex.Fip.ViewModels.Services;
    using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;

    public class TransProbeController : SfProbeController
    {
        public TransProbeController(CommandFactory commandFactory, IConnectionService connectionService, SampleSubject sampleSubject, IMeasureInfo measureInfo)
            : base(ConnectorType.SingleFibreTransceiver, commandFactory, connectionService, sampleSubject, measureInfo)
        {
        }
    }
}
