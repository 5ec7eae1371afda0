/*
 * Provides path helpers and saves, moves and deletes measure and report files, telling the user
 * how each operation went through the message handler. SaveMeasure checks the name, runs the
 * repository save inside SaveFileErrorHandler.Save, and commits the measure's changes only when
 * that save succeeds. Any result code other than Ok becomes an OperationFailed message.
 * ValidateFilePath can ask the user for a path through the file selector, blocking until the
 * selector's callback returns it.
 */
using System.IO;
using System.Threading;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Resources.Properties;

namespace Ralsanex.Fip.Api.Files
{
	public class FileService : IFileService
	{
		private readonly FileMeasureRepository _measureRepository;

		private readonly ReportsRepository _reportsRepository;

		private readonly IUserMessageHandler _userMessageHandler;

		private readonly IFileSelector _fileSelector;

		#region Constructor

		public FileService(FileMeasureRepository measureRepository, ReportsRepository reportsRepository, IFilesInfo filesInfo, IUserMessageHandler userMessageHandler, IFileSelector fileSelector)
		{
			_measureRepository = measureRepository;
			_reportsRepository = reportsRepository;
			Infos = filesInfo;
			_userMessageHandler = userMessageHandler;
			_fileSelector = fileSelector;
		}

		#endregion

		public IFilesInfo Infos { get; private set; }

		public string Combine(string path1, string path2)
		{
			// An empty second part goes to AddFileNameAsPath on the first path instead of
			// Path.Combine.
			if (string.IsNullOrEmpty(path2))
			{
				return FileExtensions.AddFileNameAsPath(path1);
			}

			return Path.Combine(path1, path2);
		}

		public string ChangeExtension(string file, string extension)
		{
			return Path.ChangeExtension(file, extension);
		}

		public string GetFileNameWithoutExtension(string filename)
		{
			// The ordinal-less EndsWith is case-sensitive, so only names ending exactly in
			// ".cmax2" lose their directory and extension: "m/a.cmax2" gives "a", while "m/a.txt"
			// comes back unchanged.
			if (filename.EndsWith(".cmax2"))
			{
				return Path.GetFileNameWithoutExtension(filename);
			}
			return filename;
		}

		public string GetDirectoryName(string filePath)
		{
			return Path.GetDirectoryName(filePath);
		}

		public string GetFileExtension(string fileName)
		{
			return Path.GetExtension(fileName);
		}

		public bool IsValidFileName(string fileName)
		{
			// A name that is only the extension is rejected along with null or empty.
			return !string.IsNullOrEmpty(fileName) && !fileName.Equals(".cmax2");
		}

		public bool SaveMeasure(ICmaxMeasure measure, bool overwrite)
		{

			if (!IsValidFileName(measure.FileName))
			{
				_userMessageHandler.SetMessage(UserMessageType.FileCouldNotBeSaved);
				return false;
			}

			// The lambda sets this flag, so a result of Ok with a false save returns false and
			// leaves the changes uncommitted.
			var saved = false;
			var result = SaveFileErrorHandler.Save(() =>
				{
					var message = UserMessageDetail.CreateMessage(UserMessageType.WaitingMeasurePreview);
					// If the repository save throws, the waiting message is not completed as
					// Success, because CompleteMessage is never reached.
					_userMessageHandler.SetMessage(message);
					saved = _measureRepository.Save(measure, overwrite);
					_userMessageHandler.CompleteMessage(message, MessageType.Success);
				});

			if (result == SaveFileErrorCode.Ok)
			{
				if (saved)
				{
					measure.CommitChanges();
				}
				return saved;
			}

			var detail = UserMessageDetail.CreateMessage(UserMessageType.OperationFailed);
			detail.Message = result.AsString();
			_userMessageHandler.SetMessage(detail);
			return false;
		}

		public bool MoveMeasure(ICmaxMeasure measure, string newFileName)
		{
			if (!IsValidFileName(newFileName))
			{
				_userMessageHandler.SetMessage(UserMessageType.FileCouldNotBeSaved);
				return false;
			}

			var filepath = string.Empty;
			// A path with an extension is treated as a file and replaced by its folder; otherwise
			// it is used as the folder itself.
			if (!string.IsNullOrEmpty(System.IO.Path.GetExtension(measure.FilePath)))
			{
				filepath = System.IO.Path.GetDirectoryName(measure.FilePath);
			}
			else
			{
				//directory path
				filepath = measure.FilePath;
			}

			var newFilePath = System.IO.Path.Combine(filepath, newFileName);

			if (!string.IsNullOrEmpty(newFileName))
			{
				// The extension is appended here, so "C:\m\a.cmax2" renamed to "b" moves to
				// "C:\m\b.cmax2", and the path the repository returns becomes the measure's path.
				newFilePath = _measureRepository.Move(measure.FilePath, newFilePath + ".cmax2");
				measure.ChangeFilePath(newFilePath);
			}

			return true;
		}

		public void SaveReport(byte[] reporBytes, string reporFilePath)
		{
			// Failures are only shown to the user; callers get no result.
			var result = SaveFileErrorHandler.Save(() =>
			{
				_reportsRepository.SaveReport(reporBytes, reporFilePath);
			});

			if (result != SaveFileErrorCode.Ok)
			{
				var detail = UserMessageDetail.CreateMessage(UserMessageType.OperationFailed);
				detail.Message = result.AsString();
				_userMessageHandler.SetMessage(detail);
			}
		}

		public void DeleteReport(string reporFilePath)
		{
			_reportsRepository.DeleteFile(reporFilePath);
		}

		public bool ValidateFilePath(string filePath, bool askUserIfInvalid, out string outFilePath, out bool overwriteAsked)
		{
			overwriteAsked = false;

			var directory = GetDirectoryName(filePath);
			var filename = System.IO.Path.GetFileName(filePath);
			// A path ending in a separator, such as "C:\m\", has no file name, so the user is
			// asked for one (starting in the repository directory if none was given) or the call
			// returns false with a null path.
			if (string.IsNullOrEmpty(filename))
			{
				if (askUserIfInvalid)
				{
					if (string.IsNullOrEmpty(directory))
					{
						directory = _measureRepository.RepositoryDirectory.AddFileNameAsPath();
					}
					// This tells the caller the dialog was shown.
					overwriteAsked = true;
					outFilePath = GetFilePathFromUser(FileFilterType.Cmax2, directory);
					return !string.IsNullOrEmpty(outFilePath);
				}
				outFilePath = null;
				return false;
			}

			outFilePath = Combine(directory, filename);

			return true;
		}

		private string GetFilePathFromUser(FileFilterType fileFilter, string folder)
		{
			bool validFilePath;
			string fileToSaveValue;

			using (var resetEvent = new AutoResetEvent(false))
			{
				validFilePath = false;
				fileToSaveValue = string.Empty;

				// The callback may run on another thread, and WaitOne blocks until it sets the
				// event, so a cancelled dialog yields an empty string.
				_fileSelector.GetFileToSave(new[] { fileFilter }, folder, "", 0, (fileToSave, fileFolder) =>
				{
					validFilePath = !string.IsNullOrEmpty(fileToSave);
					fileToSaveValue = fileToSave;
					resetEvent.Set();
				});

				resetEvent.WaitOne();
				return fileToSaveValue;
			}
		}
	}
}
