/*
 * Reads and writes .cmax2 measure files in the default data folder, using FileRepository's
 * directory and naming helpers. Open resolves a path, takes a lock and calls OpenFromAbsolutePath,
 * which builds a reader through FileFactory and turns the optical data it reads into an
 * ICmaxMeasure. Save picks a free name when not overwriting, checks the path with CanSave, reports
 * a failing code to the user and only then writes through a FileFactory writer. Both the
 * constructor and each read reset the shared static CmaxImageFactory options so images are not
 * streamed.
 */
using System.Collections.Generic;
using System.IO;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Images.Streaming;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Serialization;
using Ralsanex.Kernos.Optical;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Files
{
	public class FileMeasureRepository : FileRepository
	{
		/// <summary>
		/// Lock object that serializes the reads made through Open.
		/// </summary>
		private readonly object _openLock;

		private readonly IUserMessageHandler _userMessageHandler;

		#region Constructor

		public FileMeasureRepository(IFilesInfo filesInfo, IFileManagementComponent fileManagementComponent, IUserMessageHandler userMessageHandler)
			: base(filesInfo.DefaultDataFolder, fileManagementComponent)
		{
			_openLock = new object();

			_userMessageHandler = userMessageHandler;

			CmaxImageFactory.ImageFactoryOptions = new CmaxImageFactoryOptions
			{
				UseImageStreamer = false
			};
		}

		#endregion

		public List<string> GetMeasureFiles()
		{
			try
			{
				var measureFiles = GetFilesFromRepositoryDirectory("*.cmax2");
				measureFiles.Sort();
				return measureFiles;
			}
			catch
			{
				return new List<string>();
			}
		}

		/// <summary>
		/// An existing filePath is used as is; otherwise its file name is looked up in the
		/// repository directory, so "/elsewhere/m.cmax2" falls back to RepositoryDirectory/m.cmax2.
		/// Null is returned when neither path exists.
		/// </summary>
		public virtual ICmaxMeasure Open(string filePath, bool openFilePreview)
		{
			var fileName = Path.GetFileName(filePath);
			var repositoryFilePath = GetRepositoryFilePathFromFileName(fileName);
			if (File.Exists(filePath))
			{
				repositoryFilePath = filePath;
			}

			if (!File.Exists(repositoryFilePath))
			{
				return null;
			}

			lock (_openLock)
			{
				return OpenFromAbsolutePath(repositoryFilePath, openFilePreview);
			}
		}

		public ICmaxMeasure OpenFromAbsolutePath(string measureFilePath)
		{
			return OpenFromAbsolutePath(measureFilePath, false);
		}

		public ICmaxMeasure OpenFromAbsolutePath(string measureFilePath, bool openFilePreview)
		{
			ICmaxMeasure measure = null;
			// GetMeasure is called inside this using block, so the stream is still open while the
			// measure is built.
			using (var fileStream = new FileStream(measureFilePath, FileMode.Open, FileAccess.Read))
			{
				var reader = FileFactory.CreateReader(fileStream, openFilePreview ? FileReadType.Preview : FileReadType.All);

				// Overwrites any UseImageStreamer = true set earlier, for example by
				// SelectorFileRepository.EnsureUsingImageStreamer.
				CmaxImageFactory.ImageFactoryOptions = new CmaxImageFactoryOptions
				{
					UseImageStreamer = false
				};

				var opticalData = reader.Read();
				if (opticalData == null)
				{
					return null;
				}

				// A multi-measure file is not turned into a single measure; null is returned, as
				// for unreadable data.
				if (opticalData is CmaxV2MultiMeasures)
				{
					return null;
				}

				measure = MeasureExtensions.GetMeasure(measureFilePath, opticalData, openFilePreview);
			}

			return measure;
		}

		public override string Move(string sourceFilePath, string destinationFilePath)
		{
			return base.Move(sourceFilePath, destinationFilePath);
		}

		/// <summary>
		/// Returns false for a null measure or an empty file name. Without overwrite, an existing
		/// path is replaced by the next numbered name, e.g. m.cmax2 becomes m(2).cmax2, and the
		/// measure's path is changed to it before writing.
		/// </summary>
		public virtual bool Save(ICmaxMeasure measure, bool overwrite)
		{
			if (measure == null)
			{
				return false;
			}

			if (measure.FileName.Length <= 0)
			{
				return false;
			}

			var filePath = measure.FilePath;

			if (!overwrite && File.Exists(filePath))
			{
				filePath = GetNextFilePath(filePath);
			}

			var errorCode = FileManagementComponent.CanSave(filePath);
			// When the check fails, the error is shown to the user here and nothing is written.
			if (errorCode != SaveFileErrorCode.Ok)
			{
				var detail = UserMessageDetail.CreateMessage(UserMessageType.OperationFailed);
				detail.Message = errorCode.AsString();
				_userMessageHandler.SetMessage(detail);
				return false;
			}

			measure.ChangeFilePath(filePath);
			var writer = FileFactory.CreateWriter(measure.GetSaveData());
			writer.Save(filePath);

			return true;
		}

		/// <summary>
		/// Index-based deletion is not provided for measures: nothing is deleted and false is
		/// returned.
		/// </summary>
		public override bool DeleteFile(int[] indexes)
		{
			return false;
		}
	}
}
