/*
 * Lays out a measurement image as a square pinned to the top-left of a RelativeLayout and keeps
 * its drawable in step with the bound FiberMeasureViewModel. SquareViewsSuperposedLayout gives
 * every added child the same square, so children stack on one another. FiberMeasureResultImage
 * follows BindingContext changes: it detaches from the old view model, attaches to the new one and
 * copies SelectedImage. After that it refreshes the image each time SelectedImage is reported
 * changed.
 */
using System.ComponentModel;
using FipMobile.ViewExtension;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
    public class SquareViewsSuperposedLayout : RelativeLayout
    {
        protected void AddChildren(View view)
        {
            // The side length is the parent's Width when IsPortraitMode() reports true and its
            // Height otherwise, and it is used for both width and height.
            Constraint WidthConstraint(RelativeLayout parent) => Constraint.RelativeToParent((parent) => parent.IsPortraitMode() ? parent.Width : parent.Height);

            Children.Add(view,
	            xConstraint: Constraint.Constant(0),
	            yConstraint: Constraint.Constant(0), 
	            widthConstraint: WidthConstraint(this), 
	            heightConstraint: WidthConstraint(this));
        }
    }

    public class FiberMeasureResultImage : SquareViewsSuperposedLayout
    {
        private readonly FiberImage _measureImage;
        private FiberMeasureViewModel _viewModel = null;

        public FiberMeasureResultImage()
        {
            // Touches pass through to the views below.
            InputTransparent = true;
            _measureImage = new FiberImage();
            AddChildren(_measureImage);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Setting the same context again leaves the subscription alone, so the handler is not
            // attached a second time.
            if (_viewModel == BindingContext) return;

            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            }

            // A context of another type counts as none and clears the image.
            _viewModel = BindingContext as FiberMeasureViewModel;

            if (_viewModel != null)
            {                
                _measureImage.Source = _viewModel.SelectedImage;
                _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            }
            else
            {
                _measureImage.Source = null;
            }
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FiberMeasureViewModel.SelectedImage))
            {
                SetSourceImage();
            }
        }

        private void SetSourceImage()
        {
            if (_viewModel != null)
            {
                _measureImage.Source = _viewModel.SelectedImage;
            }
            else
            {
                _measureImage.Source = null;
            }
        }

        internal void ToggleAnalysedImage()
        {
            // This only asks the view model to switch. The displayed drawable changes when the
            // view model then reports that SelectedImage changed.
            _viewModel?.ToggleImage();
        }
    }
}
