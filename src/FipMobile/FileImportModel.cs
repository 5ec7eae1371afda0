/*
 * Describes one file to import: its source path, its destination path and name, any models for
 * files that failed, and a status that can be turned into a localized message for the user.
 */
using System.IO;
using System.Collections.Generic;

using Ralsanex.Fip.Resources.Properties.Fip;

namespace FipMobile
{
	public class FileImportModel
	{
		public enum FileImportStatus
		{
			Success,
			FileAlreadyExist,
			NoFilesToImport,
			InvalidFileExtension,
			CannotOpen,
			ErrorOnSomeFiles,
			NotAccessible,
			UnknownError,
			MFTestConfigNotSupported,
			FileCorrupted
		}

		public string SourceFilePath { get; private set; }

		public string SourceFileName => Path.GetFileName(SourceFilePath);

		public string SourceFileExtension => Path.GetExtension(SourceFilePath);

		public string DestinationFilePath { get; set; }

		string _destinationName = string.Empty;
		/// <summary>
		/// A name set explicitly wins. Setting it back to string.Empty makes the getter derive the
		/// name from DestinationFilePath again.
		/// </summary>
		public string DestinationFileName
		{
			get
			{
				return _destinationName == string.Empty
					? Path.GetFileName(DestinationFilePath)
					: _destinationName;
			}
			set
			{
				_destinationName = value;
			}
		}

		public List<FileImportModel> InvalidImportModels { get; set; }

		public FileImportStatus ImportStatus { get; set; }

		public string LocalizedImportStatus => ImportErrorReasonLocalizedReason(ImportStatus);

		/// <summary>
		/// Starts as Success with an empty destination path until the importer fills them in.
		/// </summary>
		public FileImportModel(string sourceFilePath)
		{
			SourceFilePath = sourceFilePath;
			DestinationFilePath = string.Empty;
			ImportStatus = FileImportStatus.Success;
		}

		/// <summary>
		/// Success gives an empty string, and four statuses map to resource keys. CannotOpen,
		/// ErrorOnSomeFiles, UnknownError, MFTestConfigNotSupported and FileCorrupted all fall to
		/// the default and return the literal "Unknown".
		/// </summary>
		public static string ImportErrorReasonLocalizedReason(FileImportStatus reason)
		{
			switch (reason)
			{
				case FileImportStatus.Success:
					return string.Empty;
				case FileImportStatus.FileAlreadyExist:
					return FipResources.Get("ImportErrorReason_FileAlreadyExist");
				case FileImportStatus.NoFilesToImport:
					return FipResources.Get("ImportErrorReason_NoFilesToImport");
				case FileImportStatus.InvalidFileExtension:
					return FipResources.Get("ImportErrorReason_InvalidExtension");
				case FileImportStatus.NotAccessible:
					return FipResources.Get("ImportErrorReason_NotAccessible");
				default:
					return "Unknown";
			}
		}
	}
}
