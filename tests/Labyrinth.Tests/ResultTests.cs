/*
 * Opens the result page with a finishing time, given in TimeSpan ticks, and a level in the query
 * string. It checks the shown time and message and the best time kept in storage. It also checks
 * the ranks returned for submitted scores, the best time surviving a relaunch, the page's buttons,
 * and the leaderboard's order. The first test resets level 2's best time in memory and storage at
 * the end so later tests start from zero.
 */
using System;
using System.Linq;
using Labyrinth.Model;
using WindowsPhone;
using Xunit;

namespace Labyrinth.Tests
{
    public class ResultTests : PhoneTest
    {
        /// <summary>
        /// Reads from storage rather than memory; Single throws if the id is missing or appears
        /// twice.
        /// </summary>
        private static TimeSpan StoredBestTime(int id)
        {
            return StoredLevels().Single(level => level.Id == id).BestTime;
        }

        [Fact]
        public void AResultShowsTheTimeKeepsTheBestTimeAndSendsTheScore()
        {
            // A zero best time lets 42 seconds count as a personal best.
            LevelManager.Instance.Levels.Single(level => level.Id == 2).BestTime = TimeSpan.Zero;
            Settings.UserName = "Dan";
            // TimeSpan.FromSeconds(42).Ticks is 420000000; the page shows it as "00:00:42".
            Go("/Successful.xaml?time=" + TimeSpan.FromSeconds(42).Ticks + "&level=2");
            Assert.Contains("TextBox #ElapsedTimeBox \"00:00:42\"", Screen);
            Assert.Contains("\"Congratulations / Wow, that was an all-time personal best! / Your best score today!\"", Screen);
            Assert.Equal(TimeSpan.FromSeconds(42), StoredBestTime(2));

            // 50 seconds is slower than the stored 42, so the message shows ranks instead, and the
            // best time stays 42.
            Go("/Successful.xaml?time=" + TimeSpan.FromSeconds(50).Ticks + "&level=2");
            Assert.Contains("\"Congratulations / Daily Rank: 1 / Overall Rank: 1 / \"", Screen);
            Assert.Equal(TimeSpan.FromSeconds(42), StoredBestTime(2));

            // 30 seconds beats 42 and replaces it in storage.
            Go("/Successful.xaml?time=" + TimeSpan.FromSeconds(30).Ticks + "&level=2");
            Assert.Equal(TimeSpan.FromSeconds(30), StoredBestTime(2));
            // After a relaunch the list must show 00:00:30, loaded from storage.
            Engine.Relaunch();
            Go("/LevelSelection.xaml");
            Assert.Contains("TextBlock \"Level 2\"\n          TextBlock \"00:00:30\"", Screen.Replace("\r", ""));

            // Only the buttons are checked from here on; each tap needs the result page reopened
            // because it navigates away.
            Go("/Successful.xaml?time=0&level=2");
            Do("tap Next game");
            Assert.Equal("Navigated to /GamePage.xaml?level=2", Printed(1));
            Go("/Successful.xaml?time=0&level=2");
            Do("tap Main menu");
            Assert.IsType<MainPage>(Engine.Page);
            Go("/Successful.xaml?time=0&level=2");
            Do("tap Level selection");
            Assert.IsType<LevelSelection>(Engine.Page);
            LevelManager.Instance.Levels.Single(level => level.Id == 2).BestTime = TimeSpan.Zero;
            LevelManager.Instance.SaveLevels();
        }

        [Fact]
        public void TheLeaderboardListsEachLevelsScoresTheFasterFirst()
        {
            Settings.UserName = "Bea";
            Go("/Successful.xaml?time=" + TimeSpan.FromSeconds(20).Ticks + "&level=3");
            Settings.UserName = "Cal";
            Go("/Successful.xaml?time=" + TimeSpan.FromSeconds(12).Ticks + "&level=3");
            Go("/MainPage.xaml");
            Do("tap Leaderboard");
            // Cal's 12 seconds is listed first as "1." and Bea's 20 seconds second as "2.".
            Assert.Contains("TextBlock \"Level 3\"\n      ScoreRow\n        TextBlock \"1. Cal\"\n        TextBlock \"00:00:12\"\n      ScoreRow\n        TextBlock \"2. Bea\"\n        TextBlock \"00:00:20\"", Screen.Replace("\r", ""));
        }
    }
}
