/*
 * Stores user preferences in Android SharedPreferences, one private file per preference name.
 * Reads and writes map T onto the typed SharedPreferences accessors by comparing typeof(T)
 * exactly, so only bool, float, int, long and string are handled; nullable forms of these do not
 * match. The public constructor takes the app context from Device.Current, and the protected one
 * lets a subclass supply its own.
 */
using System;
using Android.Content;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Mvvm;
using Device = Ralsanex.Mvvm.RunningDevice;

namespace FipMobile.Droid.Repositories
{
    class PreferencesRepositoryAndroid : IPreferencesRepository
    {
        private readonly Context _context;

        public PreferencesRepositoryAndroid() : this(Device.Current.GetAppContext<Context>())
        {
        }

        protected PreferencesRepositoryAndroid(Context context)
        {
            _context = context;
        }

        #region Implementation of IPreferencesRepository

        /// <summary>
        /// The (T)(object) casts box the value so the compiler accepts converting between T and the
        /// concrete type. Unsupported types return defaultValue without reading anything.
        /// </summary>
        public T ReadPreference<T>(string preferenceName, string fieldName, T defaultValue)
        {
            var prefs = GetSharedPreferences(preferenceName);

            var type = typeof(T);
            if (type == typeof(bool))
            {
                return (T)(object)prefs.GetBoolean(fieldName, (bool)(object)defaultValue);
            }

            if (type == typeof(float))
            {
                return (T)(object)prefs.GetFloat(fieldName, (float)(object)defaultValue);
            }

            if (type == typeof(int))
            {
                return (T)(object)prefs.GetInt(fieldName, (int)(object)defaultValue);
            }

            if (type == typeof(long))
            {
                return (T)(object)prefs.GetLong(fieldName, (long)(object)defaultValue);
            }

            if (type == typeof(string))
            {
                return (T)(object)prefs.GetString(fieldName, (string)(object)defaultValue);
            }

            return defaultValue;
        }

        /// <summary>
        /// There is nothing to flush here because WritePreference commits every change as it is
        /// made.
        /// </summary>
        public void SaveSettings()
        {
        }

        /// <summary>
        /// Unsupported types throw NotImplementedException before anything is written.
        /// </summary>
        public void WritePreference<T>(string preferenceName, string fieldName, T value)
        {
            var editor = GetSharedPreferencesEditor(preferenceName);

            var type = typeof(T);
            if (type == typeof(bool))
            {
                editor.PutBoolean(fieldName, (bool)(object)value);
            }
            else if (type == typeof(float))
            {
                editor.PutFloat(fieldName, (float)(object)value);
            }
            else if (type == typeof(int))
            {
                editor.PutInt(fieldName, (int)(object)value);
            }
            else if (type == typeof(long))
            {
                editor.PutLong(fieldName, (long)(object)value);
            }
            else if (type == typeof(string))
            {
                editor.PutString(fieldName, (string)(object)value);
            }
            else
            {
                throw new NotImplementedException();
            }

            // Commit writes synchronously, and each call uses its own editor, so every write is
            // persisted on its own.
            editor.Commit();
        }

        #endregion

        private ISharedPreferences GetSharedPreferences(string preferenceName)
        {
            return _context.GetSharedPreferences(preferenceName, FileCreationMode.Private);
        }

        private ISharedPreferencesEditor GetSharedPreferencesEditor(string preferenceName)
        {
            var prefs = GetSharedPreferences(preferenceName);

            return prefs.Edit();
        }
    }
}
