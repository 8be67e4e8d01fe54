/*
 * Lets the player pick the ball material with three toggle buttons that behave as a radio group.
 * The constructor checks the button that matches the stored restitution. Each click leaves only
 * the clicked button checked and writes the matching restitution to Settings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Labyrinth.Model;

namespace Labyrinth
{
    public partial class SettingsView : PhoneApplicationPage
    {
        private List<ToggleButton> Buttons = new List<ToggleButton>();

        public SettingsView()
        {
            InitializeComponent();
            this.Buttons.Add(this.metal);
            this.Buttons.Add(this.wood);
            this.Buttons.Add(this.ruber);

            // If the stored value matches none of the three, no button starts checked.
            if(Labyrinth.Model.Settings.BallRestitution == Labyrinth.Model.Restitutions.RUBBER)
            {
                this.ruber.IsChecked = true;
            }
            if (Labyrinth.Model.Settings.BallRestitution == Labyrinth.Model.Restitutions.WOOD)
            {
                this.wood.IsChecked = true;
            }
            if (Labyrinth.Model.Settings.BallRestitution == Labyrinth.Model.Restitutions.METAL)
            {
                this.metal.IsChecked = true;
            }
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            var tb = sender as ToggleButton;

            // Clicking an already checked button unchecks it by default; checking it again and
            // returning keeps one option selected without changing the setting.
            if (!tb.IsChecked.Value)
            {
                tb.IsChecked = true;
                return;
            }

            this.Buttons.ForEach(t => t.IsChecked = false);
            tb.IsChecked = true;

            // Matches by control name; any button other than ruber or wood selects metal.
            if(tb.Name == "ruber")
            {
                Labyrinth.Model.Settings.BallRestitution = Restitutions.RUBBER;
            }
            else if (tb.Name == "wood")
            {
                Labyrinth.Model.Settings.BallRestitution = Restitutions.WOOD;
            }
            else
            {
                Labyrinth.Model.Settings.BallRestitution = Restitutions.METAL;

            }
        }

        private void OnMain(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/MainPage.xaml",UriKind.Relative));
        }
    }
}
