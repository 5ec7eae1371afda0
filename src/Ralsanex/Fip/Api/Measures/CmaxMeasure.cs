/*
 * Single-fiber measure that reads its optical data from fiber 0 of the connector. It keeps the
 * measure object taken from that data and disposes it before the base measure's own cleanup.
 */
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Kernos.Optical;

namespace Ralsanex.Fip.Api.Measures
{
    internal class CmaxMeasure : CmaxMeasureAppModel
    {
        public OpticalData Data { get; private set; }
        private CmaxV2Measure _originalMeasure;

        #region Constructor

        public CmaxMeasure(MeasureInfoBase measureInfo) : this(measureInfo, GetData(measureInfo)) { }

        private static OpticalData GetData(MeasureInfoBase measureInfo) 
            => (measureInfo.Connector.Fibers.GetFiber(0).CmaxV2Measure as CmaxV2Measure).AsOpticalData();

        /// <summary>
        /// Passes true as the already-saved flag to the base constructor.
        /// </summary>
        public CmaxMeasure(MeasureInfoBase measureInfo, OpticalData data) : base(measureInfo, true)
        {
            Data = data;
            _originalMeasure = Data.GetMeasure();
        }
        #endregion

        #region Overrides

        public override void Dispose()
        {
            if (_originalMeasure != null)
            {
                _originalMeasure.Dispose();
                _originalMeasure = null;
            }

            base.Dispose();
        }

        public override byte[] GetPreviewDrawableBytes()
        {
            // Prefers the analysed result image over the raw capture, and returns null when no
            // fiber is selected or it has neither image.
            var fiber = MeasureInfo.Connector.GetSelectedFiber();
            if (fiber == null)
                return null;
            var drawable = fiber.ImageResult ?? fiber.ImageCapture;
            if (drawable == null)
                return null;

            return drawable.ToDrawingImage().GetBytes();
        }

        /// <summary>
        /// False when there is no data; otherwise the data is asked whether it holds a power meter
        /// measure.
        /// </summary>
        public override bool HasOpmMeasure => Data != null && Data.HasPowerMeterMeasure();

        public override bool HasOriginalMeasure => _originalMeasure != null;
        #endregion
    }
}
