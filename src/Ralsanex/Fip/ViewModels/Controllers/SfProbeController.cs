/*
 * Single-fiber probe controller. The public constructor fixes the connector to SingleFiber, while
 * the protected one lets subclasses pass their own connector type to the base. Capture ignores
 * whether the probe button triggered it and delegates to the base capture with default parameters.
 */
namespace Ralsanex.Fip.ViewModels.Controllers
{
    using Ralsanex.Fip.Models;
    using Ralsanex.Fip.Models.Fip;
    using Ralsanex.Fip.Models.Measures;
    using Ralsanex.Fip.ViewModels.Commands;
    using Ralsanex.Fip.ViewModels.Services;
    using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;

    public class SfProbeController : ProbeControllerBase
    {
        public SfProbeController(CommandFactory commandFactory, IConnectionService connectionService, SampleSubject sampleSubject, IMeasureInfo measureInfo)
            : this(ConnectorType.SingleFiber, commandFactory, connectionService, sampleSubject, measureInfo)
        {
        }

        protected SfProbeController(ConnectorType connector, CommandFactory commandFactory, IConnectionService connectionService, SampleSubject sampleSubject,
            IMeasureInfo measureInfo)
            : base(connector, commandFactory, connectionService, sampleSubject, measureInfo)
        {
        }

        public override bool Capture(bool fromProbeButton)
        {
            return this.Capture(new CaptureParameters());
        }
    }
}
