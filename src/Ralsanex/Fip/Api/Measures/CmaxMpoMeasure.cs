/*
 * Multi-fiber measure that owns a CmaxV2MultiMeasures3Images. It disposes that object when
 * replacing it or when the measure is disposed, and serves its combined image as the preview.
 */
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Measures;
using System.Linq;

namespace Ralsanex.Fip.Api.Measures
{
    internal class CmaxMpoMeasure : CmaxMeasureAppModel, ICmaxMpoMeasure
    {
        #region Constructor

        public CmaxMpoMeasure(MeasureInfoBase measureInfo, bool alreeadySaved) : this(measureInfo, alreeadySaved, null) { }

        public CmaxMpoMeasure(MeasureInfoBase measureInfo, bool alreeadySaved, CmaxV2MultiMeasures3Images originalMeasure) : base(measureInfo, alreeadySaved)
        {
            OriginalMeasure = originalMeasure;
        }

        #endregion

        #region OriginalMeasure

        public override void Dispose()
        {
            // Base cleanup runs before the original measure is released.
            base.Dispose();

            if (OriginalMeasure != null)
            {
                OriginalMeasure.Dispose();
                OriginalMeasure = null;
            }
        }

        public CmaxV2MultiMeasures3Images OriginalMeasure { get; private set; }

        public void UpdateOriginalMeasure(CmaxV2MultiMeasures3Images originalMeasure)
        {
            // The replaced measure is disposed, so callers must not keep using it after passing in
            // a new one.
            if (OriginalMeasure != null)
                OriginalMeasure.Dispose();
            OriginalMeasure = originalMeasure;
        }

        public override bool HasOriginalMeasure => OriginalMeasure != null;
        #endregion

        #region AnalyzerMeasure

        public override bool HasOpmMeasure => false;
        #endregion

        #region Overrides
        public override byte[] GetPreviewDrawableBytes()
        {
            // Null when there is no original measure or it holds no images.
            if (!HasOriginalMeasure || OriginalMeasure.MFImages.Count == 0)
                return null;
            // Returns the bytes of the first image at position Both; First throws if no image has
            // that position.
            return OriginalMeasure.MFImages.First(x => x.ImgPosition == ImagePosition.Both).Img;
        } 
        #endregion
    }
}
