/*
 * Step view whose image is picked from the view model's capture index. Tapping it runs the view
 * model's activate command.
 */
using System;
using System.Windows.Input;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo.Steps
{
	public class CaptureStepView : StepView
	{
	    private readonly TapGestureRecognizer _tapGestureRecognizer;
        private readonly ICommand _activateCommand;

		public CaptureStepView(ProcessStepViewModel viewModel) : base(viewModel)
		{
		    ContentSource = SourceForCaptureIndex(viewModel.CaptureIndex);

            _activateCommand = viewModel.ActivateCommand;
            // The recognizer runs the same command instance that the view model exposes, with no
            // parameter.
            _tapGestureRecognizer = new TapGestureRecognizer {Command = _activateCommand};

            GestureRecognizers.Add(_tapGestureRecognizer);
		}

        private ImageSource SourceForCaptureIndex(int? captureIndex)
        {
            // A missing index leaves the image empty. Indexes 0, 1 and 2 select the left, middle
            // and right selector images. Any other value throws here, which fails the constructor.
            if (!captureIndex.HasValue) { return null; }

            switch (captureIndex.Value)
            {
                case 0:
                    return ImageSource.FromFile("MPO_Selector_Left.png");
                case 1:
                    return ImageSource.FromFile("MPO_Selector_Middle.png");
                case 2:
                    return ImageSource.FromFile("MPO_Selector_Right.png");
                default:
                    throw new ArgumentOutOfRangeException(nameof(captureIndex), captureIndex.Value, null);
            }
        }
	}
}
