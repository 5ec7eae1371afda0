/*
 * Holds constants for the archive search delay, JPEG quality and error handling, plus an image
 * scale factor that can be changed by screen density.
 */
using Ralsanex.Fip.ViewModels;
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.Resources.Properties.Fip;

using FipMobile.File.Import;
using FipMobile.Utilities;

namespace FipMobile
{
    public static class ApplicationParameters
    {
		public const int ArchiveRepository_BackgroundSearchLoopDelay = 2000;
		public const int ScaledImageJPEGQuality = 80; //For Android 1630*1224 pixels, scaled image = 480*360 pixels, jpeg size = 62 Ko, 396 ppi
        public const bool DeleteArchiveFileAutomaticallyWhenErrorCatched = true;

		/// <summary>
		/// Stays 0.5 until SetAndroidImageScaleFactor runs.
		/// </summary>
		public static float ScaledImagePercentage = 0.5f;

		/// <summary>
		/// A density of 480 or less gives 0.3, for example 560 gives 0.6666, 700 gives 0.8332 and
		/// anything above 800 gives 1.
		/// </summary>
		public static void SetAndroidImageScaleFactor()
		{
			var screenDensity = DeviceInfo.ScreenDensity();

			if (screenDensity <= 480)
				ScaledImagePercentage = 0.3f;
			else if (screenDensity > 480 && screenDensity <= 640)
				ScaledImagePercentage = 0.6666f;
			else if (screenDensity > 640 && screenDensity <= 800)
				ScaledImagePercentage = 0.8332f;
			else if (screenDensity > 800)
				ScaledImagePercentage = 1f;
		}
    }
}
