/*
 * Passes FilesInfoBase the app's Android folders: the private files and cache folders with a
 * trailing slash, the app-specific external files folder, a tmp subfolder of it, and that same
 * external folder again for .cmax2 files. The test configuration folder sits under the private
 * files folder.
 */
using System.IO;
using Android.App;
using Android.Content;
using AndroidX.Core.Content;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Files
{
	internal class FileInfoAndroid : FilesInfoBase
	{
		#region Constructor and Helper methods

		public FileInfoAndroid() : base(GetPrivateDocumentsFolder(), GetAppPublicFolder(), GetCacheFolder(), GetTmpFolder(), GetCMax2FilesDirectory())
		{
		}

		private static string GetPrivateDocumentsFolder()
		{
			return RunningDevice.Current.GetAppContext<Context>().FilesDir.Path + "/";
		}

		private static string GetAppPublicFolder()
		{
			// GetExternalFilesDir(null) returns the root of the app-specific external storage
			// folder.
			return Application.Context.GetExternalFilesDir(null).AbsolutePath;
		}

		private static string GetCacheFolder()
		{
			return RunningDevice.Current.GetAppContext<Context>().CacheDir.Path + "/";
		}

		private static string GetTmpFolder()
		{
			return Path.Combine(GetAppPublicFolder(), "tmp/");
		}

		private static string GetCMax2FilesDirectory()
		{
			return GetAppPublicFolder();
		}

		public override string TestConfigurationImportExportFolder
		{
			get { return Path.Combine(GetPrivateDocumentsFolder(), "TestConfigurations/"); }
		}

		#endregion
	}
}
