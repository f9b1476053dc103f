// Stand-in for the phone platform: it does the host's part of a run with no screen. It sets up
// Xamarin.Forms' platform services, registers the device services the app asks for, answers
// alerts, creates the real App and starts it through Xamarin.Forms' own start call. The pages,
// view models and consumers that run are the app's own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using ESAnywhere.Controls;
using ESAnywhere.Core.Device;
using ESAnywhere.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ESAnywhere.Host
{
    public static class HeadlessHost
    {
        public static readonly MainThread Main = new MainThread();

        /// <summary>
        /// Each alert and action sheet shown, as "title: message".
        /// </summary>
        public static readonly List<string> Alerts = new List<string>();

        /// <summary>
        /// Button texts that answer the next alerts; with none queued the accept button answers.
        /// </summary>
        public static readonly Queue<string> Answers = new Queue<string>();

        public static bool Closed { get; private set; }

        /// <summary>
        /// The app's data folder: the ESANYWHERE_DATA setting, else a folder in the user's data.
        /// </summary>
        public static string DataFolder { get; private set; }

        static bool initialized;

        static readonly ConditionalWeakTable<Cell, object> appeared = new ConditionalWeakTable<Cell, object>();

        /// <summary>
        /// Starts the app as a phone would: a new run of it, shown on its main page.
        /// </summary>
        public static App Start()
        {
            DataFolder = Environment.GetEnvironmentVariable("ESANYWHERE_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ESAnywhere");
            Directory.CreateDirectory(DataFolder);
            Closed = false;
            var app = Main.Invoke(() =>
            {
                Initialize();
                // A new run starts with no view models from an earlier run in this process.
                typeof(App).GetField("_locator", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                var started = new App();
                Application.Current = started;
                started.DescendantAdded += (sender, e) => Enable(e.Element);
                // The page shown appears, and the one it replaces disappears, as on a screen.
                started.PropertyChanging += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                        started.MainPage?.SendDisappearing();
                };
                started.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                        Show(started.MainPage);
                };
                Show(started.MainPage);
                started.SendStart();
                return started;
            });
            Settle();
            return app;
        }

        /// <summary>
        /// Runs an action on the main thread, as a user's touch would, and waits until the app
        /// has finished what it started.
        /// </summary>
        public static void Run(Action action)
        {
            Main.Invoke(() => { action(); return 0; });
            Settle();
        }

        public static T Run<T>(Func<T> func)
        {
            var result = Main.Invoke(func);
            Settle();
            return result;
        }

        static void Settle()
        {
            if (!Main.WaitIdle())
                throw new TimeoutException("The app is still busy: an alert or a call has not ended.");
        }

        /// <summary>
        /// The page the user sees.
        /// </summary>
        public static Page Page => Main.Invoke(() => UserDialogService.TopPage);

        /// <summary>
        /// The phone's back button: the app gets it first, and when it does not handle it the app
        /// ends, as Android ends the activity.
        /// </summary>
        public static void PressBack()
        {
            Run(() =>
            {
                if (!Application.Current.MainPage.SendBackButtonPressed())
                    Close();
            });
        }

        public static void Close()
        {
            Closed = true;
            Console.WriteLine("CLOSED");
        }

        /// <summary>
        /// What the page shows: its type, title, and the texts of its labels, buttons, entries and
        /// pickers.
        /// </summary>
        public static string Describe(Page page)
        {
            return Main.Invoke(() =>
            {
                var text = new StringBuilder(page.GetType().Name + ": " + page.Title + "\n");
                foreach (var element in page.Descendants().Where(e => (e as VisualElement)?.IsVisible != false))
                {
                    switch (element)
                    {
                        case Label label when !string.IsNullOrEmpty(label.Text): text.AppendLine("  " + label.Text); break;
                        case Button button: text.AppendLine("  [" + button.Text + "]"); break;
                        case Entry entry: text.AppendLine("  <" + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text) + "|" + entry.Placeholder + ">"); break;
                        case Picker picker: text.AppendLine("  " + picker.Title + ": " + string.Join(", ", picker.Items)); break;
                    }
                }
                return text.ToString();
            });
        }

        static void Show(Page page)
        {
            Enable(page);
            page.SendAppearing();
        }

        static void Enable(Element element)
        {
            foreach (var visual in new[] { element }.Concat(element.Descendants()).OfType<VisualElement>().Where(v => !v.IsPlatformEnabled))
            {
                visual.IsPlatformEnabled = true;
                if (visual is NavigationPage navigation)
                    Follow(navigation);
                if (visual is ListView list)
                    Follow(list);
            }
        }

        /// <summary>
        /// Each cell of a list appears once, as a list renderer shows it: the cells there now,
        /// and those a change of the list's items brings.
        /// </summary>
        static void Follow(ListView list)
        {
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            void show()
            {
                foreach (Cell cell in cells.Cast<Cell>().ToList())
                    if (appeared.TryAdd(cell, null))
                        cell.SendAppearing();
            }
            cells.CollectionChanged += (sender, e) => show();
            show();
        }

        /// <summary>
        /// The page a push or pop brings on top appears, and the one it covers disappears.
        /// </summary>
        static void Follow(NavigationPage navigation)
        {
            bool shown() => Application.Current.MainPage == navigation;
            navigation.PropertyChanging += (sender, e) =>
            {
                if (e.PropertyName == nameof(NavigationPage.CurrentPage) && shown())
                    navigation.CurrentPage?.SendDisappearing();
            };
            navigation.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(NavigationPage.CurrentPage) && shown())
                    navigation.CurrentPage?.SendAppearing();
            };
        }

        public static void Initialize()
        {
            if (initialized)
                return;
            initialized = true;
            Device.PlatformServices = new PlatformServices(Main);
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.RegisterSingleton<ILoadingService>(new LoadingService());
            DependencyService.RegisterSingleton<INetworkConnection>(new NetworkConnection());
            DependencyService.RegisterSingleton<ISharedPreference>(new SharedPreference());
            DependencyService.RegisterSingleton<ICircleImage>(new CircleImageFiles());
            DependencyService.RegisterSingleton<IDevice>(Phone.Screen);
            MessagingCenter.Subscribe<Page, AlertArguments>(Alerts, Page.AlertSignalName, (page, args) =>
            {
                Show(args.Title, args.Message);
                var answer = Answers.Count > 0 ? Answers.Dequeue() : args.Accept;
                args.SetResult(answer == args.Accept || (answer != args.Cancel && args.Cancel == null));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Alerts, Page.ActionSheetSignalName, (page, args) =>
            {
                Show(args.Title, string.Join(" | ", args.Buttons));
                args.SetResult(Answers.Count > 0 ? Answers.Dequeue() : args.Buttons.FirstOrDefault() ?? args.Cancel);
            });
        }

        static void Show(string title, string message)
        {
            Console.WriteLine("ALERT " + title + ": " + message);
            lock (Alerts)
                Alerts.Add(title + ": " + message);
        }
    }
}
