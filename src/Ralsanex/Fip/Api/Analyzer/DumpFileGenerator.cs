using System;
using System.IO;
using Ralsanex.Fip.Api.Files;
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Api.Analyzer
{
    /// <summary>
    /// Makes the dump files sent when an analysis goes wrong: one zip archive a dump,
    /// in the Dumps folder of the data folder, holding the section images and the context.
    /// </summary>
    internal class DumpFileGenerator
    {
        public const string DumpFolderName = "Dumps";

        private readonly IZipArchiveService _zipArchiveService;
        private readonly IFilesInfo _filesInfo;

        public DumpFileGenerator(IZipArchiveService zipArchiveService, IFilesInfo filesInfo)
        {
            _zipArchiveService = zipArchiveService;
            _filesInfo = filesInfo;
        }

        /// <summary>
        /// Starts a new dump; it is written when disposed.
        /// </summary>
        public DumpFile Create()
        {
            var folder = Path.Combine(_filesInfo.DefaultDataFolder, DumpFolderName);
            // Does nothing if the folder exists.
            Directory.CreateDirectory(folder);
            // Name from local time to the millisecond, so two dumps in the same millisecond get
            // the same path.
            var filePath = Path.Combine(folder, string.Format("Dump_{0:yyyyMMdd_HHmmss_fff}.zip", DateTime.Now));
            return new DumpFile(_zipArchiveService.CreateArchive(filePath));
        }

        internal class DumpFile : IDisposable
        {
            private readonly IZipArchive _archive;

            public DumpFile(IZipArchive archive)
            {
                _archive = archive;
            }

            public string FilePath
            {
                get { return _archive.FilePath; }
            }

            public void AddTextFile(string fileName, string content)
            {
                // Null content is stored as an empty entry.
                _archive.AddEntry(fileName, content ?? string.Empty);
            }

            /// <summary>
            /// Adds the image of each captured section of the measure.
            /// </summary>
            public void AddSectionsImage(IMeasureInfo measureInfo)
            {
                foreach (MpoSection section in measureInfo.Connector.Sections)
                {
                    // Entry named by section index, for example section 2 becomes section_2.img.
                    AddImage(string.Format("section_{0}.img", section.Index), section.Image);
                }
            }

            public void AddPolarityContinuityImage(ICmaxDrawable image)
            {
                AddImage("polarity_continuity.img", image);
            }

            private void AddImage(string fileName, ICmaxDrawable image)
            {
                // A missing image or null bytes adds no entry.
                var bytes = image == null ? null : image.GetBytes();
                if (bytes != null)
                {
                    _archive.AddEntry(fileName, bytes);
                }
            }

            /// <summary>
            /// The archive is written by disposing it.
            /// </summary>
            public void Dispose()
            {
                _archive.Dispose();
            }
        }
    }
}
