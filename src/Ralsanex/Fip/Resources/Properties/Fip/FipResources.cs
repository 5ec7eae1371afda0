using System.Globalization;

namespace Ralsanex.Fip.Resources.Properties.Fip
{
    /// <summary>
    /// The program's strings (<see cref="Resources"/>) looked up by key, and the culture they are shown in.
    /// </summary>
    public class FipResources : Resources
    {
        private FipResources()
        {
        }

        /// <summary>
        /// The culture the strings are shown in: the one set on <see cref="Resources.Culture"/>, else the current UI culture.
        /// </summary>
        public static CultureInfo CultureInformation
        {
            // Never null, so TwoLetterLocale and Get always have a culture.
            get { return Culture ?? CultureInfo.CurrentUICulture; }
        }

        /// <summary>
        /// Two-letter ISO language code of <see cref="CultureInformation"/> (e.g. "en", "fr", "zh").
        /// </summary>
        public static string TwoLetterLocale
        {
            // Culture "fr-CA" gives "fr"; the invariant culture gives "iv".
            get { return CultureInformation.TwoLetterISOLanguageName; }
        }

        /// <summary>
        /// The string of the given key in <see cref="CultureInformation"/>, or null when there is no such key.
        /// </summary>
        public static string Get(string key)
        {
            // Missing keys fall back through parent cultures to the neutral strings.
            return ResourceManager.GetString(key, CultureInformation);
        }
    }
}
