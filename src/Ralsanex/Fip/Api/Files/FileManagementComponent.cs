/*
 * Wraps System.IO file operations behind IFileManagementComponent, and several methods turn
 * failures into a bool, a null or an error code so exceptions do not escape. The search methods
 * turn an extension into a wildcard pattern with GetFileFormatExtensionForSearch and return bare
 * file names, which the repositories later join back onto their own directory. CanSave checks a
 * target path before a save. OpenFile does nothing in the base class; the Android subclass
 * overrides it to hand a file to another app for viewing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidX.Core.Content;
using Android.Content;
using Android.Net;
using Ralsanex.Fip.Models.Files;
using Ralsanex.Mvvm;
using File = Java.IO.File;
using Environment = Android.OS.Environment;

namespace Ralsanex.Fip.Api.Files
{
	#region Component

	internal class FileManagementComponent : IFileManagementComponent
	{
		/// <summary>
		/// A null path or any exception from the check gives false, so a caller cannot tell an
		/// unreadable path from a missing file.
		/// </summary>
		public bool FileExists(string filePath)
		{
			if (filePath == null)
			{
				return false;
			}

			try
			{
				return System.IO.File.Exists(filePath);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Returns false on null input, on a directory, or on any exception, such as an existing
		/// destination, which File.Move does not overwrite.
		/// </summary>
		public bool RenameFile(string sourceFileName, string destinationFileName)
		{
			if (sourceFileName == null || destinationFileName == null)
			{
				return false;
			}

			try
			{
				var fileInfo = new FileInfo(sourceFileName);
				if ((fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
				{
					return false;
				}
				System.IO.File.Move(sourceFileName, destinationFileName);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// FileMode.Create truncates an existing file, and FileShare.None keeps other handles out
		/// until the stream closes.
		/// </summary>
		public static void WriteAllBytes(string path, byte[] data)
		{
			using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				stream.Write(data, 0, data.Length);
			}
		}

		/// <summary>
		/// Returns false for null input or for any I/O failure thrown by WriteAllBytes.
		/// </summary>
		public bool WriteBytesToFile(byte[] bytes, string filePath)
		{
			if (bytes == null || filePath == null)
			{
				return false;
			}

			try
			{
				WriteAllBytes(filePath, bytes);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// On null or any failure this returns the fixed sentinel value built below rather than
		/// throwing, so callers must compare against it to detect a miss.
		/// </summary>
		public DateTime GetFileCreationDateTime(string filePath)
		{
			if (filePath == null)
			{
				return new DateTime(1, 1, 1, 1, 1, 1);
			}

			try
			{
				return System.IO.File.GetCreationTime(filePath);
			}
			catch (Exception)
			{
				return new DateTime(1, 1, 1, 1, 1, 1);
			}
		}

		/// <summary>
		/// Runs one directory search per extension and concatenates the results, so "pdf" and
		/// ".pdf" both become "*.pdf" and list each file twice. The result holds names only, not
		/// paths.
		/// </summary>
		public IList<string> GetFileLocationsRelativeToPath(string filePath, IEnumerable<string> fileExtensions)
		{
			if (filePath == null || fileExtensions == null)
			{
				return null;
			}

			var files = new List<string>();

			foreach (var extension in fileExtensions)
			{
				files.AddRange(Directory.GetFiles(filePath, GetFileFormatExtensionForSearch(extension)));
			}

			return files.Select(foundFilePath => Path.GetFileName(foundFilePath)).ToList();
		}

		/// <summary>
		/// Single-extension search used by FileRepository that returns names only, e.g.
		/// "/data/a.cmax2" becomes "a.cmax2". Exceptions from Directory.GetFiles are not caught
		/// here.
		/// </summary>
		public List<string> GetFilesLocationsRelativeToPath(string filePath, string fileExtension)
		{
			if (filePath == null || fileExtension == null)
			{
				return null;
			}

			var files = new List<string>();

			var filePaths = Directory.GetFiles(filePath, GetFileFormatExtensionForSearch(fileExtension));

			foreach (var foundFilePath in filePaths)
			{
				files.Add(Path.GetFileName(foundFilePath));
			}

			return files;
		}

		/// <summary>
		/// Returns the first non-Ok code in list order; an empty list gives Ok.
		/// </summary>
		public SaveFileErrorCode CanSave(List<string> filePaths)
		{
			if (filePaths == null)
			{
				return SaveFileErrorCode.UnknownError;
			}

			foreach (var filePath in filePaths)
			{
				var errorCode = CanSave(filePath);
				if (errorCode != SaveFileErrorCode.Ok)
				{
					return errorCode;
				}
			}

			return SaveFileErrorCode.Ok;
		}

		/// <summary>
		/// The directory part must exist and the path needs both a name and an extension, else
		/// UnknownError. Example: "/data/report" has no extension and fails, while
		/// "/data/report.pdf" passes if /data exists.
		/// </summary>
		public SaveFileErrorCode CanSave(string filePath)
		{
			if (filePath == null)
			{
				return SaveFileErrorCode.UnknownError;
			}

			var directoryName = Path.GetDirectoryName(filePath);
			var fileExtension = Path.GetExtension(filePath);
			var fileName = Path.GetFileName(filePath);

			if (string.IsNullOrEmpty(directoryName) ||
			   !Directory.Exists(directoryName) ||
			   string.IsNullOrEmpty(fileExtension) ||
			   string.IsNullOrEmpty(fileName))
			{
				return SaveFileErrorCode.UnknownError;
			}

			// More than 2048 characters of directory, or more than 127 characters of file name
			// with its extension, gives PathTooLong.
			if (directoryName.Length > 2048)
			{
				return SaveFileErrorCode.PathTooLong;
			}

			if (fileName.Length > 127)
			{
				return SaveFileErrorCode.PathTooLong;
			}

			return SaveFileErrorCode.Ok;
		}

		public bool RemoveOutdatedTemporaryFiles(int dayCriteria, string directoryPath)
		{
			return RemoveOutdatedTemporaryFiles(dayCriteria, null, directoryPath);
		}

		/// <summary>
		/// Deletes files created more than dayCriteria whole days ago: with 7, a file aged 7 days
		/// 23 hours has Days 7 and stays, and at 8 days it is deleted. The extension goes to
		/// Directory.GetFiles as a raw search pattern, so it needs its own wildcard such as
		/// "*.tmp". Any exception stops the loop and returns false, leaving the files not yet
		/// visited.
		/// </summary>
		public bool RemoveOutdatedTemporaryFiles(int dayCriteria, string fileExtension, string directoryPath)
		{
			if (directoryPath == null)
			{
				return false;
			}

			try
			{
				var files = string.IsNullOrEmpty(fileExtension) ? Directory.GetFiles(directoryPath) : Directory.GetFiles(directoryPath, fileExtension);
				foreach (var file in files)
				{
					var daysDiff = DateTime.Now - System.IO.File.GetCreationTime(file);

					if (daysDiff.Days > dayCriteria)
					{
						System.IO.File.Delete(file);
					}
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void Delete(IList filePaths)
		{
			if (filePaths == null)
			{
				return;
			}

			// foreach casts each element to string, so the list must hold only strings.
			foreach (string filePath in filePaths)
			{
				Delete(filePath);
			}
		}

		/// <summary>
		/// Swallows every exception, so a failed delete is silent.
		/// </summary>
		public void Delete(string filePath)
		{
			try
			{
				System.IO.File.Delete(filePath);
			}
			catch (Exception)
			{
			}
		}

		public virtual void OpenFile(string filePath, string fileType)
		{
		}

		/// <summary>
		/// Turns an extension into a wildcard pattern: "pdf" and ".pdf" become "*.pdf", "*.pdf" is
		/// kept as it is, and null stays null.
		/// </summary>
		protected static string GetFileFormatExtensionForSearch(string extension)
		{
			if (extension == null)
			{
				return null;
			}

			if (extension.StartsWith("."))
			{
				return "*" + extension;
			}

			if (extension.StartsWith("*."))
			{
				return extension;
			}

			return "*." + extension;
		}
	}

	#endregion

	#region Android Component

	internal class FileManagementComponentAndroid : FileManagementComponent
	{
		/// <summary>
		/// Builds an ACTION_VIEW intent for the file with the given MIME type and starts it from
		/// the context returned by RunningDevice.
		/// </summary>
		public override void OpenFile(string filePath, string fileType)
		{
			var file = new File(filePath);
			var intent = new Intent(Intent.ActionView);

			var context = RunningDevice.Current.GetAppContext<Context>();

			if ((int)Android.OS.Build.VERSION.SdkInt < 24)
			{
				intent.SetDataAndType(Android.Net.Uri.FromFile(file), fileType);
			}
			else
			{
				intent.SetDataAndType(FileProvider.GetUriForFile(context, context.PackageName + ".provider", file), fileType);
				intent.AddFlags(ActivityFlags.GrantReadUriPermission);
			}

			// NewTask is required when StartActivity is called on a context that is not an
			// Activity; NoHistory keeps the viewer out of the back stack once the user leaves it.
			intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.NoHistory);

			context.StartActivity(intent);
		}
	}

	#endregion
}
