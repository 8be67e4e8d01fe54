/*
 * Static access to user settings and best times. Simple values go through IsolatedStorage.Read and
 * Write, which return a default when nothing is stored, and they are read from storage on every
 * get. Best times per level are the one cached value: the static constructor loads them from the
 * Highscores file, and the Highscores setter saves them back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Labyrinth.Storage;

namespace Labyrinth.Model
{
    public static class Settings
    {

        static Settings()
        {
            _highscores =
                PersistentStorageProvider.ReadSerializedObject("Highscores",
                                                               typeof(Dictionary<int, TimeSpan>)) as
                Dictionary<int, TimeSpan>;
            // A missing or unreadable file gives an empty table.
            if (_highscores == null)
                _highscores = new Dictionary<int, TimeSpan>();
        }

        public static int CurrentLevel
        {
            get
            {
                return IsolatedStorage.Read<int>("CurrentLevel", 1);
            }
            set
            {
                IsolatedStorage.Write<int>("CurrentLevel", value);
            }
        }

        public static float BallSpeed
        {
            get
            {
                return IsolatedStorage.Read<float>("BallSpeed", 200f);
            }
            set
            {
                IsolatedStorage.Write<float>("BallSpeed", value);
            }
        }

        public static float BallRestitution
        {
            get
            {
                return IsolatedStorage.Read<float>("BallRestitution", Restitutions.METAL);
            }
            set
            {
                IsolatedStorage.Write<float>("BallRestitution", value);
            }
        }



        /// <summary>
        /// LevelViewModel enables each level whose Id is at most this value; the default is 1.
        /// </summary>
        public static int Level
        {
            get
            {
                // In the design tool, storage is not read and level 1 is reported.
                if (DesignerProperties.IsInDesignTool)
                    return 1;

                return IsolatedStorage.Read<int>("Level", 1);
            }
            set
            {
                IsolatedStorage.Write<int>("Level", value);
            }
        }

        private static Dictionary<int, TimeSpan> _highscores;

        public static Dictionary<int, TimeSpan> Highscores
        {
            // The returned dictionary is the live cache; changes made to it are written only when
            // a dictionary is assigned through the setter.
            get
            {
                return _highscores;
            }
            set
            {
                // Null is ignored, which keeps the current table and file.
                if (value != null)
                {
                    _highscores = value;
                    PersistentStorageProvider.SaveSerializedObject(value, "Highscores");
                }
            }
        }

        public static string LevelServer
        {
            get
            {
                return IsolatedStorage.Read<string>("LevelServer", "http://wp7.labyrinth-levels.example/labyrinth/");
            }
            set
            {
                IsolatedStorage.Write<string>("LevelServer", value);
            }
        }

        public static string UserName
        {
            get
            {
                return IsolatedStorage.Read<string>("UserName", "anonymous");
            }
            set
            {
                // Null or empty names are not written, so the stored name (or anonymous) stays.
                if (!String.IsNullOrEmpty(value))
                    IsolatedStorage.Write<string>("UserName", value);
            }
        }
    }
}
