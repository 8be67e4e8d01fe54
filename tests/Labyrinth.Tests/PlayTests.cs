/*
 * Plays levels through the engine by setting the ball's material and speed, opening GamePage and
 * tilting. It then ticks frames and reads where the ball sprite was drawn from the screen text.
 * The tests cover the level list's colours and best times, the lock and the trial purchase offer,
 * and reaching the goal. They also cover walls, holes, the idle timeout and how each material
 * bounces. Tests that change Settings.Level or LevelManager's level list set them back, because
 * later tests share the same running app.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Labyrinth.@base;
using Labyrinth.Model;
using Microsoft.Phone.Shell;
using WindowsPhone;
using Xunit;

namespace Labyrinth.Tests
{
    public class PlayTests : PhoneTest
    {
        /// <summary>
        /// Speed is fixed at 200 so that the positions asserted below stay comparable. The tilt (0,
        /// -1, 0) moves the ball down the screen: its y rises from 80 towards 380 in the tests.
        /// </summary>
        private static void Play(int level, float restitution)
        {
            Settings.BallRestitution = restitution;
            Settings.BallSpeed = 200;
            Go("/GamePage.xaml?level=" + level);
            Do("tilt 0 -1 0");
        }

        /// <summary>
        /// Where the last frame drew the ball (its sprite's top left corner) and with what alpha.
        /// </summary>
        private static int[] Ball(string texture = "Ball")
        {
            // Takes the first draw line for that texture. For example, "drawn: Ball at 220,80
            // alpha 255" gives [220, 80, 255]. It returns null when the texture was not drawn,
            // such as asking for "Ball" while the rubber ball is in play.
            var match = Regex.Match(Screen, "drawn: " + texture + @" at (\d+),(\d+) alpha (\d+)");
            return match.Success ? new[] { int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value), int.Parse(match.Groups[3].Value) } : null;
        }

        [Fact]
        public void LevelListShowsEachLevelWithItsBestTimeAndOnlyTheUnlockedOnesOpen()
        {
            Settings.Level = 1;
            // A best time of 1:05 is set in memory only so the list shows "00:01:05"; it is reset
            // to zero at the end.
            LevelManager.Instance.Levels.Single(level => level.Id == 3).BestTime = new TimeSpan(0, 1, 5);
            Go("/MainPage.xaml");
            Do("tap Play");
            var screen = Screen;
            // With Settings.Level at 1, level 1 is drawn on the #FF801717 background and level 2
            // on #FFA9A9A9 with a zero time.
            Assert.Contains("Grid background #FF801717\n          TextBlock \"Level 1\"", screen.Replace("\r", ""));
            Assert.Contains("Grid background #FFA9A9A9\n          TextBlock \"Level 2\"\n          TextBlock \"00:00:00\"", screen.Replace("\r", ""));
            Assert.Contains("TextBlock \"Level 3\"\n          TextBlock \"00:01:05\"", screen.Replace("\r", ""));
            LevelManager.Instance.Levels.Single(level => level.Id == 3).BestTime = TimeSpan.Zero;
        }

        [Fact]
        public void StartingALevelHonoursTheLockAndTheTrial()
        {
            Settings.Level = 1;
            Go("/LevelSelection.xaml");
            Assert.Equal(IdleDetectionMode.Disabled, PhoneApplicationService.Current.UserIdleDetectionMode);
            Assert.Equal(IdleDetectionMode.Enabled, PhoneApplicationService.Current.ApplicationIdleDetectionMode);
            Do("tap Level 2");
            Assert.Equal("MessageBox: This level is still locked. Play all previous levels to unlock this one.", Printed(1));
            Do("tap Level 1");
            Assert.Equal("Navigated to /GamePage.xaml?level=1", Printed(1));

            // Level 4 is added only when absent, and the finally block removes it only in that
            // case, so a downloaded level 4 is left alone.
            var added = LevelManager.Instance.Levels.All(level => level.Id != 4);
            if (added)
            {
                LevelManager.Instance.Levels.Add(new Level { Id = 4, Name = "Level 4" });
            }
            try
            {
                Settings.Level = 4;
                Go("/LevelSelection.xaml");
                Do("tap Level 4");
                // Tapping level 4 keeps the selection page open and offers Buy instead of
                // navigating.
                Assert.IsType<LevelSelection>(Engine.Page);
                Do("tap Buy");
                Assert.Equal("MarketplaceDetailTask: the app's marketplace page", Printed(1));
                Do("tap Cancel");
                // Cancel removes the Buy offer, and the next tap opens an unlocked level normally.
                Assert.DoesNotContain("Buy", Screen);
                Do("tap Level 3");
                Assert.Equal("Navigated to /GamePage.xaml?level=3", Printed(1));
            }
            finally
            {
                Settings.Level = 1;
                if (added)
                {
                    LevelManager.Instance.Levels.RemoveAll(level => level.Id == 4);
                }
            }
        }

        [Fact]
        public void TiltingDownOnLevelOneReachesTheGoalAndUnlocksLevelTwo()
        {
            Settings.Level = 1;
            Play(1, Restitutions.METAL);
            Do("tick 5");
            // After 5 frames the ball is still at its start position, 220,80; the hole test
            // expects the ball to return there.
            Assert.Equal(new[] { 220, 80 }, Ball().Take(2));
            Do("tick 200");
            Assert.IsType<Successful>(Engine.Page);
            Assert.Matches(@"^Navigated to /Successful\.xaml\?time=\d+&level=1$", Printed(1));
            // Reaching the goal raises the unlocked level to 2, so it is set back to 1 for the
            // other tests.
            Assert.Equal(2, Settings.Level);
            Settings.Level = 1;
            // Once GamePage is left, no accelerometer is running, and the engine prints that there
            // is nothing to tilt.
            Do("tilt 0 -1 0");
            Assert.Equal("Nothing to tilt: no accelerometer is started", Printed(1));
        }

        [Fact]
        public void AWallStopsTheBall()
        {
            Play(3, Restitutions.METAL);
            Do("tick 150");
            // On level 3 a wall holds the ball at x 40 with y between 255 and 260.
            Assert.Equal(40, Ball()[0]);
            Assert.InRange(Ball()[1], 255, 260);
        }

        [Fact]
        public void TheBallThatReachesAHoleFadesAndStartsAgain()
        {
            Play(2, Restitutions.METAL);
            // Level 2 has the ball drawn at 220,380 with an alpha strictly between 0 and 255 while
            // it fades. It is then drawn at 220,80 again within 40 frames, still on GamePage.
            Assert.True(TickUntil("drawn: Ball at 220,380", 100));
            Assert.InRange(Ball()[2], 1, 254);
            Assert.True(TickUntil("drawn: Ball at 220,80", 40));
            Assert.IsType<GamePage>(Engine.Page);
        }

        [Fact]
        public void SixMinutesWithoutAFallLeadBackToTheMainMenu()
        {
            Play(1, Restitutions.METAL);
            // A tilt of (0, 0, -1) gives no sideways pull. The page must still be GamePage after
            // 10790 frames and MainPage within 20 more, which is the timeout the test name calls
            // six minutes.
            Do("tilt 0 0 -1", "tick 10790");
            Assert.IsType<GamePage>(Engine.Page);
            Do("tick 20");
            Assert.IsType<MainPage>(Engine.Page);
        }

        [Fact]
        public void TheChosenMaterialGivesTheBallItsTextureAndBounce()
        {
            // Each material plays level 3 for 120 frames. lowest keeps the largest y seen. Once
            // that reaches the wall at 255 or more, highest keeps the smallest y from then on, so
            // lowest - highest is the rebound height. For example, 258 - 250 = 8. ToArray runs
            // metal first, then rubber.
            var rebound = new[] { Restitutions.METAL, Restitutions.RUBBER }.Select(material =>
            {
                Play(3, material);
                var texture = material == Restitutions.METAL ? "Ball" : "rubber_ball";
                var lowest = 0;
                var highest = int.MaxValue;
                for (int frame = 0; frame < 120; frame++)
                {
                    Do("tick");
                    // A frame without that texture counts as y 0.
                    var y = Ball(texture) == null ? 0 : Ball(texture)[1];
                    lowest = Math.Max(lowest, y);
                    if (lowest >= 255)
                    {
                        highest = Math.Min(highest, y);
                    }
                }
                return lowest - highest;
            }).ToArray();
            // Metal must bounce at least a pixel but no more than half as high as rubber.
            Assert.InRange(rebound[0], 1, rebound[1] / 2);
        }
    }
}
