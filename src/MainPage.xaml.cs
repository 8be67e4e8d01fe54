/*
 * Code for the main menu page. Its click handlers open level selection, settings, rules or the
 * leaderboard, or start an email compose screen. The constructor turns idle detection on.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace Labyrinth
{
    public partial class MainPage : PhoneApplicationPage
    {

        public MainPage()
        {
            InitializeComponent();
            // Setting the mode can throw InvalidOperationException, which is ignored so the page
            // still builds.
            try
            {
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
            }
            catch (InvalidOperationException)
            {
            }
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The busy indicator stays on until Init clears it.
            BusyIndicator.IsRunning = true;
            NavigationService.Navigate(new Uri("/LevelSelection.xaml", UriKind.Relative));
        }

        private void SettingsClick(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/SettingsView.xaml", UriKind.Relative));
        }

        private void OnContact(object sender, RoutedEventArgs e)
        {
            // Any failure from the compose task is swallowed so the menu stays usable.
            try
            {
                var email = new EmailComposeTask();
                email.Subject = "Labyrinth Feedback";
                email.To = "dev@labyrinth-levels.example";
                email.Show();
            }
            catch (Exception)
            {
        
            }
        }

        private void OnRules(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Rules.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Stops the busy indicator that Button_Click started.
        /// </summary>
        private void Init(object sender, RoutedEventArgs e)
        {
            BusyIndicator.IsRunning = false;
        }

        private void OnLeaderboard(object sender, RoutedEventArgs e)
        {
            // Without a network the leaderboard page is not opened, and a message is shown
            // instead.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                MessageBox.Show("No network available. Please check internet connection.");
                return;
            }
            NavigationService.Navigate(new Uri("/LeaderboardPage.xaml", UriKind.Relative));
        }
    }
}
