using System;
using System.Collections.Generic;

namespace Ralsanex.Fip.Models.Files
{
	/// <summary>
	/// File operations of the platform: write, rename, list, check and open files.
	/// </summary>
	public interface IFileManagementComponent
	{
		/// <summary>
		/// The outcome comes back as a bool.
		/// </summary>
		bool RenameFile(string sourceFileName, string destinationFileName);

		bool WriteBytesToFile(byte[] bytes, string filePath);

		DateTime GetFileCreationDateTime(string filePath);

		List<string> GetFilesLocationsRelativeToPath(string filePath, string fileExtension);

		/// <summary>
		/// The reason a save to this path would fail, which AsString turns into a message.
		/// </summary>
		SaveFileErrorCode CanSave(string filePath);

		void OpenFile(string filePath, string fileType);
	}
}
