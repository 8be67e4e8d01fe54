/*
 * Backs the level selection page: it lists the levels LevelManager holds and downloads more from
 * the server named by Settings.LevelServer. CheckNewLevels asks the server for its level count and
 * sets the download text and button state. DownloadCommand then fetches one level file at a time,
 * and each completion starts the next until the count is used up or something fails. The single
 * _client field means only one request runs at a time; each handler unhooks itself and drops the
 * client when it finishes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Labyrinth.Model;
using Labyrinth.Storage;
using Telerik.Windows.Controls;



namespace Labyrinth.ViewModel
{
   
	public class LevelSelectionViewModel : ViewModelBase
    {
        private WebClient _client;
        /// <summary>
        /// Levels still to fetch in the current run; it drops by one per level and is forced to 0
        /// on failure.
        /// </summary>
        private int availableLevels;
        /// <summary>
        /// Total level count last reported by the server.
        /// </summary>
        private int remainingLevels;

        private ObservableCollection<LevelViewModel> _levels = new ObservableCollection<LevelViewModel>();

        public ObservableCollection<LevelViewModel> Levels
        {
            get { return _levels; }
            set { _levels = value; }
        }

        private string _downloadNew;
        private bool _isBusy;
        private string _downloadText;
        public string DownloadNew
        {
            get { return _downloadNew; }
            set { 
                _downloadNew = value;
                OnPropertyChanged("DownloadNew");
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { 
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public string DownloadText
        {
            get { return _downloadText; }
            set { 
                _downloadText = value;
                OnPropertyChanged("DownloadText");
            }
        }
        private bool _isDownloadEnabled;

        public bool IsDownloadEnabled
        {
            get { return _isDownloadEnabled; }
            set { 
                _isDownloadEnabled = value;
                OnPropertyChanged("IsDownloadEnabled");
            }
        }


        public LevelSelectionViewModel()
        {
           InitializeLevels();

            DownloadCommand = new RelayCommand<RoutedEventArgs>(DownloadLevels);

            DownloadNew = String.Format("Download new levels (?)");
        }

        private void DownloadLevels(RoutedEventArgs obj)
        {
            // When nothing is left, or CheckNewLevels has not run, this only clears the busy
            // state.
            if (availableLevels <= 0)
            {
                IsBusy = false;
                return;
            }
                
            // The next file is numbered one past the local count, so with 10 levels it asks for
            // Level11.xml.
            string url = String.Format(
                            "{0}Level{1}.xml",
                            Settings.LevelServer, LevelManager.Instance.Levels.Count + 1);
            IsBusy = true;

            _client = new WebClient();
            _client.DownloadStringCompleted += LevelReceived;
            _client.DownloadStringAsync(new Uri(url, UriKind.Absolute));
        }

        private void LevelReceived(object sender, DownloadStringCompletedEventArgs e)
        {
            // The handler unhooks itself first so it runs once per request.
            _client.DownloadStringCompleted -= LevelReceived;
            _client = null;
            // A failed download stops the run but leaves availableLevels unchanged, so a later
            // command starts again from the same level.
            if (e.Error != null)
            {
                IsBusy = false;
                return;
            }
            var levelData = e.Result;

            try
            {

                var level = PersistentStorageProvider.Deserialize(typeof(Labyrinth.@base.Level), levelData) as Labyrinth.@base.Level;
                if (level == null)
                    throw new FormatException("Level data could not be read.");
                // A level whose Id is already present is refused, which also ends the run through
                // the catch.
                if (LevelManager.Instance.Levels.FirstOrDefault(existing => existing != null && existing.Id == level.Id) != null)
                    throw new FormatException("Level already exists.");
                    // AddLevel saves the list, and the new count sets the next file number.
                    LevelManager.Instance.AddLevel(level);

                var newLevel = new LevelViewModel(level);
                    
                Levels.Add(newLevel);
                availableLevels--;

                // The shown count is the server total minus the local count, so 12 on the server
                // and 11 local shows 1.
                DownloadNew = String.Format("Download new levels ({0} available)", remainingLevels -
                    LevelManager.Instance.Levels.Count);
            }
            catch (Exception)
            {
               // Any failure ends the chain.
               availableLevels = 0;
            }
            // Chaining from the completion handler keeps downloads in sequence. With 12 levels on
            // the server and 10 local, Level11 and then Level12 are fetched and the run stops.
            if (availableLevels > 0)
            {
                DownloadLevels(null);
            }
            else
            {
                IsBusy = false;
            }
        }

        public void CheckNewLevels()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
                return;

            _client = new WebClient();
            _client.DownloadStringCompleted += client_DownloadStringCompleted;
            // Adding the current tick count makes every request URL differ, so a cached Levels.txt
            // is not reused.
            _client.DownloadStringAsync(
                new Uri(
                    Settings.LevelServer + "Levels.txt?nochache=" + DateTime.Now.Ticks,
                    UriKind.Absolute));
        }

        void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            _client.DownloadStringCompleted -= client_DownloadStringCompleted;
            _client = null;
            if (e.Error != null)
            {
                IsBusy = false;
                MessageBox.Show("An error occured when trying to establish a connection to your server. Please try again later.");
                return;
            }
            try
            {
                // The file must hold only an integer; anything else makes Parse throw, and the
                // catch rethrows it. For example, 12 on the server with 10 local gives 2
                // available.
                var levelCount = Int32.Parse(e.Result);
                var available = levelCount - LevelManager.Instance.Levels.Count;
                availableLevels = available;
                remainingLevels = levelCount;
                if (available != 0)
                {
                    DownloadNew = String.Format("Download new levels ({0} available)", available);
                    IsDownloadEnabled = true;
                }
                else
                {
                    DownloadNew = String.Format("No new levels to download", available);
                        IsDownloadEnabled = false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs once from the constructor; LevelReceived appends later additions.
        /// </summary>
        private void InitializeLevels()
        {
            foreach (var level in LevelManager.Instance.Levels)
            {
                var svm = new LevelViewModel(level);

                Levels.Add(svm);
            }
        }

        public ICommand DownloadCommand { get; set; }
        public ICommand CloseCommand { get; set; }
    }
}
