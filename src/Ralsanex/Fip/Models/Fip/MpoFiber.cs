/*
 * Holds the state of one fiber in a multi-fiber inspection: its position, focus, magnification,
 * inspection and continuity results, and its capture and result images. The object owns the
 * disposable images and measure object, so replacing one disposes the previous instance, and Reset
 * or Dispose releases all of them. GlobalFiberResult combines the inspection and continuity
 * results into a single verdict.
 */
using System;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Models.Results;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Fip
{
    public class MpoFiber : NotifierObject
    {
        private FiberState _state;
        private InspectionResult _inspectionResult;
        private Continuity _continuityResult;
        private IDisposable _cmaxV2Measure;
        private ICmaxDrawable _imageCapture;
        private ICmaxDrawable _imageResult;

        public static string PropertyImageCapture = "ImageCapture";
        public static string PropertyImageResult = "ImageResult";
        public static string PropertyState = "State";
        public static string PropertyInspectionResult = "InspectionResult";
        public static string PropertyContinuityResult = "ContinuityResult";

        public int FiberNumber { get; set; }
        public int FiberLine { get; set; }
        public int PositionX { get; set; }
        public int PositionY { get; set; }
        public int FullSensorImageIndex { get; set; }
        public string Identifier { get; set; }
        public int FocusLevel { get; set; }
        public FocusLikeliness FocusQuality { get; set; }
        public Magnification Magnification { get; set; }

        /// <summary>
        /// Assigning a new value disposes the previous one, so the caller hands ownership over and
        /// must not use the old instance afterwards.
        /// </summary>
        public IDisposable CmaxV2Measure
        {
            get { return _cmaxV2Measure; }
            set
            {
                if (_cmaxV2Measure != null)
                {
                    _cmaxV2Measure.Dispose();
                }
                _cmaxV2Measure = value;
            }
        }

        /// <summary>
        /// This is recomputed on every read and has no change notification of its own.
        /// </summary>
        public bool? GlobalFiberResult { get { return CalculateGlobalFiberResult(); } }

        public MpoFiber()
        {
            State = FiberState.None;
            InspectionResult = InspectionResult.None;
            ContinuityResult = Continuity.NoInformation;
        }

        /// <summary>
        /// Reset runs after base disposal and releases the images and measure through their
        /// setters.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Reset();
        }

        public FiberState State
        {
            get { return _state; }
            set { ChangeProperty(PropertyState, value, ref _state); }
        }

        public InspectionResult InspectionResult
        {
            get { return _inspectionResult; }
            set { ChangeProperty(PropertyInspectionResult, value, ref _inspectionResult); }
        }

        public Continuity ContinuityResult
        {
            get { return _continuityResult; }
            set { ChangeProperty(PropertyContinuityResult, value, ref _continuityResult); }
        }

        public ICmaxDrawable ImageCapture
        {
            get { return _imageCapture; }
            set { ChangeImage(PropertyImageCapture, value, ref _imageCapture); }
        }

        public ICmaxDrawable ImageResult
        {
            get { return _imageResult; }
            set { ChangeImage(PropertyImageResult, value, ref _imageResult); }
        }

        /// <summary>
        /// The previous image is disposed only when ChangeProperty reports an actual change, so
        /// assigning the same image again leaves it alive.
        /// </summary>
        private void ChangeImage(string propertyName, ICmaxDrawable newImage, ref ICmaxDrawable image)
        {
            var previousImage = image;

            if (!ChangeProperty(propertyName, newImage, ref image))
            {
                return;
            }

            if (previousImage != null)
            {
                previousImage.Dispose();
            }
        }

        public MeasureResult MeasureResult { get; set; }
        public int? AssociatedFiberNumber { get; set; }
        public bool InAnalysis { get; set; }

        /// <summary>
        /// Setting the images and measure to null disposes them through their setters. Position,
        /// fiber numbers, MeasureResult and InAnalysis are left unchanged.
        /// </summary>
        public void Reset()
        {
            ImageCapture = null;
            ImageResult = null;
            CmaxV2Measure = null;
            State = FiberState.None;
            InspectionResult = InspectionResult.None;
            ContinuityResult = Continuity.NoInformation;
        }

        /// <summary>
        /// The result is null when neither result is known. If inspection is None or Error,
        /// continuity alone decides. If continuity has no information, inspection alone decides.
        /// Otherwise both must pass. Examples: Error with continuity Pass gives true, and Pass with
        /// continuity Fail gives false.
        /// </summary>
        private bool? CalculateGlobalFiberResult()
        {
            var hasContinuityResult = ContinuityResult != Continuity.NoInformation;

            if (InspectionResult == InspectionResult.None ||
                     InspectionResult == InspectionResult.Error)
            {
                if (!hasContinuityResult)
                {
                    return null;
                }

                return ContinuityResult == Continuity.Pass;
            }

            if (!hasContinuityResult)
            {
                return InspectionResult == InspectionResult.Pass;
            }

            return InspectionResult == InspectionResult.Pass && ContinuityResult == Continuity.Pass;
        }
    }
}
