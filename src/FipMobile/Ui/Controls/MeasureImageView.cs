/*
 * A box view that shows the current image of a TestDisplayViewModel and toggles it when clicked.
 * The Image property is computed from the view model on every read and is never stored. Observers
 * therefore learn about changes only through the OnPropertyChanged calls made when the context
 * changes or when the view model reports a new CurrentImage.
 */
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.ViewModels.ViewModels.Tests;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls
{
    internal class MeasureImageView : BoxView, IZoomableImage
    {
        /// <summary>
        /// Declared so that the property has a bindable name for change notifications; the Image
        /// getter itself does not call GetValue.
        /// </summary>
        public static readonly BindableProperty ImageProperty = BindableProperty.CreateAttached(nameof(Image), typeof(DrawingImage), typeof(MeasureImageView), null);

        private TestDisplayViewModel _viewModel;

        public MeasureImageView()
        {
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var viewModel = BindingContext as TestDisplayViewModel;

            // Returning early when the context is the same view model keeps the handler from being
            // attached twice.
            if (viewModel == _viewModel) return;

            if (_viewModel != null)
                _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;

            _viewModel = viewModel;

            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
                // Makes observers re-read Image straight away for the newly attached view model.
                OnPropertyChanged(ImageProperty.PropertyName);
            }
        }

        private void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TestDisplayViewModel.PropertyCurrentImage)
                OnPropertyChanged(ImageProperty.PropertyName);
        }

        public DrawingImage Image
        {
            get
            {
                if (_viewModel == null)
                    return null;
                // Converts on each read, so every read produces a fresh conversion.
                return _viewModel.CurrentImage.ToDrawingImage();
            }
        }

        /// <summary>
        /// Toggles the view model's current image; the PropertyCurrentImage event that follows then
        /// refreshes Image.
        /// </summary>
        public void ImageClick()
        {
            _viewModel.ToggleCurrentImage();
        }
    }
}
