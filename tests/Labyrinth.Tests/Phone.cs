/*
 * Launches the app once per test process and serves the level files over HTTP from 127.0.0.1. The
 * static constructor clears the isolated store, picks a free port, starts an HttpListener with a
 * background thread answering requests, and only then starts the Engine with the server's address,
 * so the app can reach the server from its first request. PhoneCollection places every PhoneTest
 * class in one xUnit collection with parallelization disabled. Tests therefore run one after
 * another against the shared Engine, page, settings and storage. PhoneTest wraps Engine commands,
 * navigation, stored levels, screen text and printed output for the test classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Labyrinth.@base;
using Labyrinth.Storage;
using WindowsPhone;
using Xunit;

namespace Labyrinth.Tests
{
    /// <summary>
    /// One app a process, as on the phone: launched once on a cleared isolated store, with the level
    /// server's files (stubs/levels) served from 127.0.0.1 by the test itself.
    /// </summary>
    public class Phone
    {
        public static readonly string LevelServer;
        private static readonly HttpListener Server = new HttpListener();

        /// <summary>
        /// The order matters: the store is removed before Engine.Start so the app launches empty,
        /// and the server is listening before the app is told its address.
        /// </summary>
        static Phone()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                store.Remove();
            }
            // Binding to port 0 lets the OS pick a free port; the listener is stopped right away
            // so the HttpListener can bind to that port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Server.Prefixes.Add(String.Format("http://127.0.0.1:{0}/", port));
            Server.Start();
            // A background thread does not keep the process alive, so the endless Serve loop ends
            // when the tests finish.
            new Thread(Serve) { IsBackground = true }.Start();
            LevelServer = String.Format("http://127.0.0.1:{0}/labyrinth/", port);
            Engine.Start(typeof(App).Assembly, new[] { "LevelServer=" + LevelServer });
        }

        /// <summary>
        /// Answers requests one at a time in a loop. The URL path is mapped onto the stubs/levels
        /// folder, found five directories above the build output. For example, /labyrinth/x.xml is
        /// read from stubs/levels/labyrinth/x.xml. A missing file gets a 404 with an empty body.
        /// </summary>
        private static void Serve()
        {
            var root = Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/levels");
            while (true)
            {
                var context = Server.GetContext();
                var file = Path.Combine(root, context.Request.Url.AbsolutePath.TrimStart('/'));
                if (File.Exists(file))
                {
                    context.Response.OutputStream.Write(File.ReadAllBytes(file));
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                // Closing the response sends it; without this the app's request would stay open.
                context.Response.Close();
            }
        }
    }

    [CollectionDefinition("Phone", DisableParallelization = true)]
    public class PhoneCollection : ICollectionFixture<Phone>
    {
    }

    [Collection("Phone")]
    public abstract class PhoneTest
    {
        /// <summary>
        /// Each string is one engine command such as "tap Play", "tick 5" or "tilt 0 -1 0",
        /// executed in the order given.
        /// </summary>
        protected static void Do(params string[] commands)
        {
            foreach (var command in commands)
            {
                Engine.Execute(command);
            }
        }

        protected static void Go(string uri)
        {
            Engine.Page.NavigationService.Navigate(new Uri(uri, UriKind.Relative));
            // Tests read Engine.Page and Screen straight after Go, so this empty command runs once
            // through the engine after the navigation request.
            Do("");
        }

        /// <summary>
        /// Reads the "Levels" entry from persistent storage, which is what a relaunch would load,
        /// not LevelManager's in-memory list.
        /// </summary>
        protected static List<Level> StoredLevels()
        {
            return (List<Level>)PersistentStorageProvider.ReadSerializedObject("Levels", typeof(List<Level>));
        }

        protected static string Screen
        {
            get { return Engine.Screen(); }
        }

        /// <summary>
        /// Joins the last count printed lines with "\n". With count 1 it returns only the latest
        /// line, such as a navigation or message box.
        /// </summary>
        protected static string Printed(int count)
        {
            return String.Join("\n", Engine.Printed.Skip(Engine.Printed.Count - count));
        }

        /// <summary>
        /// Ticks a frame at a time until the screen shows the text; false after max frames.
        /// </summary>
        protected static bool TickUntil(string text, int max)
        {
            // Stops ticking as soon as the text appears; the final check also makes the result
            // true when the text was already on screen before any tick.
            for (int i = 0; i < max && !Screen.Contains(text); i++)
            {
                Do("tick");
            }
            return Screen.Contains(text);
        }
    }
}
