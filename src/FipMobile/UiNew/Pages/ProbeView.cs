/*
 * Probe view that pairs a live video view with a live video focus panel and adds a battery level
 * display to that panel, bound to the probe view model's battery property.
 */
using System;
using FipMobile.UiNew.LiveVideo;
using Xamarin.Forms;
using Label = Xamarin.Forms.Label;

namespace FipMobile.UiNew.Pages
{
    internal class ProbeView : FiberView<FiberLiveVideoView>
    {
        /// <summary>
        /// The cast picks the protected overload that takes the general FiberLiveVideoView.
        /// </summary>
        public ProbeView(ViewFactory viewFactory, SingleFiberLiveVideoView liveVideoView, Ralsanex.Fip.ViewModels.ViewModels.LiveVideo.ProbeViewModel viewModel) : this(viewFactory, (FiberLiveVideoView)liveVideoView, viewModel)
        {
        }

        protected ProbeView(ViewFactory viewFactory, FiberLiveVideoView liveVideoView, Ralsanex.Fip.ViewModels.ViewModels.LiveVideo.ProbeViewModel viewModel) :
            base(liveVideoView, viewFactory.GetView<Ui.Controls.LiveVideoFocusView>())
        {
            Init(viewFactory, viewModel);
        }

        protected ProbeView(ViewFactory viewFactory, FiberLiveVideoView liveVideoView,
            Ralsanex.Fip.ViewModels.ViewModels.LiveVideo.ProbeViewModel viewModel,
            double ratioContent, Func<RelativeLayout, double> imageWidthConstraint) :
            base(liveVideoView, viewFactory.GetView<Ui.Controls.LiveVideoFocusView>(), ratioContent, imageWidthConstraint)
        {
            Init(viewFactory, viewModel);
        }

        private void Init(ViewFactory viewFactory,
            Ralsanex.Fip.ViewModels.ViewModels.LiveVideo.ProbeViewModel viewModel)
        {
            var batteryLabel = viewFactory.GetView<Ui.Controls.BatteryLevelView>();
            batteryLabel.HeightRequest = 26;
            // Binding the battery view's BindingContext to the battery property path gives it that
            // property's value as its own context once this view's BindingContext is set below.
            batteryLabel.SetBinding(BindableObject.BindingContextProperty, Ralsanex.Fip.ViewModels.ViewModels.LiveVideo.ProbeViewModel.PropertyBattery);
            FocusLayout.Children.Add(batteryLabel);

            BindingContext = viewModel;
        }
    }
}
