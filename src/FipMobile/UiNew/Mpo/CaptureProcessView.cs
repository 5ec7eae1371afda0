/*
 * Builds a horizontal row holding one StepViewFactory view per step that is visible at
 * construction, in step order. Visibility is read only here, so later changes neither add nor
 * remove views.
 */
using FipMobile.UiNew.Mpo.Steps;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
	class CaptureProcessView : StackLayout
	{
		public CaptureProcessView(MpoCaptureProcessViewModel viewModel, StepViewFactory stepViewFactory)
		{
			Orientation = StackOrientation.Vertical;
			Spacing = 1;

			var stepsSection = new StackLayout {Orientation = StackOrientation.Horizontal};
			foreach (var step in viewModel.Steps)
			{
				if (!step.IsVisible) continue;
				stepsSection.Children.Add(stepViewFactory.Get(step));
			}

			Children.Add(stepsSection);

			// Step views without their own binding context inherit the view model through this.
			BindingContext = viewModel;
		}
	}
}
