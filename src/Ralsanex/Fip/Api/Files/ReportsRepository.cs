/*
 * Keeps ReportFiles, an in-memory list of the PDF reports in the default data folder, and rebuilds
 * it from disk in UpdateRepository, which then raises OnRepositoryRefreshed. Deletes use the base
 * path logic. A single delete also drops the model from the list, while an index delete rebuilds
 * the whole list afterwards.
 */
using System.Collections.Generic;
using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Resources.Properties;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Files
{
	public class ReportsRepository : FileRepository
	{
		public List<ReportFileModel> ReportFiles { get; private set; }

		#region Constructor

		public ReportsRepository(IFilesInfo directoriesMapping, IFileManagementComponent fileManagementComponent) :
			base(directoriesMapping.DefaultDataFolder, fileManagementComponent)
		{
			ReportFiles = new List<ReportFileModel>();
		}

		#endregion

		public List<string> GetReportFiles()
		{
			var reportFiles = GetFilesFromRepositoryDirectory("*.pdf");

			reportFiles.Sort();

			return reportFiles;
		}

		public override bool DeleteFile(FileModel file)
		{
			return DeleteFile(file, true);
		}

		/// <summary>
		/// The model is removed from ReportFiles only after the file delete has succeeded.
		/// </summary>
		private bool DeleteFile(FileModel file, bool removeFromList)
		{
			if (!base.DeleteFile(file))
			{
				return false;
			}

			var reportFile = file as ReportFileModel;
			if (removeFromList && reportFile != null)
			{
				ReportFiles.Remove(reportFile);
			}

			return true;
		}

		/// <summary>
		/// Indexes refer to ReportFiles. Entries stay in the list during the loop so later indexes
		/// still point at the same models, and the list is rebuilt from disk afterwards. Returns
		/// true even when a delete failed.
		/// </summary>
		public override bool DeleteFile(int[] indexes)
		{
			foreach (int index in indexes)
			{
				DeleteFile(ReportFiles[index], false);
			}

			UpdateRepository();

			return true;
		}

		/// <summary>
		/// Sorted names are read from disk, and each gets its full path, creation time and the PDF
		/// description. A missing folder throws from GetReportFiles before the event is raised,
		/// leaving the list empty.
		/// </summary>
		public void UpdateRepository()
		{
			ReportFiles.Clear();

			var reportFiles = GetReportFiles();

			foreach (var reportFile in reportFiles)
			{
				var reportFilePath = GetFilePath(reportFile);

				var creationDate = FileManagementComponent.GetFileCreationDateTime(reportFilePath);

				ReportFiles.Add(new ReportFileModel()
				{
					FileName = reportFile,
					FilePath = reportFilePath,
					CreationDate = creationDate,
					Description = Resources.Properties.Fip.Resources.General_Report_Pdf,
				});
			}

			OnRepositoryRefreshed(this, null);
		}

		public string GetNextFilePathWithIncrement(string path)
		{
			return GetNextFilePath(path);
		}

		public void SaveReport(byte[] reportBytes, string filePath)
		{
			FileManagementComponent.WriteBytesToFile(reportBytes, filePath);
		}

		/// <summary>
		/// Starts with an empty handler, so raising the event needs no null check.
		/// </summary>
		public event System.EventHandler OnRepositoryRefreshed = delegate { };
	}
}
