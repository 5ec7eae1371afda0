/*
 * Answers device queries from Android system APIs: screen density, the app's version name and code
 * from its package info, the default locale, and the base URL of the asset folder.
 */
using System;
using FipMobile.Utilities;
using Android.Content;
using Android.Util;
using Android.Telephony;

namespace FipMobile.Droid.Utilities {

	public class DeviceInfoAndroid : IDeviceInfo {
		/// <summary>
		/// Uses the larger of the horizontal and vertical physical dpi, truncated; for example,
		/// 401.5 and 403.4 give 403.
		/// </summary>
		public int ScreenDensity (){

            float finalDensity = Android.Content.Res.Resources.System.DisplayMetrics.Xdpi;

            if (Android.Content.Res.Resources.System.DisplayMetrics.Ydpi > finalDensity)
            {
                finalDensity = Android.Content.Res.Resources.System.DisplayMetrics.Ydpi;
            }

            return (int)finalDensity;
        }

		public string AppVersion () {
			return Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionName;
		}

        public string BuildVersion()
        {
            return Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionCode.ToString();
        }

		public static string GetLocale () {
			var locale = Java.Util.Locale.Default.ToString();
			return LocalStringFormatConvert (locale);
		}

		public string Locale () {
			return GetLocale ();
		}

		public string BaseUrl () {
			return "file:///android_asset/";
		}

		/// <summary>
		/// Java locale strings use underscores, so en_US becomes en-US.
		/// </summary>
		private static string LocalStringFormatConvert (string locale) {
			return locale.Replace ("_", "-");
		}
	}
}
