/*
 * Code-behind for the level list page. It keeps the screen from dimming while the page exists, and
 * asks its view model to check for new levels once loaded. Tapping a level is checked in order: a
 * locked level shows a message, a trial install past level 3 opens a purchase popup, and anything
 * else opens GamePage with the level id in the query string. The popup's buttons either close it
 * or open the store details page.
 */
using System;
using System.Windows;
using Labyrinth.Mogade;
using Labyrinth.Model;
using Labyrinth.ViewModel;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Primitives;

namespace Labyrinth
{
    public partial class LevelSelection : PhoneApplicationPage
    {
        LevelSelectionViewModel _viewModel;

        public LevelSelection()
        {
            InitializeComponent();

            // The view model comes from the page's DataContext, so Init relies on the XAML setting
            // it to a LevelSelectionViewModel.
            _viewModel = DataContext as LevelSelectionViewModel;

            try
            {
                // Any InvalidOperationException from changing the idle mode is swallowed, so the
                // page is still built without that setting.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
            catch (InvalidOperationException) { }
        }

        void OnBack(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        private void Init(object sender, RoutedEventArgs e)
        {
            _viewModel.CheckNewLevels();
        }

        private void StartGame(object sender, ListBoxItemTapEventArgs e)
        {         
            // Each list item's DataContext is the LevelViewModel of the tapped row.
            var vm = (e.Item as FrameworkElement).DataContext as LevelViewModel;

            var number = vm.Id;

            // Settings.Level is the highest unlocked id: with Settings.Level 5, level 5 opens and
            // level 6 shows this message.
            if (number > Settings.Level)
            {
                MessageBox.Show("This level is still locked. Play all previous levels to unlock this one.");
                return;
            }

            // The lock check comes first, so a trial user tapping a locked level 4 sees the lock
            // message rather than the purchase popup.
            if (IsTrial() && number > 3)
            {
                TrialWindow.IsOpen = true;
                return;
            }
            
            // Level 7, for example, navigates to "/GamePage.xaml?level=7".
            NavigationService.Navigate(new Uri("/GamePage.xaml?level=" + number, UriKind.Relative));                     
        }

        private static bool IsTrial()
        {
            var license = new LicenseInformation();
            return license.IsTrial();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            TrialWindow.IsOpen = false;
        }

        private void OnBuy(object sender, RoutedEventArgs e)
        {
            var detailsTask = new MarketplaceDetailTask();
            detailsTask.Show();
        }
    }
}
