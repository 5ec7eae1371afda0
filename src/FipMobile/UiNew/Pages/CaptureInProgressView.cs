/*
 * Progress screen for capture and analysis. Its progress label text is bound to the view model's
 * description, and the view model is the binding context.
 */
using FipApp.ViewModels;

namespace FipMobile.UiNew.Pages
{
    class CaptureInProgressView : RatioContentView
    {
        public CaptureInProgressView(CaptureInProgressViewModel viewModel) : base(new MyProgressView(), 1d, null, null)
        {
            BindingContext = viewModel;
        }

        private class MyProgressView : ProgressView
        {
            public MyProgressView() : base("")
            {
                ProgressLabel.SetBinding(Xamarin.Forms.Label.TextProperty, CaptureInProgressViewModel.PropertyDescription);
            }
        }
    }
}
