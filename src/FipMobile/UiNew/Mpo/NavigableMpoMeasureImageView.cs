/*
 * Shows the measured image of the selected fiber inside the swipe container from
 * SwipableContentView. A quick result view and a hint overlay sit on top; the hint marks which
 * grid neighbours can be reached. The base class calls UpdateContent for the centre view and for
 * each transition view. This class binds the fiber at that index to the view's image, and only in
 * the centre case to the quick result view. A tap toggles the analysed image unless a swipe is
 * running. Size allocation makes the view square by sizing one side from the other, depending on
 * orientation.
 */
using System;
using System.ComponentModel;
using FipMobile.Utilities;
using FipMobile.ViewExtension;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
    public abstract class NavigableMpoMeasureImageView  : SwipableContentView, Pages.IActivableView
    {
        #region Fields

        private readonly FiberMeasureResultImage _mainImage;
        
        private readonly MpoResultQuickView _resultQuickView;

        private readonly DirectionHintView _directionsHintView;

        #endregion

        #region Properties

        public bool Activated { get; private set; }

        #endregion
        
        protected NavigableMpoMeasureImageView(SelectableMpoConnectorViewModel viewModel) : base(viewModel)
        {
            _mainImage = new FiberMeasureResultImage();
            _directionsHintView = new DirectionHintView();
            _resultQuickView = new MpoResultQuickView();

            MainContentView.Content = _mainImage;

            // Each cached transition view gets its own image so a neighbouring fiber can be shown
            // while the main image slides. UpdateContent later binds these images through its
            // FiberMeasureResultImage type check.
            foreach (var transitionContentView in TransitionContentCache)
            {
                transitionContentView.Value.Content = new FiberMeasureResultImage();
            }

            var imageTapRecognizer = new TapGestureRecognizer() {Command = new Command(OnTapGestureDetected)};
            GestureRecognizers.Add(imageTapRecognizer);
            BindingContext = viewModel;
            // The hint view spans the whole layout with proportional bounds. The quick view is
            // added last, so it draws above the hint and the images.
            Children.Add(_directionsHintView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            Children.Add(_resultQuickView);
        }

        /// <inheritdoc />
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // This block is skipped when the allocation is already square. So once the requests
            // below have taken effect, the next allocation does not call InvalidateMeasure again.
            if (Math.Abs(width - height) > double.Epsilon)
            {
                if (!this.IsPortraitMode())
                {
                    // In landscape, -1 clears the height requests and the width is pinned to the
                    // allocated height. For example, 1024x600 requests a width of 600.
                    HeightRequest = -1;
                    MinimumHeightRequest = -1;
                    MinimumWidthRequest = height;
                    WidthRequest = height;
                    Margin = new Thickness(0, 0, 0, 0);
                }
                else
                {
                    // In portrait, the height is pinned to the width. For example, 360x640
                    // requests a height of 360. On 4:3 screens, horizontal margins of 81 are added
                    // as well.
                    HeightRequest = width;
                    MinimumHeightRequest = width;
                    MinimumWidthRequest = -1;
                    WidthRequest = -1;

                    if (DeviceUtilities.GetScreenAspectRatio() == AspectRatio.FourThree)
                    {
                        Margin = new Thickness(81, 0);
                    }
                }

                InvalidateMeasure();
            }
        }

        #region Helper methods
        private void OnTapGestureDetected()
        {
            // Taps that arrive while a pan is moving the views are ignored, so a drag does not
            // also flip the image.
            if (!IsSwiping)
            {
                RefreshResultViewOverlay_Patch();
                _mainImage.ToggleAnalysedImage();
            }
        }

        private void RefreshResultViewOverlay_Patch()
        {
            // On Android up to SDK level M, the selected index change notification is raised again
            // before the image toggles.
            if (Ralsanex.Mvvm.RunningDevice.Current.OsVersion == Ralsanex.Mvvm.PlatformOS.Android &&
                global::Android.OS.Build.VERSION.SdkInt <= global::Android.OS.BuildVersionCodes.M)
            {
                ViewModel.RaiseSelectedIndexPropertyChanged(); //Android 5 specific bug (related to result view overlay not drawn when user starts with analysed image instead of fiber view -> same for android 6 after the some touches on the fiber image).
            }
        }

        /// <inheritdoc />
        protected override void UpdateContent(ContentView contentView, TransitionOrientation orientation, int sourceIndex, bool animate)
        {

            // Out-of-range indices, such as a negative neighbour index at a grid edge, leave the
            // view's previous binding unchanged.
            if (sourceIndex < 0 || sourceIndex >= ViewModel.Fibers.Count)
            {
                return;
            }

            // The hint is recomputed on every content update because the selected index may have
            // moved to another grid cell.
            SetEnabledOrienationsHint();

            var fiber = ViewModel.Fibers[sourceIndex];
            if (contentView.Content is FiberMeasureResultImage imageToChange)
            {
                imageToChange.BindingContext = fiber;
            }

            if (orientation == TransitionOrientation.Center)
            {
                // Only the centre update drives the quick result view, so neighbour updates never
                // replace the data shown for the selected fiber.
                _resultQuickView.BindingContext = fiber;
            }
        }

        /// <summary>
        /// Clearing both bindings blanks the main image and the quick view. The next UpdateContent
        /// for the centre rebinds both, because the main content view holds the main image.
        /// </summary>
        protected void InvalidateMainContent()
        {
            _mainImage.BindingContext = null;
            _resultQuickView.BindingContext = null;
        }

        private void SetEnabledOrienationsHint()
        {
            if (ViewModel.Cols <= 0)
            {
                return;
            }

            // The grid is row-major. For example, with Cols 4 and SelectedIndex 6, col is 2 and
            // row is 1. That enables Left, Right and Top, and Bottom only when Rows is greater
            // than 2.
            var col = ViewModel.SelectedIndex % ViewModel.Cols;
            var row = ViewModel.SelectedIndex / ViewModel.Cols;

            // The flags start empty and are combined with bitwise OR, so any mix of the four sides
            // can be shown.
            var orientation = TransitionOrientation.None;

            if (col > 0)
            {
                orientation |= TransitionOrientation.Left;
            }

            if (col < ViewModel.Cols - 1)
            {
                orientation |= TransitionOrientation.Right;
            }

            if (row > 0)
            {
                orientation |= TransitionOrientation.Top;
            }

            if (row < ViewModel.Rows - 1)
            {
                orientation |= TransitionOrientation.Bottom;
            }
            
            _directionsHintView.EnabledOrientations = orientation;
        }
        #endregion

        protected override void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //SwipableContent handles all events, we use it only for sensitive cell hints
            base.ViewModelOnPropertyChanged(sender, e);
            // A column count change remaps every index to a new row and column, so the hint is
            // refreshed here as well as by the refresh the base handler schedules.
            if (e.PropertyName == "Cols")
            {
                SetEnabledOrienationsHint();
            }
        }

        #region Implementation of IActivableView.
        /// <summary>
        /// Activation only records state in Activated; this class does not read it.
        /// </summary>
        public void Activate()
        {
            Activated = true;
        }

        public void Deactivate()
        {
            Activated = false;
        }
        #endregion
    }
}
