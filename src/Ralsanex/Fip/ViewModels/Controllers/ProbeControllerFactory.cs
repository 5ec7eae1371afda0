/*
 * Resolves a requested probe controller type from the dependency container handed to the base
 * Factory.
 */
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Controllers
{
	public class ProbeControllerFactory : Factory
	{
		public ProbeControllerFactory(IIoc kernel) : base(kernel)
		{
		}

		public TController GetProbeController<TController>() where TController : ProbeControllerBase
		{
			return Kernel.Get<TController>();
		}
	}
}
