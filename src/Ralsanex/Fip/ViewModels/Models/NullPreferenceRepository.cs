/*
 * Preference repository that stores nothing: every read returns the supplied default value, and
 * writes and saves are ignored.
 */
namespace Ralsanex.Fip.ViewModels.Models
{
    using Ralsanex.Fip.Models.UserPreferences;

    internal class NullPreferenceRepository : IPreferencesRepository
    {
        public T ReadPreference<T>(string preferenceName, string fieldName, T defaultValue)
        {
            return defaultValue;
        }

        public void WritePreference<T>(string preferenceName, string fieldName, T value)
        {
        }

        public void SaveSettings()
        {
        }
    }
}
