/*
 * Drawer arrows that open or close the probe controls panel when tapped or swiped. The two
 * concrete subclasses fix only the image and the direction. The base class takes the toggle
 * command from a ProbeViewModel binding context, and both gestures go through Toggle. Toggle
 * ignores a second call within 200 ms, so a swipe that also fires a tap toggles only once. Dispose
 * detaches both gesture handlers.
 */
using System;
using System.Windows.Input;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls.LiveVideo
{
    /// <summary>
    /// Direction true: an upward swipe or a tap toggles the panel.
    /// </summary>
    internal class ProbeControlsUpArrowView : ProbeControlsArrowView
    {
        public ProbeControlsUpArrowView() : base("drawerUp.png", true)
        {
        }
    }

    /// <summary>
    /// Direction false: a downward swipe or a tap toggles the panel.
    /// </summary>
    internal class ProbeControlsDownArrowView : ProbeControlsArrowView
    {
        public ProbeControlsDownArrowView() : base("drawerDown.png", false)
        {
        }
    }

    internal abstract class ProbeControlsArrowView : Image, IDisposable
    {
        private ICommand _toggleCommand;
        /// <summary>
        /// Swipe accumulators; Started resets them to 0 and Running adds to them.
        /// </summary>
        private double _swipeX = 0;
        private double _swipeY = 0;
        private readonly bool _up;

        private readonly PanGestureRecognizer _panGestureRecognizer =
            new PanGestureRecognizer {TouchPoints = 1};

        private readonly TapGestureRecognizer _tapGesture = new TapGestureRecognizer {NumberOfTapsRequired = 1};
        /// <summary>
        /// Environment.TickCount of the last accepted toggle, in milliseconds.
        /// </summary>
        private int _lastToggleTick;

        protected ProbeControlsArrowView(string imageFile, bool up)
        {
            Source = imageFile;
            _up = up;

            _tapGesture.Tapped += TapGestureOnTapped;
            _panGestureRecognizer.PanUpdated += ChangeTestGestureRecognizerOnPanUpdated;
            GestureRecognizers.Add(_tapGesture);
            GestureRecognizers.Add(_panGestureRecognizer);
        }

        public void Dispose()
        {
            _tapGesture.Tapped -= TapGestureOnTapped;
            _panGestureRecognizer.PanUpdated -= ChangeTestGestureRecognizerOnPanUpdated;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var viewModel = BindingContext as ProbeViewModel;

            // Any other context clears the command, so gestures then do nothing.
            if (viewModel == null)
            {
                _toggleCommand = null;
                return;
            }

            _toggleCommand = viewModel.ToogleDisplayProbeControlsCommand;
        }

        private void ChangeTestGestureRecognizerOnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    _swipeX = 0;
                    _swipeY = 0;
                    break;
                case GestureStatus.Running:
                    // Adds each Running event's cumulative offset to the sums, rather than
                    // replacing the stored value with it.
                    _swipeX += e.TotalX;
                    _swipeY += e.TotalY;
                    break;
                case GestureStatus.Completed:
                    var absoluteY = Math.Abs(_swipeY);
                    // Only mostly vertical swipes of at least 20 count. Example: Y of -30 with X
                    // of 10 passes, and on the up arrow it toggles; Y of 15 is ignored.
                    if (absoluteY < Math.Abs(_swipeX) || absoluteY < 20)
                        return;
                    if (_swipeY > 0 && !_up)
                        Toggle();
                    else if (_swipeY < 0 && _up)
                        Toggle();
                    break;
            }
        }

        private void TapGestureOnTapped(object sender, EventArgs eventArgs)
        {
            Toggle();
        }

        private void Toggle()
        {
            var newTick = Environment.TickCount;
            // Math.Abs also handles the tick counter wrapping to negative values. Example: a last
            // toggle at 1000 and a new one at 1150 is dropped, while one at 1250 runs.
            if (Math.Abs(newTick - _lastToggleTick) < 200)
                return;
            // Updated only when the toggle is accepted, so repeated rapid calls do not keep
            // pushing the window forward.
            _lastToggleTick = newTick;

            if (_toggleCommand != null)
            {
                _toggleCommand.Execute(null);
            }
        }
    }
}
