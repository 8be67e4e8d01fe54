// Stand-in for the Silverlight runtime of Windows Phone 7.1: the application, element tree, resources and
// the dispatcher that the app's code and views use. Nothing is laid out or drawn.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Resources;
using System.Windows.Threading;
using WindowsPhone;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exception)
        {
            ExceptionObject = exception;
        }

        public Exception ExceptionObject { get; private set; }

        public bool Handled { get; set; }
    }

    public class Application
    {
        private readonly ResourceDictionary _resources = new ResourceDictionary();
        private readonly List<object> _lifetimeObjects = new List<object>();
        private readonly SilverlightHost _host = new SilverlightHost();

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources
        {
            get { return _resources; }
        }

        public IList ApplicationLifetimeObjects
        {
            get { return _lifetimeObjects; }
        }

        public SilverlightHost Host
        {
            get { return _host; }
        }

        public UIElement RootVisual { get; set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// Hands an exception out of a handler to the app; false when nothing marked it handled.
        /// </summary>
        internal bool OnUnhandledException(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(exception);
            if (UnhandledException != null)
            {
                UnhandledException(this, args);
            }
            return args.Handled;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var path = resourceLocator.OriginalString;
            XamlLoader.Load(component, XamlLoader.Read(component.GetType().Assembly, path.Substring(path.IndexOf("component/") + 10)));
        }

        /// <summary>
        /// Opens a file of the app's folder, or answers null when there is none.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            var path = Path.Combine(AppContext.BaseDirectory, uriResource.OriginalString.TrimStart('/'));
            return File.Exists(path) ? new StreamResourceInfo(File.OpenRead(path), null) : null;
        }
    }

    public static class MessageBox
    {
        public static void Show(string messageBoxText)
        {
            // The text is printed and the call returns at once. Silverlight's MessageBox.Show
            // waits until the user dismisses it and returns a MessageBoxResult.
            Engine.Print("MessageBox: " + messageBoxText);
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom)
            : this()
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }
    }

    public class DependencyObject
    {
        public Dispatcher Dispatcher
        {
            get { return Engine.Dispatcher; }
        }
    }

    public class UIElement : DependencyObject
    {
    }

    public class FrameworkElement : UIElement
    {
        private object _dataContext;
        private bool _hasDataContext;
        private ResourceDictionary _resources;
        internal readonly List<Binding> Bindings = new List<Binding>();
        internal readonly List<FrameworkElement> Elements = new List<FrameworkElement>();

        public string Name { get; set; }

        public Thickness Margin { get; set; }

        public FrameworkElement Parent { get; private set; }

        public double ActualWidth { get; internal set; }

        public double ActualHeight { get; internal set; }

        public ResourceDictionary Resources
        {
            get { return _resources ?? (_resources = new ResourceDictionary()); }
        }

        /// <summary>
        /// Inherited from the parent until set here; setting it updates the bindings below.
        /// </summary>
        public object DataContext
        {
            get { return _hasDataContext || Parent == null ? _dataContext : Parent.DataContext; }
            set
            {
                _dataContext = value;
                _hasDataContext = true;
                UpdateBindings();
            }
        }

        public event RoutedEventHandler Loaded;

        public event EventHandler LayoutUpdated;

        public object FindName(string name)
        {
            if (Name == name)
            {
                return this;
            }
            foreach (var element in Elements)
            {
                var found = element.FindName(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal void Attach(object child)
        {
            var element = child as FrameworkElement;
            if (element != null)
            {
                element.Parent = this;
                Elements.Add(element);
                element.UpdateBindings();
            }
        }

        internal void Detach(object child)
        {
            var element = child as FrameworkElement;
            if (element != null && Elements.Remove(element))
            {
                element.Parent = null;
            }
        }

        internal void UpdateBindings()
        {
            Bindings.ForEach(binding => binding.Update());
            Elements.ForEach(element => element.UpdateBindings());
        }

        /// <summary>
        /// A control whose value the user changed writes it back through its TwoWay bindings.
        /// </summary>
        protected void OnChanged(string property)
        {
            Bindings.ForEach(binding => binding.WriteBack(property));
        }

        internal void Layout(double width, double height)
        {
            ActualWidth = width;
            ActualHeight = height;
            // Loaded is raised by each Layout call, together with LayoutUpdated. Silverlight
            // raises Loaded once, when the element joins a loaded tree.
            if (Loaded != null)
            {
                Loaded(this, new RoutedEventArgs());
            }
            if (LayoutUpdated != null)
            {
                LayoutUpdated(this, EventArgs.Empty);
            }
        }
    }

    public class DataTemplate
    {
        internal System.Xml.Linq.XElement Content;
        internal object Root;

        public DependencyObject LoadContent()
        {
            return (DependencyObject)XamlLoader.Build(Content, null, Root);
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        private readonly Settings _settings = new Settings();

        public Settings Settings
        {
            get { return _settings; }
        }
    }

    public class Settings
    {
        /// <summary>
        /// Only the value is stored and no counter is shown. On the phone, true overlays frame-rate
        /// figures on the screen.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType)
        {
            // The contentType argument is dropped, since this stub has no ContentType property,
            // unlike Silverlight's StreamResourceInfo.
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        public void BeginInvoke(Action a)
        {
            Engine.Post(a);
        }
    }

    /// <summary>
    /// Ticks on the emulator's clock, which advances a frame at a time.
    /// </summary>
    public class DispatcherTimer
    {
        internal TimeSpan Due;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            Due = Engine.Clock + Interval;
            if (!Engine.DispatcherTimers.Contains(this))
            {
                Engine.DispatcherTimers.Add(this);
            }
        }

        public void Stop()
        {
            Engine.DispatcherTimers.Remove(this);
        }

        internal void Fire()
        {
            Due += Interval;
            if (Tick != null)
            {
                Tick(this, EventArgs.Empty);
            }
        }
    }
}

namespace System.Windows.Ink
{
    /// <summary>
    /// Nothing of this namespace is used; this type keeps it, so that the code\'s using compiles.
    /// </summary>
    internal static class Imported
    {
    }
}

namespace System.Windows.Documents
{
    /// <summary>
    /// Nothing of this namespace is used; this type keeps it, so that the code\'s using compiles.
    /// </summary>
    internal static class Imported
    {
    }
}

namespace System.Windows.Media.Animation
{
    /// <summary>
    /// Nothing of this namespace is used; this type keeps it, so that the code\'s using compiles.
    /// </summary>
    internal static class Imported
    {
    }
}

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool
        {
            get { return false; }
        }
    }
}
