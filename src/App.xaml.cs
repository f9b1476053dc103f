/*
 * Picks the app's opening page by running checks in order: device network, reachability through
 * the shared Login view model, its version check, and finally a remembered login. Each failed
 * check yields its own page. Every page is wrapped in a NavigationPage with the same bar colours
 * and stored in the static Displaypage. The constructor and OnStart both build it, and OnResume
 * rebuilds it when Login reports isDashboard.
 */
using System;
using ESAnywhere.Controls;
using ESAnywhere.Core.Device;
using ESAnywhere.Core.IOC;
using ESAnywhere.ESProperties;
using ESAnywhere.MVVM;
using ESAnywhere.Views;
using Xamarin;
using Xamarin.Forms;

namespace ESAnywhere
{
    public class App : Application
    {
        public static Constant constants = new Constant();
        public static ILoadingService loadingService =
            DependencyService.Get<ILoadingService>();
        /// <summary>
        /// Static initializers run in textual order, so loadingService above is already assigned
        /// here; moving this line above it would call GetBuildNumber on null.
        /// </summary>
        public static string VersionNumber = loadingService.GetBuildNumber();
        private static ViewModelLocator _locator;

        public static ViewModelLocator Locator
        {
            // The locator is created on first access and then reused, so every GetMainPage run
            // reads and updates the same Login state.
            get { return _locator ?? (_locator = new ViewModelLocator()); }
        }

        /// <summary>
        /// Holds the last page GetMainPage built; each call replaces it, and the method also
        /// returns it.
        /// </summary>
        public static NavigationPage Displaypage { get; set; }

        public static INetworkConnection networkConnection =
           DependencyService.Get<INetworkConnection>();

        public App()
        {
            MainPage = GetMainPage();
        }

        public static Page GetMainPage()
        {
            // The refresh has to come before IsConnected is read, or the check would see a stale
            // value.
            networkConnection.CheckNetworkConnection();
            if (networkConnection.IsConnected)
            {
                Locator.Login.CheckConnectionStatus();
                if (Locator.Login.isConnected)
                {
                    Locator.Login.GetVersionNumber();
                    // Only a LogicalVersion of 2 or lower, and not 999, goes on to the saved
                    // login; for example 1 continues, while 3 or 999 lead to RedirectStore.
                    if (2 >= Locator.Login.LogicalVersion
                        && Locator.Login.LogicalVersion != 999)
                    {
                        string[] login = Locator.Login.GetRemember();
                        // The comparison is exact and case-sensitive, so "True" or an empty value
                        // falls through to the plain login page.
                        if (login[2] == "true")
                        {
                            // Convert.ToInt32 throws on non-numeric text in login[3] but returns 0
                            // for null. The company is set first, since the saved login reads it.
                            Locator.Login.CurrentComapnyID = Convert.ToInt32(login[3]);
                            string JsonResult = Locator.Login.GetLoginInformation(login[0], login[1], Convert.ToInt32(login[3]));
                            // A null or empty result from the saved login sends the user to
                            // LoginPage with an empty string, the same page used when nothing is
                            // remembered.
                            if (!string.IsNullOrEmpty(JsonResult))
                            {
                                Displaypage = new NavigationPage(new WelcomePageView(Resolver.Resolve<IDevice>(), JsonResult))
                                {
                                    BarBackgroundColor = constants.navigationColor,
                                    BarTextColor = constants.textColor
                                };
                            }
                            else
                            {
                                Displaypage = new NavigationPage(new LoginPage(Resolver.Resolve<IDevice>(), ""))
                                {
                                    BarBackgroundColor = constants.navigationColor,
                                    BarTextColor = constants.textColor
                                };
                            }
                        }
                        else
                        {
                            Displaypage = new NavigationPage(new LoginPage(Resolver.Resolve<IDevice>(), ""))
                            {
                                BarBackgroundColor = constants.navigationColor,
                                BarTextColor = constants.textColor
                            };
                        }
                    }
                    else
                    {
                        Displaypage = new NavigationPage(new RedirectStore())
                        {
                            BarBackgroundColor = constants.navigationColor,
                            BarTextColor = constants.textColor
                        };
                    }
                }
                else
                {
                    Displaypage = new NavigationPage(new ErrorPage("Not reachable!"))
                    {
                        BarBackgroundColor = constants.navigationColor,
                        BarTextColor = constants.textColor
                    };
                }

            }
            else
            {
                Displaypage = new NavigationPage(new ErrorPage("No connection!"))
                {
                    BarBackgroundColor = constants.navigationColor,
                    BarTextColor = constants.textColor
                };
            }
            return Displaypage;
        }

        protected override void OnStart()
        {
            // The constructor has already built a page, so at launch the whole chain of checks
            // runs a second time here.
            MainPage = GetMainPage();
        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {
            try
            {
                // The page is rebuilt only when Login.isDashboard is set; otherwise the current
                // page stays as it was.
                if (Locator.Login.isDashboard)
                {
                    MainPage = GetMainPage();
                }
            }
            catch (Exception ex)
            {
               // Any exception from the checks on resume is reported here instead of being
               // rethrown, and MainPage keeps its previous value.
               Insights.Report(ex);
            }
        }
    }
}
