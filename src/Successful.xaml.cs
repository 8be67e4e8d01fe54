/*
 * Shows the result after a finished level. Init reads the elapsed time and level id from the query
 * string. It saves the time as the level's best when it beats the saved one or none exists, then
 * submits the time in whole seconds as a Mogade score. The score response appends rank text to the
 * bound congratulation message. Buttons lead to the next game, the main menu or level selection.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Runtime.CompilerServices;
using Labyrinth.Model;
using Labyrinth.Base;

namespace Labyrinth
{  
    public partial class Successful : PhoneApplicationPage, INotifyPropertyChanged
    {
        private int _currentLevelId;



        public Successful()
        {
            InitializeComponent();
            // The page binds to itself so that changes to GratulationText reach the XAML.
            this.DataContext = this;
            // Sample value shown only in the designer.
            if (DesignerProperties.IsInDesignTool)
            {
                ElapsedTime = new TimeSpan(0, 0, 2, 33, 3);
                this.ElapsedTimeBox.Text = this.ElapsedTime.ToString();
            }
        }

        private void NextGame(object sender, RoutedEventArgs e)
        {
            // Uses the id read from the query string in Init.
            this.NavigationService.Navigate(new Uri("/GamePage.xaml?level=" + _currentLevelId, UriKind.Relative));
         
        }

        private void MainMenu(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        private void Init(object sender, RoutedEventArgs e)
        {
            if (this.NavigationContext.QueryString.Keys.Contains("time"))
            {
                // Rebuilds the TimeSpan from the tick count sent by GamePage; for example,
                // 1530000000 ticks is 153 seconds, shown as 00:02:33.
                this.ElapsedTime = new TimeSpan(long.Parse(this.NavigationContext.QueryString["time"]));
                this.ElapsedTimeBox.Text = this.ElapsedTime.ToString(@"hh\:mm\:ss");
            }
            if (this.NavigationContext.QueryString.Keys.Contains("level"))
            {
                _currentLevelId = int.Parse(this.NavigationContext.QueryString["level"]);
                var currentLevel = LevelManager.Instance.Levels.FirstOrDefault(level => level.Id == _currentLevelId);
                // A zero BestTime means no time has been saved yet, so the first completion is
                // always recorded.
                if (currentLevel.BestTime > ElapsedTime || currentLevel.BestTime == TimeSpan.Zero)
                {
                    currentLevel.BestTime = this.ElapsedTime;
                    LevelManager.Instance.SaveLevels();
                }
            }

            this.GratulationText = "Congratulations" + Environment.NewLine + Environment.NewLine;

            var score = new global::Mogade.Score();

            score.Data = _currentLevelId.ToString();
            // Points are whole seconds with the fraction dropped (153.9 s gives 153); the level id
            // goes into Data and selects a per-level leaderboard.
            score.Points = (int)ElapsedTime.TotalSeconds;
            score.UserName = Settings.UserName;
            (Application.Current as App).Mogade.SaveScore(Mogade.MogadeHelper.LeaderboardId("level"+_currentLevelId), score, ScoreResponseHandler);
        }

        private void ScoreResponseHandler(global::Mogade.Response<global::Mogade.SavedScore> r)
        {
           
            if(!r.Success)
                return;

            // Starts with the ranks; an overall personal best replaces that text, and a daily best
            // is appended after it.
            string text = String.Format("Daily Rank: {0}\r\n Overall Rank: {1}", r.Data.Ranks.Daily, r.Data.Ranks.Overall) + Environment.NewLine;
            if (r.Data.Highs.Overall == true)
            {
                text = "Wow, that was an all-time personal best!" + Environment.NewLine;
            }
            if (r.Data.Highs.Daily == true)
            {
                text += "Your best score today!";
            }
            // Dispatcher.BeginInvoke runs the append on the UI thread, where the bound property is
            // read.
            Dispatcher.BeginInvoke(() => this.GratulationText += text);
        }

        private string _gratulationText;
        public string GratulationText
        {
            get { return _gratulationText; }
            set { _gratulationText = value; OnPropertyChanged("GratulationText"); }
        }

        private void LevelSelection(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/LevelSelection.xaml",UriKind.Relative));
        }

        public TimeSpan ElapsedTime { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            // Raises the event only for a non-empty name when there are subscribers.
            if (!String.IsNullOrEmpty(name) && PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name)); 
            }
        }
    }
}
