/*
 * Holds the app's single list of levels. The list is built on first use from levels saved in
 * isolated storage plus levels shipped as resources, and it is written back whenever it changes.
 * Instance creates the one manager lazily, and Levels runs LoadLevels on its first read. AddLevel
 * and SaveLevels persist the whole list under the name Levels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Serialization;
using Labyrinth.@base;
using Labyrinth.Storage;

namespace Labyrinth.Model
{
    public class LevelManager
    {
        private static LevelManager _instance;
        private List<Level> _levels;

        protected LevelManager()
        {

        }

        public static LevelManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LevelManager();
                }

                return _instance;
            }
        }

        public List<Level> Levels
        {
            get
            {
                // Loaded only once; assigning a list replaces the cache without saving it.
                if (_levels == null)
                {
                    _levels = LoadLevels();
                }
                return _levels;
            }
            set
            {
                _levels = value;
            }
        }

        private List<Level> LoadEmbeddedLevels()
        {
            var levels = new List<Level>();

            XmlSerializer serializer = new XmlSerializer(typeof(Level));
        
            // Resources are probed as level1.xml, level2.xml and so on, and the first missing
            // number ends the loop, so the numbering must have no gaps.
            int idx = 1;
            while (true)
            {
                var streaminfo = Application.GetResourceStream(new Uri("Levels/level" + idx + ".xml", UriKind.RelativeOrAbsolute));
        
                if (streaminfo == null)
                    break;
        
                string data;
                using (StreamReader sr = new StreamReader(streaminfo.Stream))
                {
                    data = sr.ReadToEnd();
                }
        
                // The text is re-encoded as UTF-16 bytes before it is deserialized; a document
                // that yields no Level is skipped.
                MemoryStream memStream = new MemoryStream(Encoding.Unicode.GetBytes(data));
                var level = serializer.Deserialize(memStream) as Level;
                    if (level != null) levels.Add(level);
                idx++;
            }
            return levels;
        }

        private List<Level> LoadIsoStorageLevels()
        {
            return PersistentStorageProvider.ReadSerializedObject("Levels", typeof (List<Level>)) as List<Level>;
        }

        private List<Level> LoadLevels()
        {
            // Stored levels come first; when nothing is stored or the read fails, an empty list is
            // used.
            var retval = LoadIsoStorageLevels() ?? new List<Level>();

            var embeddedLevels = LoadEmbeddedLevels();
            if(embeddedLevels!=null)
                foreach (var embeddedLevel in embeddedLevels)
                {
                    // An embedded level is added only if its Id is not stored yet, so stored
                    // copies win. For example, stored Ids 1,2,5 and embedded Ids 1,2,3 give
                    // 1,2,5,3.
                    if (retval.FirstOrDefault(level => level.Id == embeddedLevel.Id) == null)
                    {
                        retval.Add(embeddedLevel);
                    }
                }

            // A failed save is ignored and the merged list is still returned; the next AddLevel or
            // SaveLevels writes it again.
            try
            {
                PersistentStorageProvider.SaveSerializedObject(retval, "Levels");
            }
            catch (Exception)
            {
            }

            return retval;
        }

        public void AddLevel(Level newLevel)
        {
            // No duplicate Id check happens here, and the whole list is saved after each add.
            Levels.Add(newLevel);
            SaveLevels();
        }

        public void SaveLevels()
        {
            PersistentStorageProvider.SaveSerializedObject(Levels, "Levels");
            
        }
    }
}
