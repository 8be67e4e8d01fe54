/*
 * Sets up the phone application. It builds the root frame and registers any graphics device
 * service found among the lifetime objects. It also creates a shared Farseer physics world with
 * zero gravity and a content manager that loads from "Content", and starts a timer that pumps the
 * XNA framework dispatcher on every frame. A Mogade client is created on launch and again on
 * activation, and it logs application starts and unhandled errors. The root frame only becomes the
 * visual once its first navigation has completed.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using Microsoft.Devices;
using System.Windows.Threading;
using Mogade.WindowsPhone;
using Labyrinth.Mogade;

namespace Labyrinth
{
    public partial class App : Application
    {
        /// <summary>
        /// Replaced with a new client on every launch and every activation.
        /// </summary>
        public IMogadeClient Mogade { get; private set; }

        public PhoneApplicationFrame RootFrame { get; private set; }

        public ContentManager Content { get; private set; }

        public GameTimer FrameworkDispatcherTimer { get; private set; }

        public AppServiceProvider Services { get; private set; }

        /// <summary>
        /// Scale between screen pixels and physics meters: at 25 pixels per meter, a 50-pixel body
        /// is 2 meters across.
        /// </summary>
        public const float PixelsPerMeter = 25.0f;

        /// <summary>
        /// Static so pages can reach it through App.World; GamePage replaces it with a fresh world
        /// each time a level starts.
        /// </summary>
        public static World World;
        
        public App()
        {
            // Attached before InitializeComponent so exceptions raised during the rest of
            // construction reach the handler.
            UnhandledException += Application_UnhandledException;

            InitializeComponent();
            InitializePhoneApplication();
            InitializeXnaApplication();

            // Debug sessions only: shows the frame-rate counter and turns off idle detection so
            // the screen does not lock while stepping through code.
            if (Debugger.IsAttached)
            {
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            Mogade = MogadeHelper.CreateInstance();
            Mogade.LogApplicationStart();
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {   
            Mogade = MogadeHelper.CreateInstance();
            Mogade.LogApplicationStart();
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {     
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            MessageBox.Show("An unexpected error occured during execution: " + e.ExceptionObject.Message);
            Mogade.LogError("unhandled exception",e.ExceptionObject.Message);
            // Marking the exception handled keeps the application running after the message box.
            e.Handled = true;

            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        private bool phoneApplicationInitialized = false;

        private void InitializePhoneApplication()
        {
            // The flag makes repeated calls do nothing.
            if (phoneApplicationInitialized)
                return;

            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;
            
            phoneApplicationInitialized = true;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Deferred until the first page has navigated in; the handler then unsubscribes
            // itself, so it runs once.
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        private void InitializeXnaApplication()
        {
            Services = new AppServiceProvider();

            // ContentManager looks up the graphics device through IGraphicsDeviceService, so the
            // service must be registered before Content is created below.
            foreach (var item in ApplicationLifetimeObjects)
            {
                if (item is IGraphicsDeviceService)
                    Services.AddService(typeof(IGraphicsDeviceService), item);
            }

            // An existing world is kept rather than replaced.
            if(World == null)
                World = new World(new Vector2(0.0f));

            Content = new ContentManager(Services, "Content");

            // XNA framework services need FrameworkDispatcher.Update called regularly, and this
            // timer calls it once per frame.
            FrameworkDispatcherTimer = new GameTimer();
            FrameworkDispatcherTimer.FrameAction += FrameworkDispatcherFrameAction;
            FrameworkDispatcherTimer.Start();
        }
        private void FrameworkDispatcherFrameAction(object sender, EventArgs e)
        {
            FrameworkDispatcher.Update();
        }
    }

   
}
