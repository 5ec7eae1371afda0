/*
 * Abstract base for folder-backed repositories. It holds the repository directory and the
 * IFileManagementComponent, joins file names onto that directory, lists files by extension, and
 * moves or deletes files. Listings return bare names, which GetFilePath or
 * GetRepositoryFilePathFromFileName turn back into full paths. GetNextFilePath supplies the
 * numbered name used when a target already exists.
 */
using System.Collections.Generic;
using System.IO;
using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Files
{
	public abstract class FileRepository
	{
		protected readonly IFileManagementComponent FileManagementComponent;

		protected FileRepository(string repositoryDirectory, IFileManagementComponent fileManagementComponent)
		{
			FileManagementComponent = fileManagementComponent;

			RepositoryDirectory = repositoryDirectory;
		}

		public abstract bool DeleteFile(int[] indexes);

		/// <summary>
		/// File.Delete does not throw for a missing file, so that case returns true; other failures
		/// are logged and give false.
		/// </summary>
		public bool DeleteFile(string filePath)
		{
			try
			{
				File.Delete(filePath);
				return true;
			}
			catch (System.Exception exc)
			{
				Log.LogException(this, exc);
			}

			return false;
		}

		public void DeleteFiles(IList<FileModel> files)
		{
			foreach (var file in files)
			{
				DeleteFile(file);
			}
		}

		/// <summary>
		/// The path is built from RepositoryDirectory and the model's FileName, not from any path
		/// the model may carry.
		/// </summary>
		public virtual bool DeleteFile(FileModel file)
		{
			return DeleteFile(GetRepositoryFilePathFromFileName(file.FileName));
		}

		/// <summary>
		/// An existing destination is replaced by the next numbered name. The returned path is that
		/// chosen destination, whatever RenameFile reports.
		/// </summary>
		public virtual string Move(string sourceFilePath, string destinationFilePath)
		{
			if (File.Exists(destinationFilePath))
			{
				destinationFilePath = GetNextFilePath(destinationFilePath);
			}
			FileManagementComponent.RenameFile(sourceFilePath, destinationFilePath);
			return destinationFilePath;
		}

		public string RepositoryDirectory { get; private set; }

		public string GetFilePath(string fileName)
		{
			return GetFilePath(fileName, string.Empty);
		}

		/// <summary>
		/// A null or empty fileRepository means the default RepositoryDirectory is used.
		/// </summary>
		public string GetFilePath(string fileName, string fileRepository)
		{
			var repositoryPath = RepositoryDirectory;
			if (!string.IsNullOrEmpty(fileRepository))
			{
				repositoryPath = fileRepository;
			}

			return Path.Combine(repositoryPath, fileName);
		}

		public List<string> GetFilesFromRepositoryDirectory(string fileExtension)
		{
			return GetFilesFromRepositoryDirectory(string.Empty, fileExtension);
		}

		/// <summary>
		/// Throws DirectoryNotFoundException when the folder is missing, before the component's
		/// search runs.
		/// </summary>
		public List<string> GetFilesFromRepositoryDirectory(string fileRepository, string fileExtension)
		{
			var repositoryPath = RepositoryDirectory;
			if (!string.IsNullOrEmpty(fileRepository))
			{
				repositoryPath = fileRepository;
			}

			if (!Directory.Exists(repositoryPath))
			{
				throw new DirectoryNotFoundException("Doesn't find directory: " + repositoryPath);
			}

			return FileManagementComponent.GetFilesLocationsRelativeToPath(repositoryPath, fileExtension);
		}

		protected string GetRepositoryFilePathFromFileName(string fileName)
		{
			return Path.Combine(RepositoryDirectory, fileName);
		}

		/// <summary>
		/// Inserts (n) before the extension, starting at 2, and counts up until no file has that
		/// path: for /d/m.cmax2 with /d/m(2).cmax2 present it returns /d/m(3).cmax2. The original
		/// path itself is not tested.
		/// </summary>
		protected static string GetNextFilePath(string filePath)
		{
			var directoryName = Path.GetDirectoryName(filePath);
			var fileName = Path.GetFileNameWithoutExtension(filePath);

			var newPath = Path.Combine(directoryName, fileName);
			var fileExtension = Path.GetExtension(filePath);

			int i = 2;
			var newFullPath = string.Empty;

			do
			{
				newFullPath = string.Format("{0}({1}){2}", newPath, i, fileExtension);
				i++;
			}
			while (File.Exists(newFullPath));

			return newFullPath;
		}
	}
}
