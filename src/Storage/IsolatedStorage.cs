/*
 * Typed reads and writes of single named values in the application's isolated storage settings.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;

namespace Labyrinth.Storage
{
    public static class IsolatedStorage
    {
        public static TT Read<TT>(string name)
        {
            return Read(name, default(TT));
        }

        public static TT Read<TT>(string name, TT defaultValue)
        {
            IsolatedStorageSettings setting = IsolatedStorageSettings.ApplicationSettings;
            TT retval;
            // A missing settings object or key gives the default; Read<TT>(name) uses default(TT),
            // for example 0 for int.
            if ((setting == null) || (!setting.TryGetValue(name, out retval)))
            {
                return defaultValue;
            }
            return retval;
        }

        public static void Write<TT>(string name, TT value)
        {
            IsolatedStorageSettings setting = IsolatedStorageSettings.ApplicationSettings;
            if (setting == null)
            {
                return;
            }
            // Existing keys are overwritten and new ones are added.
            if (setting.Contains(name))
            {
                setting[name] = value;
            }
            else
            {
                setting.Add(name, value);
            }
            // Every write is saved at once, so each setter call costs a save.
            setting.Save();
        }
    }
}
