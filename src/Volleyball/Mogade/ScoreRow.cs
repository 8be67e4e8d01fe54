/*
 * Builds one leaderboard row with rank + 1 and the user name on the left, and the points shown as
 * a time 300 pixels to the right.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using global::Mogade;


namespace Volleyball.Mogade
{
    public class ScoreRow : Grid
    {
        public ScoreRow(Score score, int rank)
        {
            TextBlock user = new TextBlock() { Text = (rank + 1) + ". " + score.UserName, FontSize = 20};
            // Points are treated as whole seconds: 75 points displays as "00:01:15".
            TextBlock point = new TextBlock() { Text = new TimeSpan(0, 0, (int)score.Points).ToString(), Margin = new Thickness(300, 0, 0, 0) , FontSize = 20};
            Children.Add(user);
            Children.Add(point);
        }
    }
}
