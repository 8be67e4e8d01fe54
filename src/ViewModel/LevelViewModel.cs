/*
 * Display wrapper for one Level on the selection page. It decodes the level's thumbnail, builds
 * its name, copies its best time and decides whether the level can be picked.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using Labyrinth.Model;
using Labyrinth.@base;
using Telerik.Windows.Controls;

namespace Labyrinth.ViewModel
{
    public class LevelViewModel : ViewModelBase
    {
        private TimeSpan _bestTime;
        private bool _isEnabled;

        public LevelViewModel(Level level)
        {
            // Levels without thumbnail bytes keep a null Thumbnail.
            if (level.Thumbnail != null)
            {
                using (var ms = new MemoryStream(level.Thumbnail))
                {
                    // SetSource reads the stream from its start while it is open, and the using
                    // block closes it afterwards.
                    ms.Seek(0, SeekOrigin.Begin);
                    Thumbnail = new BitmapImage();
                    Thumbnail.SetSource(ms);
                }
            }
            Name = "Level " + level.Id;
            BestTime = level.BestTime;

            // Levels at or below Settings.Level are enabled: with Level 3, Ids 1 to 3 are enabled
            // and 4 is not.
            if (Settings.Level >= level.Id)
                IsEnabled = true;
            else
                IsEnabled = false;

            Id = level.Id;
        }

        public BitmapImage Thumbnail { get; set; }

        public string Name { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// Only BestTime and IsEnabled raise change notifications; the other properties are fixed
        /// at construction.
        /// </summary>
        public TimeSpan BestTime
        {
            get { return _bestTime; }
            set
            {
                _bestTime = value; 
                OnPropertyChanged("BestTime");
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value; 
                OnPropertyChanged("IsEnabled");
            }
        }
    }
}
