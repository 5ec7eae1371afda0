/*
 * Disposable archive with a file path that takes text or byte entries.
 */
using System;

namespace Ralsanex.Fip.Api.Files
{
    internal interface IZipArchive:IDisposable
    {
        string FilePath { get; }
        void AddEntry(string fileName, string content);
        void AddEntry(string fileName, byte[] content);
    }
}
