/*
 * Drives the level selection page against the level server that the test process serves on
 * loopback. The first test expects two levels on offer, downloads them, and checks that they
 * appear on screen and in storage with ids 1 to 5. It then checks that reopening the page leaves
 * the button disabled. The second test points the setting at a port where nothing answers and
 * expects the connection message with the screen unchanged.
 */
using System.Linq;
using Labyrinth.Model;
using Xunit;

namespace Labyrinth.Tests
{
    public class LevelServerTests : PhoneTest
    {
        [Fact]
        public void TheLevelListOffersAndDownloadsTheServersNewLevels()
        {
            Go("/LevelSelection.xaml");
            Do("wait 2");
            // Carriage returns are stripped and a newline is appended, so the expected text, which
            // ends in a newline, also matches when the button is the screen's last line.
            Assert.Contains("Button #DownloadButton \"Download new levels (2 available)\"\n", Screen.Replace("\r", "") + "\n");

            Do("tap DownloadButton", "wait 3");
            Assert.Contains("TextBlock \"Level 4\"", Screen);
            Assert.Contains("TextBlock \"Level 5\"", Screen);
            Assert.DoesNotContain("(busy)", Screen);
            // Ids are read from persistent storage and sorted, so the assert does not depend on
            // the order in which the downloads were saved.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, StoredLevels().Select(level => level.Id).OrderBy(id => id));

            Go("/LevelSelection.xaml");
            Do("wait 2");
            Assert.Contains("Button #DownloadButton \"No new levels to download\" (disabled)", Screen);
        }

        [Fact]
        public void ALevelServerThatCannotBeReachedShowsTheConnectionMessage()
        {
            // Nothing is expected to listen on port 1 of the loopback address, so the request
            // fails to connect.
            Settings.LevelServer = "http://127.0.0.1:1/labyrinth/";
            try
            {
                Go("/LevelSelection.xaml");
                var before = Screen;
                Do("wait 2");
                Assert.Equal("MessageBox: An error occured when trying to establish a connection to your server. Please try again later.", Printed(1));
                Assert.Equal(before, Screen);
            }
            finally
            {
                // Restores the served address, because every test shares one app and later tests
                // need the working server.
                Settings.LevelServer = Phone.LevelServer;
            }
        }
    }
}
