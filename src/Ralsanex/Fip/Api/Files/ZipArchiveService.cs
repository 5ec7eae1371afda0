/*
 * Writes text or byte entries into zip files on disk. Each AddEntryToArchive call opens the
 * archive through CreateArchive, adds one entry and disposes the archive, which writes it out. The
 * nested ZipArchive opens its file only on the first AddEntry and uses update mode, so existing
 * entries are kept and new ones are added.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Ralsanex.Fip.Api.Files
{
	#region Service

	internal class ZipArchiveService : IZipArchiveService
	{
		#region IZipArchiveService implementation

		public void AddEntryToArchive(string archiveName, string entryName, string content)
		{
			using (var archive = CreateArchive(archiveName))
			{
				archive.AddEntry(entryName, content);
			}
		}

		public void AddEntryToArchive(string archiveName, string entryName, byte[] content)
		{
			using (var archive = CreateArchive(archiveName))
			{
				archive.AddEntry(entryName, content);
			}
		}

		public IZipArchive CreateArchive(string fileName)
		{
			return new ZipArchive(fileName);
		}

		#endregion

		#region ZipArchive implementation

		private class ZipArchive : IZipArchive, IDisposable
		{
			private bool _disposed;

			private FileStream _fileStream;

			private System.IO.Compression.ZipArchive _zipArchive;

			public ZipArchive(string zipFileName)
			{
				FilePath = zipFileName;
			}

			#region IZipArchive implementation

			public string FilePath { get; private set; }

			/// <summary>
			/// CreateEntry adds a new entry even when one of that name exists, so adding the same
			/// name twice leaves two entries.
			/// </summary>
			public void AddEntry(string fileName, string content)
			{
				Initialize();

				// Text is written with StreamWriter's default UTF-8 encoding, and disposing the
				// writer closes the entry stream.
				using (var sw = new StreamWriter(_zipArchive.CreateEntry(fileName).Open()))
				{
					sw.Write(content);
				}
			}

			public void AddEntry(string fileName, byte[] content)
			{
				Initialize();

				using (var sw = _zipArchive.CreateEntry(fileName).Open())
				{
					sw.Write(content, 0, content.Length);
				}
			}

			#endregion

			/// <summary>
			/// Opens only once, and later calls reuse the archive. An existing file is opened,
			/// otherwise one is created, and ZipArchiveMode.Update reads the existing entries so
			/// they are kept.
			/// </summary>
			private void Initialize()
			{
				if (_disposed)
				{
					throw new ObjectDisposedException("ZipArchive");
				}

				if (_zipArchive != null)
				{
					return;
				}

				var mode = FileMode.Create;
				if (File.Exists(FilePath))
				{
					mode = FileMode.Open;
				}

				_fileStream = new FileStream(FilePath, mode);

				_zipArchive = new System.IO.Compression.ZipArchive(_fileStream, ZipArchiveMode.Update);
			}

			#region IDisposable implementation

			/// <summary>
			/// The zip archive is disposed before its file stream because disposing it writes the
			/// central directory into that stream. If no entry was ever added, no file was opened
			/// or created.
			/// </summary>
			public void Dispose()
			{
				if (_disposed)
				{
					return;
				}

				_disposed = true;

				if (_zipArchive != null)
				{
					_zipArchive.Dispose();
					_fileStream.Dispose();
				}
			}

			#endregion
		}

		#endregion
	}

	#endregion
}
