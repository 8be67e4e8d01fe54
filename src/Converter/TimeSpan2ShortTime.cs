/*
 * One-way binding converter that shows a TimeSpan as hours, minutes and seconds.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Labyrinth.Converter
{
public class TimeSpan2ShortTime : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed TimeSpan; any other value makes the cast throw.
            var ts = (TimeSpan)value;
            // Fractions are cut off and days dropped, so 1.02:03:04.9 becomes 02:03:04.
            return ts.ToString(@"hh\:mm\:ss");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
