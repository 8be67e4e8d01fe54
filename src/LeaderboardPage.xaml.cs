/*
 * Builds the leaderboard page: each level gets a panel with its name at once, and its score rows
 * once that level's leaderboard request answers.
 */
using System.Windows;
using System.Windows.Controls;
using Labyrinth.Model;
using Labyrinth.Mogade;
using Volleyball.Mogade;

namespace Labyrinth
{
    public partial class LeaderboardPage : BasePage
    {
        public LeaderboardPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows each level's name, then one ScoreRow a score of its leaderboard, the best first.
        /// </summary>
        private void Init(object sender, RoutedEventArgs e)
        {
            foreach (var level in LevelManager.Instance.Levels)
            {
                var panel = new StackPanel();
                panel.Children.Add(new TextBlock() { Text = level.Name });
                Scores.Children.Add(panel);
                // Rows are added through Dispatcher.BeginInvoke because the reply may arrive off
                // the UI thread; panel is a fresh local on each pass, so each reply fills its own
                // level's panel.
                Mogade.GetLeaderboard(MogadeHelper.LeaderboardId("level" + level.Id), r => Dispatcher.BeginInvoke(() =>
                {
                    for (int rank = 0; r.Success && rank < r.Data.Count; rank++)
                    {
                        panel.Children.Add(new ScoreRow(r.Data[rank], rank));
                    }
                }));
            }
        }
    }
}
