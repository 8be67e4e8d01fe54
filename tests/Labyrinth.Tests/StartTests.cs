/*
 * Checks what the launch leaves behind: the Mogade client, its start log, and the root frame shown
 * as the root visual. It then checks that each main menu button opens its page and that Contact
 * composes the feedback mail. The settings page must write to Settings, and those values must
 * survive Engine.Relaunch. The Rules page must lead back to the main menu. An exception thrown
 * while a page handles its navigation must end in the app's own handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Labyrinth.Model;
using WindowsPhone;
using Xunit;

namespace Labyrinth.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void LaunchMakesTheMogadeClientLogsTheStartAndShowsTheMainPage()
        {
            Assert.NotNull(((App)Application.Current).Mogade);
            Assert.Contains("Mogade: application start", Engine.Printed);
            Assert.Same(((App)Application.Current).RootFrame, Application.Current.RootVisual);
            Go("/MainPage.xaml");
            Assert.IsType<MainPage>(Engine.Page);
            Assert.DoesNotContain("(busy)", Screen);
        }

        [Fact]
        public void MainMenuOpensEachPageAndComposesTheContactMail()
        {
            // Keys are the main menu button texts; the menu is reopened before each tap because
            // every tap navigates away.
            var pages = new Dictionary<string, Type> { { "Play", typeof(LevelSelection) }, { "Settings", typeof(SettingsView) }, { "Rules", typeof(Rules) }, { "Leaderboard", typeof(LeaderboardPage) } };
            foreach (var page in pages)
            {
                Go("/MainPage.xaml");
                Do("tap " + page.Key);
                Assert.IsType(page.Value, Engine.Page);
            }
            Go("/MainPage.xaml");
            Do("tap Contact");
            Assert.Equal("EmailComposeTask: to dev@labyrinth-levels.example, subject \"Labyrinth Feedback\"", Printed(1));
        }

        [Fact]
        public void SettingsReachTheModelAndSurviveANewLaunch()
        {
            Go("/SettingsView.xaml");
            // Keys are the names the settings page uses for its material choices, both as tap
            // targets and as element ids.
            var materials = new Dictionary<string, float> { { "wood", Restitutions.WOOD }, { "ruber", Restitutions.RUBBER }, { "metal", Restitutions.METAL } };
            foreach (var material in materials)
            {
                Do("tap " + material.Key);
                // Exactly one line may be checked, and its second word must be the tapped id, for
                // example "#wood".
                Assert.Equal(new[] { "#" + material.Key }, Screen.Split('\n').Where(line => line.Contains("[checked]")).Select(line => line.Trim().Split(' ')[1]));
                Assert.Equal(material.Value, Settings.BallRestitution);
            }
            // BallRestitution typed as 50 becomes 0.5f. The last "type UserName" with no text
            // still leaves the name "Ann", as the next assert shows.
            Do("type BallSpeed 300", "type BallRestitution 50", "type UserName Ann", "type UserName");
            Assert.Equal("Ann", Settings.UserName);

            Engine.Relaunch();
            Assert.Equal(300f, Settings.BallSpeed);
            Assert.Equal(0.5f, Settings.BallRestitution);
            Assert.Equal("Ann", Settings.UserName);
            Go("/SettingsView.xaml");
            Assert.Contains("TextBox #UserName \"Ann\"", Screen);
            Assert.Contains("Slider #BallSpeed value 300", Screen);
            // Restores the speed and material the other tests expect.
            Settings.BallSpeed = 200;
            Settings.BallRestitution = Restitutions.METAL;
        }

        [Fact]
        public void RulesLeadBackToTheMainMenu()
        {
            Go("/Rules.xaml");
            Assert.Contains("Tilt the phone", Screen);
            Do("tap Main menu");
            Assert.IsType<MainPage>(Engine.Page);
        }

        [Fact]
        public void AnExceptionOutOfAHandlerReachesTheAppsHandler()
        {
            // "soon" is not a tick count. The page shows the unexpected-error message box, and
            // then Mogade logs the unhandled exception as the last printed line.
            Go("/Successful.xaml?time=soon&level=1");
            Assert.Contains("MessageBox: An unexpected error occured during execution: ", Printed(2));
            Assert.StartsWith("Mogade: error unhandled exception: ", Printed(1));
        }
    }
}
