/*
 * Converts between DrawingImage and ICmaxDrawable. Only CmaxDrawableLambda and CmaxDrawable unwrap
 * to an image; any other implementation gives null, and GetBytes then returns null as well.
 */
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Tests;
using System.Text;

namespace Ralsanex.Fip.Api.Measure
{
	public static class CmaxDrawableExtensions
	{
		public static byte[] GetBytes(this ICmaxDrawable image)
		{
			var img = image.ToDrawingImage();
			// The null-conditional call returns null instead of throwing when the drawable could
			// not be unwrapped.
			return img?.GetBytes();
		}

		public static DrawingImage ToDrawingImage(this ICmaxDrawable image)
		{
			if (image is CmaxDrawableLambda)
			{
				return ((CmaxDrawableLambda)image).Image;
			}
			if (image is CmaxDrawable)
			{
				return ((CmaxDrawable)image).Image;
			}
			return null;
		}

		public static ICmaxDrawable ToDrawable(this DrawingImage image)
		{
			return new CmaxDrawable(image);
		}
	}
}
