/*
 * Contract for saving, moving and deleting measure and report files, with string helpers for
 * paths. ValidateFilePath takes a path and the askUserIfInvalid flag, and returns the path to use
 * and overwriteAsked through out parameters.
 */
using Ralsanex.Fip.Models.Measures;

namespace Ralsanex.Fip.Models.Services
{
	/// <summary>
	/// Saves, moves and names the measure and report files.
	/// </summary>
	public interface IFileService
	{
		IFilesInfo Infos { get; }

		string Combine(string path1, string path2);

		string ChangeExtension(string file, string extension);

		string GetFileNameWithoutExtension(string filename);

		string GetDirectoryName(string filePath);

		string GetFileExtension(string fileName);

		bool SaveMeasure(ICmaxMeasure measure, bool overwrite);

		bool MoveMeasure(ICmaxMeasure measure, string newFileName);

		void SaveReport(byte[] reporBytes, string reporFilePath);

		void DeleteReport(string reporFilePath);

		bool ValidateFilePath(string filePath, bool askUserIfInvalid, out string outFilePath, out bool overwriteAsked);
	}
}
