using System.IO;
using System.Linq;
using System.Reflection;

namespace Ralsanex.Fip.Properties
{
    /// <summary>
    /// Reads the files embedded in an assembly (images of the views) by their file name.
    /// </summary>
    public static class EmbeddedResources
    {
        /// <summary>
        /// Gets the bytes of the resource of <paramref name="assembly"/> whose name ends with <paramref name="fileName"/>, or null when there is none.
        /// </summary>
        public static byte[] GetBytes(Assembly assembly, string fileName)
        {
            // A full name or a dotted suffix matches, so "x.png" finds "App.Images.x.png" but not
            // "App.Imagesx.png"; the first match wins.
            string resourceName = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith("." + fileName) || x == fileName);
            if (resourceName == null)
            {
                return null;
            }

            // Not null, because the name came from this assembly's own list.
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
