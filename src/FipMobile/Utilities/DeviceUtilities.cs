/*
 * Computes the screen's reduced aspect ratio from the system display metrics.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Ralsanex.Mvvm;
using FipMobile.Utilities;

namespace FipMobile.Utilities
{
    public class DeviceUtilities
    {
        public DeviceUtilities()
        {
        }

        /// <summary>
        /// Divides both pixel sizes by their greatest common divisor and puts the larger term
        /// first, so orientation does not matter. Example: 1080×1920 has GCD 120, giving terms 9
        /// and 16 and a result of 16:9; 1920×1080 also yields 16:9.
        /// </summary>
        public static AspectRatio GetScreenAspectRatio()
        {
            int width = Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels;
            int height = Android.Content.Res.Resources.System.DisplayMetrics.HeightPixels;

            // Declared null first so the lambda can refer to itself and recurse, computing
            // Euclid's algorithm.
            Func<int, int, int> GetGreatestCommonDivisor = null;
            GetGreatestCommonDivisor = (a, b) => (b == 0) ? a : GetGreatestCommonDivisor(b, a % b);

            int greatestCommonDivisor = GetGreatestCommonDivisor(height, width);

            int widthRatio = height / greatestCommonDivisor;
            int heightRatio = width / greatestCommonDivisor;

            if (widthRatio > heightRatio)
            {
                return new AspectRatio(widthRatio, heightRatio);
            }

            return new AspectRatio(heightRatio, widthRatio);
        }
    }
}
