/*
 * Base for the disconnected screen. The view model's detection starts on construction and on each
 * activation, and stops on deactivation. Visibility follows the same states, and Activated records
 * the state ApplicationPage checks before calling again.
 */
using Ralsanex.Fip.ViewModels.ViewModels.Connection;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    abstract class DisconnectedView : ContentView, IActivableView
    {
        protected readonly DisconnectedViewModel ViewModel;

        protected DisconnectedView(DisconnectedViewModel viewModel)
        {
            BindingContext = viewModel;
            ViewModel = viewModel;

            // Detection already runs before the first Activate call.
            ViewModel.StartDetection();
        }

        public bool Activated { get; private set; }


        public virtual void Activate()
        {
            Activated = true;

            ViewModel.StartDetection();
            
            IsVisible = true;
        }

        public virtual void Deactivate()
        {
            Activated = false;

            ViewModel.StopDetection();

            IsVisible = false;
        }
    }
}
