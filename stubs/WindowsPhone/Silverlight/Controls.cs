// Stand-in for Silverlight's controls, brushes and navigation on Windows Phone 7.1: the members that the
// app's code and views use, kept as plain values that the emulator prints and changes.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    /// <summary>
    /// At most 98 words here, so only the behaviour that departs from Silverlight is noted.
    /// </summary>
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement _owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            _owner.Attach(item);
        }
    }

    public class Panel : FrameworkElement
    {
        private readonly UIElementCollection _children;

        public Panel()
        {
            _children = new UIElementCollection(this);
        }

        public UIElementCollection Children
        {
            get { return _children; }
        }

        public Brush Background { get; set; }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }

        public double FontSize { get; set; }
    }

    public class Control : FrameworkElement
    {
        public Control()
        {
            IsEnabled = true;
        }

        public bool IsEnabled { get; set; }
    }

    public class ContentControl : Control
    {
        private object _content;

        public object Content
        {
            get { return _content; }
            set
            {
                Detach(_content);
                _content = value;
                Attach(value);
            }
        }
    }

    public class UserControl : ContentControl
    {
    }

    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }

        public NavigationContext NavigationContext { get; internal set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }
    }

    public class Button : ButtonBase
    {
    }

    public class TextBox : Control
    {
        private string _text;

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                // Every set writes straight back through TwoWay bindings, including sets made by
                // code. In Silverlight, a TextBox's Text by default reaches its source only when
                // the box loses focus.
                OnChanged("Text");
            }
        }
    }

    public class Slider : Control
    {
        private double _value;

        public double Value
        {
            get { return _value; }
            set
            {
                _value = value;
                // The value is stored as given. Silverlight's Slider keeps Value between its
                // Minimum and Maximum, and this stub has neither.
                OnChanged("Value");
            }
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public ICommand Command { get; set; }

        public event RoutedEventHandler Click;

        internal virtual void OnClick()
        {
            if (Click != null)
            {
                Click(this, new RoutedEventArgs());
            }
            // The Command gets null for its parameter because this stub has no CommandParameter,
            // unlike Silverlight's ButtonBase, which passes that property to CanExecute and
            // Execute.
            if (Command != null && Command.CanExecute(null))
            {
                Command.Execute(null);
            }
        }
    }

    public class ToggleButton : ButtonBase
    {
        private bool? _isChecked = false;

        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnChanged("IsChecked");
            }
        }

        internal override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }
}

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public override string ToString()
        {
            return String.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }

    public static class Colors
    {
        public static Color DarkGray
        {
            get { return Color.FromArgb(0xFF, 0xA9, 0xA9, 0xA9); }
        }
    }

    public class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// Takes the image's bytes; nothing is decoded, since nothing is drawn.
    /// </summary>
    public class BitmapImage
    {
        public void SetSource(IO.Stream streamSource)
        {
        }
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri, object content)
        {
            Uri = uri;
            Content = content;
        }

        public Uri Uri { get; private set; }

        public object Content { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    public class NavigationContext
    {
        private readonly IDictionary<string, string> _queryString = new Dictionary<string, string>();

        public IDictionary<string, string> QueryString
        {
            get { return _queryString; }
        }
    }

    public class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame _frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            _frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return _frame.Navigate(source);
        }
    }
}
