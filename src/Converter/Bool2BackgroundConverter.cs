/*
 * Maps a bool to a background brush for data binding: true gives an opaque dark red brush and
 * false a dark gray one. Converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Labyrinth.Converter
{
    public class Bool2BackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast requires a non-null bool value.
            bool b = (bool) value;

            if (b)
            {
                return new SolidColorBrush( Color.FromArgb(0xFF, 0x80, 0x17, 0x17));
            }

            return new SolidColorBrush(Colors.DarkGray);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
