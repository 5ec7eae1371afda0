/*
 * Base view for a process step. It holds a single image and binds StepStatus to the view model's
 * StepStatus. It also attaches ActiveAnimationBehavior, which reacts to that status by pulsing the
 * background while the step is active.
 */
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo.Steps
{
	public abstract class StepView : ContentView
	{
	    public static readonly BindableProperty StepStatusProperty = BindableProperty.Create(nameof(StepStatus), typeof(ProcessStepStatus), typeof(StepView), default(ProcessStepStatus));

		public ProcessStepStatus StepStatus
		{
			get => (ProcessStepStatus) GetValue(StepStatusProperty);
			set => SetValue(StepStatusProperty, value);
		}

		public bool IsActive => StepStatus == ProcessStepStatus.Active;

		public ImageSource ContentSource
		{
			get => ContentImage.Source;
			set => ContentImage.Source = value;
		}

		protected Image ContentImage { get; private set; }

		protected StepView(ProcessStepViewModel viewModel)
		{
			ContentImage = new Image();
			base.Content = ContentImage;

			HorizontalOptions = LayoutOptions.FillAndExpand;
			VerticalOptions = LayoutOptions.FillAndExpand;
			Padding = new Thickness(5);

			// Set before the behaviour is added on the next lines, so transparent is the colour
			// the behaviour captures and restores.
			BackgroundColor = Color.Transparent;

			SetBinding(StepStatusProperty, new Binding(nameof(ProcessStepViewModel.StepStatus)));

			Behaviors.Add(new ActiveAnimationBehavior());

			// The binding is declared first; the status value flows in once this context is
			// assigned.
			BindingContext = viewModel;
		}
	}
}
