// The emulator's engine, standing in for the phone that hosts the app: it creates the app, raises its
// launch, runs its UI thread (posted work, timers, frames) and carries out the emulator's commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Telerik.Windows.Controls;

namespace WindowsPhone
{
    public static class Engine
    {
        /// <summary>
        /// One frame of the game loop: 333333 ticks, about 30 frames a second.
        /// </summary>
        internal static readonly TimeSpan FrameTime = TimeSpan.FromTicks(333333);
        internal static readonly Dispatcher Dispatcher = new Dispatcher();
        internal static readonly List<GameTimer> GameTimers = new List<GameTimer>();
        internal static readonly List<DispatcherTimer> DispatcherTimers = new List<DispatcherTimer>();
        internal static readonly List<Accelerometer> Accelerometers = new List<Accelerometer>();
        internal static PhoneApplicationFrame Frame;
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
        private static readonly SynchronizationContext Context = new UiContext();

        /// <summary>
        /// The emulator's clock, moved on by "tick".
        /// </summary>
        internal static TimeSpan Clock { get; private set; }

        /// <summary>
        /// Everything printed so far: message boxes, launchers, navigations, Mogade's log.
        /// </summary>
        public static readonly List<string> Printed = new List<string>();

        public static PhoneApplicationPage Page
        {
            get { return Frame == null ? null : Frame.Content as PhoneApplicationPage; }
        }

        internal static void Print(string line)
        {
            Printed.Add(line);
            Console.WriteLine(line);
        }

        internal static void Post(Action work)
        {
            Work.Add(work);
        }

        /// <summary>
        /// Writes each "Name=Value" into the app's settings, creates the app from App.xaml, and launches it.
        /// </summary>
        public static void Start(Assembly app, IEnumerable<string> settings)
        {
            foreach (var setting in settings)
            {
                IsolatedStorageSettings.ApplicationSettings[setting.Substring(0, setting.IndexOf('='))] = setting.Substring(setting.IndexOf('=') + 1);
            }
            IsolatedStorageSettings.ApplicationSettings.Save();
            SynchronizationContext.SetSynchronizationContext(Context);
            Activator.CreateInstance(app.GetType((string)XamlLoader.Read(app, "App.xaml").Attribute(XamlLoader.X + "Class")));
            Launch();
        }

        /// <summary>
        /// Closes the app and launches it again: the settings are read anew from the isolated store.
        /// </summary>
        public static void Relaunch()
        {
            // Only Closing and then Launching are raised; unlike the phone, the engine never
            // raises Deactivated or Activated, so the app is never sent to the background and
            // resumed.
            Run(PhoneApplicationService.Current.OnClosing);
            IsolatedStorageSettings.Reload();
            Launch();
        }

        private static void Launch()
        {
            Run(PhoneApplicationService.Current.OnLaunching);
            var manifest = XElement.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml"));
            var start = (string)manifest.Descendants("DefaultTask").Single().Attribute("NavigationPage");
            Frame.Navigate(new Uri("/" + start, UriKind.Relative));
            Drain();
        }

        /// <summary>
        /// Carries out one command line; answers false on "quit".
        /// </summary>
        public static bool Execute(string line)
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            var words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var rest = words.Length > 1 ? words[1] : "";
            switch (words.Length == 0 ? "" : words[0])
            {
                case "":
                    break;
                case "quit":
                    return false;
                case "show":
                    Console.WriteLine(Screen());
                    break;
                case "tap":
                    Run(() => Tap(rest));
                    break;
                case "type":
                    var parts = rest.Split(new[] { ' ' }, 2);
                    Run(() => Type(parts[0], parts.Length > 1 ? parts[1] : ""));
                    break;
                case "tilt":
                    var tilt = rest.Split(' ').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    if (Accelerometers.Count == 0)
                    {
                        Print("Nothing to tilt: no accelerometer is started");
                    }
                    Accelerometers.ToList().ForEach(a => a.Report(new Vector3(tilt[0], tilt[1], tilt[2])));
                    break;
                case "tick":
                    Tick(rest == "" ? 1 : int.Parse(rest));
                    break;
                case "wait":
                    Wait(rest == "" ? 1 : double.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                default:
                    Console.WriteLine("Commands: show, tap NAME-or-TEXT, type NAME VALUE, tilt X Y Z, tick [N], wait [SECONDS], quit");
                    break;
            }
            Drain();
            return true;
        }

        private static void Tick(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                // Unlike on a phone, time moves only in whole frames on a tick command, so between
                // commands no game timer or dispatcher timer fires.
                Clock += FrameTime;
                GameTimers.ToList().ForEach(timer => Run(timer.Frame));
                DispatcherTimers.Where(timer => timer.Due <= Clock).ToList().ForEach(timer => Run(timer.Fire));
                Drain();
            }
        }

        /// <summary>
        /// Runs the work posted to the UI thread as it comes, web replies among it, for this many seconds.
        /// </summary>
        private static void Wait(double seconds)
        {
            // Posted work runs in real time here, but Clock stays still, so no frames run and no
            // timers fire during a wait, unlike on the phone.
            var end = DateTime.UtcNow.AddSeconds(seconds);
            Action work;
            while (Work.TryTake(out work, TimeSpan.FromTicks(Math.Max(0, (end - DateTime.UtcNow).Ticks))))
            {
                Run(work);
            }
        }

        private static void Drain()
        {
            Action work;
            while (Work.TryTake(out work))
            {
                Run(work);
            }
        }

        /// <summary>
        /// Runs a handler on the UI thread; what it throws goes to the app's UnhandledException.
        /// </summary>
        private static void Run(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception e)
            {
                var exception = e;
                while (exception is TargetInvocationException)
                {
                    exception = exception.InnerException;
                }
                if (!System.Windows.Application.Current.OnUnhandledException(exception))
                {
                    throw;
                }
            }
        }

        private static void Tap(string target)
        {
            // Unlike touch on a phone, only an enabled ButtonBase or an item of a
            // RadDataBoundListBox responds, and the first visible element whose name or text
            // matches is taken, wherever it lies.
            var element = Visible(Page).FirstOrDefault(e => e.Name == target || Text(e) == target);
            if (element is ButtonBase && ((ButtonBase)element).IsEnabled)
            {
                ((ButtonBase)element).OnClick();
                return;
            }
            for (var item = element; item != null && item.Parent != null; item = item.Parent)
            {
                if (item.Parent is RadDataBoundListBox)
                {
                    ((RadDataBoundListBox)item.Parent).Tap(item);
                    return;
                }
            }
            Print(element is ButtonBase ? "Not enabled: " + target : "Nothing to tap: " + target);
        }

        private static void Type(string name, string value)
        {
            var element = Visible(Page).First(e => e.Name == name);
            if (element is Slider)
            {
                ((Slider)element).Value = double.Parse(value, CultureInfo.InvariantCulture);
            }
            else
            {
                ((TextBox)element).Text = value;
            }
        }

        /// <summary>
        /// The elements the user sees, depth first; a closed window hides what is in it.
        /// </summary>
        private static IEnumerable<FrameworkElement> Visible(FrameworkElement element)
        {
            return new[] { element }.Concat(element is RadWindow && !((RadWindow)element).IsOpen ? new FrameworkElement[0] : element.Elements.SelectMany(Visible));
        }

        private static string Text(FrameworkElement element)
        {
            return element is TextBlock ? ((TextBlock)element).Text : element is TextBox ? ((TextBox)element).Text : element is ContentControl ? ((ContentControl)element).Content as string : null;
        }

        /// <summary>
        /// The current page, one element a line with its name and text, then what the game drew last.
        /// </summary>
        public static string Screen()
        {
            var lines = new List<string>();
            foreach (var element in Visible(Page))
            {
                var depth = 0;
                for (var parent = element.Parent; parent != Frame; parent = parent.Parent)
                {
                    depth++;
                }
                var line = new string(' ', depth * 2) + element.GetType().Name;
                if (!String.IsNullOrEmpty(element.Name))
                {
                    line += " #" + element.Name;
                }
                if (Text(element) != null)
                {
                    line += " \"" + Regex.Replace(Text(element), @"\s*[\r\n]+\s*", " / ") + "\"";
                }
                if (element is ToggleButton)
                {
                    line += ((ToggleButton)element).IsChecked == true ? " [checked]" : " [ ]";
                }
                if (element is Slider)
                {
                    line += " value " + ((Slider)element).Value;
                }
                if (element is System.Windows.Controls.Control && !((System.Windows.Controls.Control)element).IsEnabled)
                {
                    line += " (disabled)";
                }
                if (element is RadBusyIndicator && ((RadBusyIndicator)element).IsRunning)
                {
                    line += " (busy)";
                }
                if (element is Panel && ((Panel)element).Background is SolidColorBrush)
                {
                    line += " background " + ((SolidColorBrush)((Panel)element).Background).Color;
                }
                lines.Add(line);
            }
            var device = SharedGraphicsDeviceManager.Current.GraphicsDevice;
            if (device.IsShared)
            {
                lines.AddRange(device.Drawn.Select(sprite => "  drawn: " + sprite));
            }
            return String.Join(Environment.NewLine, lines);
        }

        private class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                Engine.Post(() => d(state));
            }
        }
    }
}
