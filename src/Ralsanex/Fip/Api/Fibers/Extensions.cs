/*
 * Deep-copies an MpoFiber. Most fields are assigned directly, but the measure is cloned and the
 * two image properties are rebuilt as lambdas over the clone instead of being shared with the
 * source fiber.
 */
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Api.Fibers
{
	public static class FiberExtensions
	{
		public static MpoFiber Copy(this MpoFiber fiber)
		{
			var ret = new MpoFiber();
			ret.AssociatedFiberNumber = fiber.AssociatedFiberNumber;
			ret.CmaxV2Measure = fiber.CmaxV2Measure.CloneCmaxV2Measure();
			// A direct cast, so a non-null clone of another type throws InvalidCastException. A
			// null clone leaves measure null.
			var measure = (CmaxV2Measure)ret.CmaxV2Measure;
			ret.ContinuityResult = fiber.ContinuityResult;
			ret.FiberLine = fiber.FiberLine;
			ret.FiberNumber = fiber.FiberNumber;
			ret.FocusLevel = fiber.FocusLevel;
			ret.FocusQuality = fiber.FocusQuality;
			ret.FullSensorImageIndex = fiber.FullSensorImageIndex;
			ret.Identifier = fiber.Identifier;
			// The lambda reads CapturedDrawingImage each time the image is requested, so it
			// reflects the cloned measure's current image.
			ret.ImageCapture = ret.CmaxV2Measure == null ? null : new CmaxDrawableLambda(() => measure.CapturedDrawingImage);
			// Result image is null when there is no measure or the clone has no result image at
			// copy time. Otherwise it reads ResultDrawingImage lazily.
			ret.ImageResult = ret.CmaxV2Measure == null || (measure != null && measure.ResultDrawingImage == null) ? null : new CmaxDrawableLambda(() => measure.ResultDrawingImage);
			ret.InAnalysis = fiber.InAnalysis;
			ret.InspectionResult = fiber.InspectionResult;
			ret.Magnification = fiber.Magnification;
			ret.MeasureResult = fiber.MeasureResult;
            ret.PositionX = fiber.PositionX;
			ret.PositionY = fiber.PositionY;
			ret.State = fiber.State;
			return ret;
		}
	}
}
