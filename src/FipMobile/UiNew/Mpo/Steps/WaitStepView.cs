/*
 * Step view for a waiting step, showing a fixed wait image.
 */
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo.Steps
{
	public class WaitStepView : StepView
	{
		public WaitStepView(ProcessStepViewModel viewModel) : base(viewModel)
		{
			ContentSource = ImageSource.FromFile("Wait.png");
		}
	}
}
