/*
 * Opens files bundled as Android assets, and names two sample files.
 */
using System.IO;
using Android.Content;
using Ralsanex.Mvvm;

namespace FipMobile.Utilities
{
    class AssetsUtilities
    {
        public const string CMax2SampleFile1 = "Single-mode, single-fiber, connector analysis sample.cmax2";
        public const string CMax2SampleFile2 = "Multiple-mode, single-fiber, connector analysis sample.cmax2";
        /// <summary>
        /// Opens the named asset through the current application context. The stream is not
        /// disposed here, so the caller must close it.
        /// </summary>
        public static Stream GetAssetStream(string assetFileName)
        {
            var ctx = RunningDevice.Current.GetAppContext<Context>();
            var stream = ctx.Assets.Open(assetFileName);
            return stream;
        }
    }
}
