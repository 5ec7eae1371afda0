using Ralsanex.Fip.Models.Measures;

namespace Ralsanex.Fip.Models.Files
{
	/// <summary>
	/// Loads the measure files.
	/// </summary>
	public interface IFileRepository
	{
		/// <summary>
		/// Reads the measure stored at the path into its model.
		/// </summary>
		ICmaxMeasure LoadMeasure(string filePath);

		string GetFileName(string filePath);
	}
}
