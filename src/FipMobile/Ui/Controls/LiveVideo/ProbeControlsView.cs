/*
 * Builds the collapsible probe controls drawer. The outer vertical stack holds a translucent black
 * panel, shown while DisplayProbeControls is true, and a down arrow, shown only while it is false.
 * Together they swap as a single toggle. The panel holds four three-state switches for auto
 * center, auto focus, auto capture and auto analysis. After them come the analysis configuration
 * button, the brightness section and an up arrow, in the order they are added. Each switch and the
 * brightness view take their binding context from a ProbeViewModel property. The arrows and the
 * configuration button inherit this view's context.
 */
using System.Collections.Generic;
using FipMobile.Ui.Utilities;
using FipMobile.UiNew.Pages;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls.LiveVideo
{
    internal class ProbeControlsView : StackLayout
    {
        /// <summary>
        /// Public so that other layouts can size themselves to match this panel.
        /// </summary>
        public const int ControlsSpacing = 5;
        public const int ControlHeightRequest = 50;
        private const int ControlsPadding = 8;

        private readonly StackLayout _probeControls;
        private readonly ProbeControlsArrowView _externalArrowButton;
        private readonly ProbeControlsArrowView _internalArrowButton;
        private readonly ProbeControlView _autoCenter;
        private readonly ProbeControlView _autoFocus;
        private readonly ProbeControlView _autoCapture;
        private readonly ProbeControlView _autoAnalysis;
        private readonly Button _openAnalysisConfigurationpPage;
        private readonly BrightnessView _brightnessView;

        public ProbeControlsView(ViewFactory viewFactory, CommandFactory commandFactory)
        {
            // Sets the transform anchor at the top edge, so scale or rotation pivots there.
            AnchorY = 0;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            Orientation = StackOrientation.Vertical;

            _probeControls =
                new StackLayout
                {
                    BackgroundColor = Color.Black,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Padding = ControlsPadding,
                    Spacing = ControlsSpacing
                };
            // Black starts fully opaque, so multiplying its alpha by 0.7 gives 70 percent opacity.
            _probeControls.BackgroundColor = _probeControls.BackgroundColor.MultiplyAlpha(0.7);

            // The panel binds to its inherited ProbeViewModel, so collapsing the drawer hides
            // every control inside it.
            _probeControls.SetBinding(IsVisibleProperty, ProbeViewModel.PropertyDisplayProbeControls);
            Children.Add(_probeControls);

            // No explicit binding context, so the arrow inherits the ProbeViewModel and gets its
            // toggle command from it.
            _externalArrowButton = viewFactory.GetView<ProbeControlsDownArrowView>();
            _externalArrowButton.SetBinding(IsVisibleProperty, ProbeViewModel.PropertyDisplayProbeControls,
                converter: new InverseBoolConverter());
            Children.Add(_externalArrowButton);

            // AddNewSwitchProbeControl appends to the panel, so the order of these calls is the
            // top-to-bottom order on screen.
            _autoCenter =
                AddNewSwitchProbeControl("autoCenterDisabled.png", "autoCenterOff.png", "autoCenterOn.png");
            _autoCenter.SetBinding(BindingContextProperty, ProbeViewModel.PropertyAutoCenterCommand);

            _autoFocus =
                AddNewSwitchProbeControl("autoFocusDisabled.png", "autoFocusOff.png", "autoFocusOn.png");
            _autoFocus.SetBinding(BindingContextProperty, ProbeViewModel.PropertyAutoFocusCommands);

            _autoCapture =
                AddNewSwitchProbeControl("autoCaptureDisabled.png", "autoCaptureOff.png", "autoCaptureOn.png");
            _autoCapture.SetBinding(BindingContextProperty, ProbeViewModel.PropertyAutoCaptureCommand);

            _autoAnalysis =
                AddNewSwitchProbeControl("autoAnalysisDisabled.png", "autoAnalysisOff.png", "autoAnalysisOn.png");
            _autoAnalysis.SetBinding(BindingContextProperty, ProbeViewModel.PropertyAutoAnalysisCommand);

            _openAnalysisConfigurationpPage = viewFactory.GetView<OpenAnalysisConfigurationButton>();
            _probeControls.Children.Add(_openAnalysisConfigurationpPage);

            _brightnessView = viewFactory.GetView<BrightnessView>();
            _brightnessView.SetBinding(BindingContextProperty, ProbeViewModel.PropertyBrightness);
            _probeControls.Children.Add(_brightnessView);

            _internalArrowButton = viewFactory.GetView<ProbeControlsUpArrowView>();
            // The extra margin separates the closing arrow from the brightness controls above it.
            _internalArrowButton.Margin = new Thickness(0, 10, 0, 5);
            _internalArrowButton.SetBinding(IsVisibleProperty, ProbeViewModel.PropertyDisplayProbeControls);
            _probeControls.Children.Add(_internalArrowButton);
        }

        /// <summary>
        /// Has a side effect: adds the new control to _probeControls as well as returning it for
        /// binding.
        /// </summary>
        private ProbeControlView AddNewSwitchProbeControl(string disabledImage, string offImage, string onImage)
        {
            // Keys 0, 1 and 2 map to disabled, off and on, the same scheme that BrightnessView
            // uses.
            var openCloseImages = new Dictionary<int, string>
            {
                {0, disabledImage},
                {1, offImage},
                {2, onImage},
            };

            var newControl = new ProbeControlView(openCloseImages, ControlHeightRequest);
            _probeControls.Children.Add(newControl);
            return newControl;
        }
    }
}
