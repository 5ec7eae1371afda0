namespace Ralsanex.Fip.Resources.Properties.Optical
{
    /// <summary>
    /// The optical strings (<see cref="Resources"/>) looked up by key.
    /// </summary>
    public class OpticalResources : Resources
    {
        private OpticalResources()
        {
        }

        /// <summary>
        /// The string of the given key in the culture set on <see cref="Resources.Culture"/> (else the current UI culture), or null when there is no such key.
        /// </summary>
        public static string Get(string key)
        {
            // A null Culture means the current UI culture; missing keys fall back to the neutral
            // strings.
            return ResourceManager.GetString(key, Culture);
        }
    }
}
