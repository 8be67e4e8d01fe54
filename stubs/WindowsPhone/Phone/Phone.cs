// Stand-in for the Windows Phone 7.1 host: the page frame and its navigation, the app's lifetime service,
// the launchers, the marketplace licence, the accelerometer and the app's isolated settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Xna.Framework;
using WindowsPhone;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : Page
    {
    }

    public class PhoneApplicationFrame : ContentControl
    {
        public PhoneApplicationFrame()
        {
            Engine.Frame = this;
        }

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        /// <summary>
        /// Navigates once the current handler has returned, as the phone does.
        /// </summary>
        public bool Navigate(Uri source)
        {
            Engine.Post(() => Show(source));
            return true;
        }

        private void Show(Uri source)
        {
            Engine.Print("Navigated to " + source.OriginalString);
            var parts = source.OriginalString.TrimStart('/').Split('?');
            var xml = XamlLoader.Read(System.Windows.Application.Current.GetType().Assembly, parts[0]);
            if (xml == null)
            {
                if (NavigationFailed != null)
                {
                    NavigationFailed(this, new NavigationFailedEventArgs(source));
                }
                return;
            }
            var type = System.Windows.Application.Current.GetType().Assembly.GetType((string)xml.Attribute(XamlLoader.X + "Class"));
            var page = (PhoneApplicationPage)Activator.CreateInstance(type);
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext();
            foreach (var pair in parts.Length > 1 ? parts[1].Split('&') : new string[0])
            {
                page.NavigationContext.QueryString[pair.Split('=')[0]] = Uri.UnescapeDataString(pair.Substring(pair.IndexOf('=') + 1));
            }
            var e = new NavigationEventArgs(source, page);
            if (Content is Page)
            {
                ((Page)Content).OnNavigatedFrom(e);
            }
            Content = page;
            if (Navigated != null)
            {
                Navigated(this, e);
            }
            page.OnNavigatedTo(e);
            page.Layout(480, 800);
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        /// <summary>
        /// This stub never raises Activated or Deactivated, unlike the phone, which raises them
        /// when the app comes back from or goes to the background.
        /// </summary>
        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        internal void OnLaunching()
        {
            if (Launching != null)
            {
                Launching(this, new LaunchingEventArgs());
            }
        }

        internal void OnClosing()
        {
            if (Closing != null)
            {
                Closing(this, new ClosingEventArgs());
            }
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public class EmailComposeTask
    {
        public string To { get; set; }

        public string Subject { get; set; }

        public void Show()
        {
            // This only prints the address and subject, where the phone would open an email
            // composer for the user.
            Engine.Print(String.Format("EmailComposeTask: to {0}, subject \"{1}\"", To, Subject));
        }
    }

    public class MarketplaceDetailTask
    {
        public void Show()
        {
            // This only prints a line, where the phone would open the app's marketplace page.
            Engine.Print("MarketplaceDetailTask: the app's marketplace page");
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    /// <summary>
    /// The marketplace licence: this app is never bought here, so it is always the trial.
    /// </summary>
    public class LicenseInformation
    {
        public bool IsTrial()
        {
            return true;
        }
    }
}

namespace Microsoft.Phone.UserData
{
    /// <summary>
    /// Nothing of this namespace is used; this type keeps it, so that the code\'s using compiles.
    /// </summary>
    internal static class Imported
    {
    }
}

namespace Microsoft.Devices.Sensors
{
    public class AccelerometerReading
    {
        public Vector3 Acceleration { get; internal set; }
    }

    public class SensorReadingEventArgs<T> : EventArgs
    {
        public T SensorReading { get; internal set; }
    }

    /// <summary>
    /// Reports the emulator's "tilt X Y Z" to every started accelerometer.
    /// </summary>
    public class Accelerometer
    {
        public event EventHandler<SensorReadingEventArgs<AccelerometerReading>> CurrentValueChanged;

        public void Start()
        {
            Engine.Accelerometers.Add(this);
        }

        public void Stop()
        {
            Engine.Accelerometers.Remove(this);
        }

        internal void Report(Vector3 acceleration)
        {
            if (CurrentValueChanged != null)
            {
                CurrentValueChanged(this, new SensorReadingEventArgs<AccelerometerReading> { SensorReading = new AccelerometerReading { Acceleration = acceleration } });
            }
        }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// The app's settings, kept in a file of its isolated store.
    /// </summary>
    public sealed class IsolatedStorageSettings : Dictionary<string, object>
    {
        private const string FileName = "__ApplicationSettings";
        private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
        private static IsolatedStorageSettings _applicationSettings;

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (_applicationSettings == null)
                {
                    _applicationSettings = new IsolatedStorageSettings();
                    using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (store.FileExists(FileName))
                        {
                            using (var stream = store.OpenFile(FileName, FileMode.Open))
                            {
                                foreach (var pair in (Dictionary<string, object>)Serializer.ReadObject(stream))
                                {
                                    _applicationSettings.Add(pair.Key, pair.Value);
                                }
                            }
                        }
                    }
                }
                return _applicationSettings;
            }
        }

        /// <summary>
        /// Forgets what is in memory, so the next use reads the store again, as after a restart.
        /// </summary>
        internal static void Reload()
        {
            _applicationSettings = null;
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object stored;
            var found = base.TryGetValue(key, out stored);
            // The stored value is passed through XamlLoader.Coerce for T, where the phone's
            // settings only cast it and throw on a mismatched type.
            value = found ? (T)XamlLoader.Coerce(stored, typeof(T)) : default(T);
            return found;
        }

        public bool Contains(string key)
        {
            return ContainsKey(key);
        }

        public void Save()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.OpenFile(FileName, FileMode.Create))
            {
                Serializer.WriteObject(stream, new Dictionary<string, object>(this));
            }
        }
    }
}
