using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Ralsanex.Mvvm;

namespace FipMobile.UiNew.Mpo.Steps
{
	class StepViewFactory : Factory
	{
		public StepViewFactory(IIoc kernel) : base(kernel)
		{ }

		/// <summary>
		/// Waiting view models get the wait view. Every other one gets the capture view, which
		/// needs a CaptureIndex of null or 0 to 2.
		/// </summary>
		public StepView Get(ProcessStepViewModel viewModel)
		{
			// at the moment there is only 2 concrete type
			if (viewModel.IsWaiting)
				return new WaitStepView(viewModel);
			
			return new CaptureStepView(viewModel);
		}
	}
}
