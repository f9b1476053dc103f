using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESAnywhere.Host;
using ESAnywhere.Models;
using Microsoft.AspNetCore.Builder;
using Xamarin.Forms;
using Xunit;

namespace ESAnywhere.Tests
{
    /// <summary>
    /// A test of a job: a fresh server stand-in and data folder, and the app run through the
    /// host's start and its pages' own controls.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        readonly string data = Directory.CreateTempSubdirectory("esanywhere").FullName;
        WebApplication server;

        protected AppTest(bool serverRunning = true)
        {
            Environment.SetEnvironmentVariable("ESANYWHERE_DATA", data);
            lock (HeadlessHost.Alerts)
                HeadlessHost.Alerts.Clear();
            HeadlessHost.Answers.Clear();
            if (serverRunning)
                StartServer();
        }

        public void Dispose()
        {
            StopServer();
            Directory.Delete(data, true);
        }

        /// <summary>
        /// Starts the server stand-in afresh, on its seed data changed by changeSeed if given.
        /// </summary>
        protected void StartServer(Func<string, string> changeSeed = null)
        {
            StopServer();
            string seed = null;
            if (changeSeed != null)
            {
                seed = Path.Combine(data, "seed.json");
                File.WriteAllText(seed, changeSeed(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json"))));
            }
            server = Server.ServerHost.Start(seedFile: seed);
        }

        protected void StopServer()
        {
            server?.StopAsync().Wait();
            server = null;
        }

        protected static Page Page => HeadlessHost.Page;

        protected static string Shown => HeadlessHost.Describe(Page);

        protected static string[] Alerts
        {
            get { lock (HeadlessHost.Alerts) return HeadlessHost.Alerts.ToArray(); }
        }

        /// <summary>
        /// Runs the action and checks that it shows this one alert and no other.
        /// </summary>
        protected static void ExpectAlert(string alert, Action action)
        {
            int before = Alerts.Length;
            action();
            Assert.Equal(new[] { alert }, Alerts.Skip(before));
        }

        /// <summary>
        /// Whether the loading indicator is left shown after the action: the host prints each
        /// show ("LOADING ...") and hide ("LOADED").
        /// </summary>
        protected static bool LoadingLeftShown(Action action)
        {
            var printed = new StringWriter();
            var output = Console.Out;
            Console.SetOut(TextWriter.Synchronized(printed));
            try { action(); }
            finally { Console.SetOut(output); }
            return printed.ToString().Split('\n').LastOrDefault(l => l.StartsWith("LOADING") || l.StartsWith("LOADED"))?.StartsWith("LOADING") == true;
        }

        protected static T Find<T>(Func<T, bool> match = null) where T : Element
        {
            return HeadlessHost.Main.Invoke(() => Page.Descendants().OfType<T>().First(e => match == null || match(e)));
        }

        /// <summary>
        /// Reads each row of the page's first list, on the main thread.
        /// </summary>
        protected static List<T> Rows<T>(Func<ViewCell, T> read) => HeadlessHost.Main.Invoke(() =>
            ((ITemplatedItemsView<Cell>)Find<ListView>()).TemplatedItems.Cast<ViewCell>().Select(read).ToList());

        protected static Label Label(string text) => Find<Label>(l => l.Text == text);

        protected static Image Image(string source) => Find<Image>(i => (i.Source as FileImageSource)?.File == source);

        protected static void Click(string text) => HeadlessHost.Run(() => Find<Button>(b => b.Text == text).SendClicked());

        protected static void Tap(View view)
        {
            HeadlessHost.Run(() =>
            {
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    tap.SendTapped(view);
            });
        }

        protected static void Toolbar(string icon)
        {
            HeadlessHost.Run(() => ((IMenuItemController)Page.ToolbarItems.First(t => t.IconImageSource is FileImageSource f && f.File == icon)).Activate());
        }

        protected static void Type(View entry, string text) => HeadlessHost.Run(() => ((InputView)entry).Text = text);

        protected static void Back() => HeadlessHost.PressBack();

        /// <summary>
        /// Selects an item of the side menu embedded in the dashboard.
        /// </summary>
        protected static void Menu(string name) => HeadlessHost.Run(() =>
        {
            var menu = Page.Descendants().OfType<ListView>().First(l => l.ItemsSource is IList<MenuItems>);
            menu.SelectedItem = ((IList<MenuItems>)menu.ItemsSource).First(m => m.PageName == name);
        });

        /// <summary>
        /// Starts the app and logs in on its login page.
        /// </summary>
        protected static void LogIn(string user, string password, string company = "Alpha Systems", bool remember = true)
        {
            HeadlessHost.Start();
            HeadlessHost.Run(() =>
            {
                var picker = Find<Picker>();
                picker.SelectedIndex = picker.Items.IndexOf(company);
                var entries = Page.Descendants().OfType<Entry>().ToList();
                entries[0].Text = user;
                entries[1].Text = password;
            });
            if (!remember)
                Tap(Find<Controls.CheckBox>());
            Click("LOGIN");
        }
    }
}
