// Stand-in for the maker's report engine (Ralsanex.Report), written from the program's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharpCore.Fonts;

namespace Ralsanex.Report.FoNet
{
    /// <summary>
    /// Gives the PDF writer the TrueType files of the device: a family is looked for by its file name
    /// ("Droid Sans" as DroidSans.ttf, DroidSans-Bold.ttf), else DejaVu Sans, Roboto or any font found.
    /// </summary>
    internal class ReportFontResolver : IFontResolver
    {
        public const string DefaultFamily = "Droid Sans";

        private static readonly string[] FallbackFamilies = { "DejaVu Sans", "Roboto", "Liberation Sans", "Noto Sans" };
        private readonly Lazy<Dictionary<string, string>> _files = new Lazy<Dictionary<string, string>>(FindFontFiles);

        public string DefaultFontName => DefaultFamily;

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            foreach (var family in new[] { familyName }.Concat(FallbackFamilies))
            {
                var key = (family ?? string.Empty).Replace(" ", string.Empty);
                if (isBold && _files.Value.TryGetValue(key + "-Bold", out var boldPath))
                {
                    return new FontResolverInfo(boldPath, false, isItalic);
                }

                if (_files.Value.TryGetValue(key, out var path) || _files.Value.TryGetValue(key + "-Regular", out path))
                {
                    return new FontResolverInfo(path, isBold, isItalic);
                }
            }

            var any = _files.Value.Values.OrderBy(x => x, StringComparer.Ordinal).FirstOrDefault();
            return any == null ? null : new FontResolverInfo(any, isBold, isItalic);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(faceName);
        }

        private static Dictionary<string, string> FindFontFiles()
        {
            var folders = new[]
            {
                "/system/fonts",
                "/usr/share/fonts",
                "/usr/local/share/fonts",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts"),
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
            };
            var files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var folder in folders.Where(x => !string.IsNullOrEmpty(x) && Directory.Exists(x)))
            {
                foreach (var file in Directory.EnumerateFiles(folder, "*.ttf", SearchOption.AllDirectories))
                {
                    var name = Path.GetFileNameWithoutExtension(file);
                    if (!files.ContainsKey(name))
                    {
                        files[name] = file;
                    }
                }
            }

            return files;
        }
    }
}
