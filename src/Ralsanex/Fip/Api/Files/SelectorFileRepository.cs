/*
 * Adapts FileMeasureRepository to IFileRepository for file selection. It lists measures as full
 * paths, opens them fully rather than as previews, and builds .cmax2 paths. It also clears the
 * static CmaxV2Measure image cache and turns image streaming on in the shared factory options.
 */
using System.IO;
using System.Linq;
using Ralsanex.Fip.Images.Streaming;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models.Measures;

namespace Ralsanex.Fip.Api.Files
{
	public class SelectorFileRepository : IFileRepository
	{
		private readonly FileMeasureRepository _measuresRepository;

		#region Constructor

		public SelectorFileRepository(FileMeasureRepository measuresRepository)
		{
			_measuresRepository = measuresRepository;
		}

		#endregion

		public System.Collections.Generic.List<string> GetMeasures()
		{
			return _measuresRepository.GetMeasureFiles().Select(x => _measuresRepository.GetFilePath(x)).ToList();
		}

		public ICmaxMeasure LoadMeasure(string filePath)
		{
			return _measuresRepository.Open(filePath, false);
		}

		public bool IsFileExist(string filePath)
		{
			if (File.Exists(filePath))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// For example, "/d" and "m" give "/d/m.cmax2".
		/// </summary>
		public string GetFileName(string filePath, string fileName)
		{
			return Path.Combine(filePath, fileName + ".cmax2");
		}

		public string GetFileName(string filePath)
		{
			return Path.GetFileName(filePath);
		}

		public void CleanCache()
		{
            CmaxV2Measure.DisposeImages();
            CmaxV2Measure.ResetImages();
		}

		/// <summary>
		/// FileMeasureRepository replaces these options with streaming off on each read, so this
		/// setting lasts only until the next measure is opened.
		/// </summary>
		public void EnsureUsingImageStreamer()
		{
			CmaxImageFactory.ImageFactoryOptions.UseImageStreamer = true;
		}
	}
}
