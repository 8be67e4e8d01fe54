/*
 * Gives derived phone pages a shortcut to the leaderboard client held by the running App.
 */
using System.Windows;

using Microsoft.Phone.Controls;

using global::Mogade.WindowsPhone;

namespace Labyrinth
{
    public class BasePage : PhoneApplicationPage
    {		
        protected IMogadeClient Mogade
        {
            get
            {
                return ((App)Application.Current).Mogade;
            }
        }

    }
}
