/*
 * Runs one level on a page shared between Silverlight and XNA. On entering, it loads the level
 * named by the "level" query value and builds a fresh physics world, ball, goal, obstacles and
 * holes. It then starts a GameTimer: Update turns accelerometer tilt into a force on the ball and
 * steps the world, and Draw renders the page UI, background, holes, ball, goal and obstacles.
 * Reaching the goal unlocks the next level and opens the results page with the elapsed time, while
 * a hole collision fades the ball out. A six-minute timer, restarted on each hole collision, sends
 * the player back to the main page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Labyrinth.Shapes;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using Microsoft.Devices.Sensors;
using System.Windows.Media;
using Labyrinth.Converter;
using System.Xml.Serialization;
using System.Windows.Resources;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Xna.Framework.Input.Touch;
using System.Windows.Threading;

namespace Labyrinth
{
    public partial class GamePage : PhoneApplicationPage
    {
        ContentManager contentManager;
        GameTimer timer;
        SpriteBatch spriteBatch;
        Texture2D _background;
        Ball _myBall;
        Goal _goal;

        Vector2 _velocity;
        /// <summary>
        /// Bounds for each tilt component before it is scaled by the ball speed setting.
        /// </summary>
        Vector2 _ballMinVelocity = new Vector2(-15, -15);
        Vector2 _ballMaxVelocity = new Vector2(15, 15);
        
        private Base.Camera cam;
        GameState _state;
        private List<RecObstacle> _obstacles;

        private List<Hole> Holes;

        private Accelerometer _accelerometer;
        private Vector3 _lastAccelerometerData;
        private UIElementRenderer elementRenderer;

        private SamplerState myState;

        public GamePage()
        {
            InitializeComponent();
            contentManager = (Application.Current as App).Content;
            _accelerometer = new Accelerometer();
            _accelerometer.CurrentValueChanged += new EventHandler<SensorReadingEventArgs<AccelerometerReading>>(_accelerometer_CurrentValueChanged);
            timer = new GameTimer();
            // 333333 ticks is about 33.3 ms, roughly 30 updates per second.
            timer.UpdateInterval = TimeSpan.FromTicks(333333);
            timer.Update += OnUpdate;
            timer.Draw += OnDraw;

            timeOutTimer = new DispatcherTimer();
            // Six minutes.
            timeOutTimer.Interval = new TimeSpan(0, 6, 0);
            timeOutTimer.Tick += new EventHandler(timeOutTimer_Tick);
            timeOutTimer.Start();
            // Timing starts when the page is constructed and again on each fresh start of the level.
            _startTime = DateTime.Now;
            _elapsedTime = TimeSpan.Zero;

            this.LayoutUpdated += GamePage_LayoutUpdated;
            _state = GameState.Starting;
        }

        DispatcherTimer timeOutTimer;
        int levelId;

        private void timeOutTimer_Tick(object sender, EventArgs e)
        {
            timeOutTimer.Stop();
            // The setter can refuse the change with InvalidOperationException, which is swallowed
            // so that the navigation below still happens.
            try
            {
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
            }
            catch (InvalidOperationException)
            {
            }
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        void GamePage_LayoutUpdated(object sender, EventArgs e)
        {
            // The back buffer follows the page size once layout reports real dimensions.
            if (ActualWidth > 0.0 && ActualHeight > 0.0)
            {
                SharedGraphicsDeviceManager.Current.PreferredBackBufferWidth = (int)ActualWidth;
                SharedGraphicsDeviceManager.Current.PreferredBackBufferHeight = (int)ActualHeight;
            }
            // The renderer is created once, using the page size at that layout pass.
            if (elementRenderer == null)
            {
                this.elementRenderer = new UIElementRenderer(this, (int)this.ActualWidth, (int)this.ActualHeight);
            }
        }

        void _accelerometer_CurrentValueChanged(object sender, SensorReadingEventArgs<AccelerometerReading> e)
        {
            // Only the latest reading is stored, and OnUpdate picks it up on its next tick.
            _lastAccelerometerData = new Vector3(e.SensorReading.Acceleration.X, e.SensorReading.Acceleration.Y, e.SensorReading.Acceleration.Z);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Without a "level" key, levelId keeps its previous value, which is 0 on the first
            // visit.
            if (this.NavigationContext.QueryString.Keys.Contains("level"))
            {
                 levelId = int.Parse(this.NavigationContext.QueryString["level"]);
            }

            // Sharing mode lets XNA draw on this page; OnNavigatedFrom turns it off again.
            SharedGraphicsDeviceManager.Current.GraphicsDevice.SetSharingMode(true);

            //in some cases the page-bindings freeze.. an idea is to restart the gameloop when reentering..
            if (_state == GameState.Completed || _state == GameState.Starting)
            {
                // A fresh start (first visit or after completion) rebuilds everything; returning
                // while in the Run state resumes the existing objects.
                App.World = new World(new Vector2(0.0f));

                myState = new SamplerState();
                // Wrap addressing on sampler 0 makes textures repeat past their edges.
                myState.AddressU = TextureAddressMode.Wrap;
                myState.AddressV = TextureAddressMode.Wrap;
                SharedGraphicsDeviceManager.Current.GraphicsDevice.SamplerStates[0] = myState;

                spriteBatch = new SpriteBatch(SharedGraphicsDeviceManager.Current.GraphicsDevice);
                _background = contentManager.Load<Texture2D>("Background");

                // Looks up the level by id in the shared level list.
                _currentLevel = Model.LevelManager.Instance.Levels.FirstOrDefault(level => level.Id == levelId);
                _obstacles = _currentLevel.Obstacles;
                Holes = _currentLevel.Holes;

                cam = new Base.Camera();
                _startTime = DateTime.Now;

                _goal = new Goal(50, 50, _currentLevel.GoalPosition.X, _currentLevel.GoalPosition.Y);
                _goal.Initialize();
                //add reaction to goal reached
                _goal.GoalReached += new EventHandler(_goal_GoalReached);
                _myBall = new Ball();
                _myBall.Initialize(new Vector2(_currentLevel.BallPosition.X, _currentLevel.BallPosition.Y));

                // Each obstacle and hole is initialized after the new world and camera exist.
                _obstacles.ForEach(entry => entry.Initialize());
                Holes.ForEach(entry => entry.Initialize());
            }

            // Hooked while this page is shown and unhooked in OnNavigatedFrom, so a hole never
            // reaches a page that was left.
            Holes.ForEach(entry => entry.CollisionDetected += new EventHandler(entry_CollisionDetected));

            // Set after setup, so a later return without completing the level skips the rebuild.
            _state = GameState.Run;

            try
            {
                // If starting fails the error is swallowed and _lastAccelerometerData keeps its
                // last value (zero at first), so no tilt force is applied.
                _accelerometer.Start();
            }
            catch (Exception)
            {
            }

            timer.Start();
            timeOutTimer.Start();
            base.OnNavigatedTo(e);
        }

        void _goal_GoalReached(object sender, EventArgs e)
        {
            _state = GameState.Completed;
            // The handler unsubscribes itself, so later goal events do not navigate again.
            _goal.GoalReached -= _goal_GoalReached;
            // Only finishing the highest unlocked level unlocks the next one; replaying an earlier
            // level leaves the setting alone.
            if (Model.Settings.Level == _currentLevel.Id)
            {
                Model.Settings.Level = _currentLevel.Id + 1;
            }
            // The time is sent as a tick count so Successful can rebuild the exact TimeSpan.
            this.NavigationService.Navigate(new Uri(String.Format("/Successful.xaml?time={0}&level={1}", _elapsedTime.Ticks, levelId), UriKind.Relative));
        }

        void entry_CollisionDetected(object sender, EventArgs e)
        {
            var hole = sender as Hole;
            // Stopping and starting again restarts the six-minute countdown from now.
            timeOutTimer.Stop();
            timeOutTimer.Start();
            // The ball fades out at the position of the hole that raised the event.
            _myBall.FadeOut(hole.Position);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Stops every callback source and unhooks the holes before XNA sharing mode is
            // switched off.
            timer.Stop();
            timeOutTimer.Stop();
            _accelerometer.Stop();
            Holes.ForEach(entry => entry.CollisionDetected -= entry_CollisionDetected);
            SharedGraphicsDeviceManager.Current.GraphicsDevice.SetSharingMode(false);
            base.OnNavigatedFrom(e);
        }

        void OnUpdate(object sender, GameTimerEventArgs e)
        {
            

            // Y is negated so that a positive reading becomes a negative screen Y, which points
            // upward because screen Y grows downward. Example: a reading of (0.3, -0.5) gives
            // (0.3, 0.5), which is then clamped and multiplied by BallSpeed.
            _velocity = new Vector2(_lastAccelerometerData.X, -_lastAccelerometerData.Y);
            _velocity = Vector2.Clamp(_velocity, _ballMinVelocity, _ballMaxVelocity);
            _myBall.ApplyForce(Vector2.Multiply(_velocity, Model.Settings.BallSpeed));
            // Wall-clock time since the level started, so time spent off this page also counts.
            _elapsedTime = DateTime.Now - _startTime;
            // The world advances by the real time since the last update.
            App.World.Step((float)e.ElapsedTime.TotalSeconds);
        }

        private TimeSpan _elapsedTime;
        private DateTime _startTime;
        private @base.Level _currentLevel;

        void OnDraw(object sender, GameTimerEventArgs e)
        {
            // After the goal is reached nothing is drawn while the page navigates away.
            if (_state == GameState.Completed)
            {
                return;
            }

            // The page's Silverlight content is rendered to a texture first and drawn as the
            // bottom layer.
            elementRenderer.Render();
            SharedGraphicsDeviceManager.Current.GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);

            spriteBatch.Begin();
            spriteBatch.Draw(elementRenderer.Texture, Vector2.Zero, Microsoft.Xna.Framework.Color.White);
            spriteBatch.End();

            // Immediate mode draws in call order: background, then holes, then ball, then goal, so
            // each covers the ones before it.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, cam.get_transformation(SharedGraphicsDeviceManager.Current.GraphicsDevice));
            spriteBatch.Draw(_background, Vector2.Zero, Microsoft.Xna.Framework.Color.White);

            foreach (var item in Holes)
            {
                item.Draw(spriteBatch);
            }
            _myBall.Draw(spriteBatch);
            _goal.Draw(spriteBatch);
            spriteBatch.End();

            // Obstacles get their own batch, with opaque blending and a wrapping linear sampler so
            // their textures tile, and they are drawn last so they sit on top.
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.Opaque, SamplerState.LinearWrap, DepthStencilState.Default, RasterizerState.CullNone, null, cam.get_transformation(SharedGraphicsDeviceManager.Current.GraphicsDevice));
            foreach (var item in _obstacles)
            {
                item.Draw(spriteBatch);
            }
            spriteBatch.End();
        }

        private void Init(object sender, RoutedEventArgs e)
        {
            try
            {
                // Keeps the screen from locking during play; if the setter refuses, the exception
                // is ignored.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
