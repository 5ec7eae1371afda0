/*
 * Wraps one MPO fiber for display. State, results and images are passed straight through from the
 * model fiber. Model change events set IsDirty and re-raise the matching property names.
 * MpoConnectorViewModel.RefreshDirtyFibers reads and clears IsDirty to decide whether to redraw.
 * SelectedImage prefers the analysed result image over the raw capture, and ToggleImage switches
 * between the two.
 */
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.Mpo
{
    public class FiberMeasureViewModel : BaseViewModel
    {
        public const string PropertyState = "State";
        public const string PropertyInspectionResult = "InspectionResult";
        public const string PropertyContinuityResult = "ContinuityResult";
        public const string PropertySelectedImage = "SelectedImage";

        private readonly MpoFiber _fiber;
        private ICmaxDrawable _selectedImage;

        public FiberMeasureViewModel(MpoFiber fiber)
        {
            _fiber = fiber;
            // The image is chosen before subscribing, so the initial value comes from the fiber as
            // it is at construction.
            RefreshSelectedImage();

            _fiber.PropertyChanged += FiberOnPropertyChanged;
        }

        /// <summary>
        /// Set here on any tracked fiber change, and reset to false by the owning connector view
        /// model after it has counted the dirty fibers.
        /// </summary>
        public bool IsDirty { get; set; }

        public int FiberNumber { get { return _fiber.FiberNumber; } }

        public FiberState State { get { return _fiber.State; } }

        public InspectionResult InspectionResult { get { return _fiber.InspectionResult; } }

        public bool InAnalysis { get { return _fiber.InAnalysis; } }

        public bool? GlobalFiberResult { get { return _fiber.GlobalFiberResult; } }

        public Continuity ContinuityResult
        {
            get { return _fiber.ContinuityResult; }
        }

        public ICmaxDrawable SelectedImage
        {
            get { return _selectedImage; }
            private set { ChangeProperty(PropertySelectedImage, value, ref _selectedImage); }
        }

        /// <summary>
        /// The result image wins whenever it exists, so once analysis produces one the view
        /// switches to it without user action.
        /// </summary>
        private void RefreshSelectedImage()
        {
            if (_fiber.ImageResult != null)
                SelectedImage = _fiber.ImageResult;
            else
                SelectedImage = _fiber.ImageCapture;
        }

        public void ToggleImage()
        {
            // From the capture, switch to the result only if one exists. From any other image,
            // return to the capture. With no result image, toggling keeps showing the capture.
            if (_fiber.ImageCapture == SelectedImage)
            {
                if (_fiber.ImageResult != null)
                    SelectedImage = _fiber.ImageResult;
            }
            else
                SelectedImage = _fiber.ImageCapture;
        }

        private void FiberOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MpoFiber.PropertyState)
            {
                IsDirty = true;
                OnPropertyChanged(PropertyState);
            }
            else if (e.PropertyName == MpoFiber.PropertyInspectionResult)
            {
                IsDirty = true;
                OnPropertyChanged(PropertyInspectionResult);
            }
            else if (e.PropertyName == MpoFiber.PropertyContinuityResult)
            {
                IsDirty = true;
                OnPropertyChanged(PropertyContinuityResult);
            }
            else if (e.PropertyName == MpoFiber.PropertyImageCapture || e.PropertyName == MpoFiber.PropertyImageResult)
            {
                // Image changes reselect the displayed image instead of re-raising the model's
                // property names; only SelectedImage is notified.
                IsDirty = true;
                RefreshSelectedImage();
            }
        }
    }
}
