/*
 * Reads and writes typed preference values addressed by preference name and field name. Reads take
 * a caller-supplied default, and SaveSettings persists the values.
 */
namespace Ralsanex.Fip.Models.UserPreferences
{
    public interface IPreferencesRepository
    {
        T ReadPreference<T>(string preferenceName, string fieldName, T defaultValue);

        void WritePreference<T>(string preferenceName, string fieldName, T value);

        void SaveSettings();
    }
}
