/*
 * Builds the timesheet screen: a strip of day cells between back and forward arrows, a month
 * banner, and a customer button and a recent-tasks button, each with a list below it. The arrows
 * ask Pages.GetCurrentWeekData for the week before or after and draw its days into grid columns 1
 * to 7. Columns 0 and 8 switch between an arrow and a blank box, based on whether the week holds
 * today or reaches two months back. Before doing any work, the click and tap handlers check the
 * network connection and whether the server can be reached. Flags and lists in ESGlobalSettings
 * decide which list shows when the page is built. Each time the page appears, the strip is rebuilt
 * around ESGlobalSettings.SelectedDate.
 */
using Xamarin.Forms;
using Plugin.Connectivity;
using ESAnywhere.ESProperties;
using System.Collections.Generic;
using static ESAnywhere.Consumer.CustomerListRetrieve;
using Xamarin.Forms.Xaml;
using ESAnywhere.ViewCells;
using ESAnywhere.Models;
using ESAnywhere.ViewModels;
using Microsoft.Practices.ServiceLocation;
using ESAnywhere.Core.IOC;
using ESAnywhere.Core.Device;
using ESAnywhere.Controls;

using System;

namespace ESAnywhere.Views
{
    public class TimeSheetPageView : MasterPage
    {
        /// <summary>
        /// Gives the colours for the month label and the customer and recent-task buttons.
        /// </summary>
        Constant constants;
        /// <summary>
        /// Latch for the dashboard toolbar item. The constructor sets it true, and the toolbar
        /// handler clears it before it awaits anything.
        /// </summary>
        bool IsTapToolbar = false;
        /// <summary>
        /// Days drawn in grid columns 1 to 7. Index 0 is the earliest day, index 3 picks the
        /// banner's month and index 6 is the last day, so every list stored here needs at least
        /// seven entries.
        /// </summary>
        IList<Pages.GetCurrentWeekData.DateObject> shownWeek { get; set; }
       

        public TimeSheetPageView (IDevice device, IList<Pages.GetCurrentWeekData.DateObject> weekList, string MonthName)
        {
            constants = new Constant ();

            // The shared TimeSheet view model gets this page's Navigation, so the customer
            // handler's PushAsync through App.Locator.TimeSheet.Navigation lands on this page's
            // stack.
            BindingContext = App.Locator.TimeSheet;
            App.Locator.TimeSheet.Navigation = Navigation;
            var sp = new DeviceSpecificProperties (device.Display);
            // Width sets every horizontal size below: the grid columns, the grid bounds and the
            // month label offsets.
            double Width = sp.OriginX;
            double height = sp.OriginY;
            IsTapToolbar = true;
            Title = "TIMESHEET";

            ToolbarItem Dash_toolbaritem = new ToolbarItem ();
            Dash_toolbaritem.Icon = "Dashboard.png";
            this.ToolbarItems.Add (Dash_toolbaritem);
            // Nine columns on one 75-unit row. The two arrow columns take 13% of Width each and
            // the seven day columns take 10.3% each, which adds up to 98.1% of Width. For example,
            // Width 320 gives arrow columns of 41.6 and day columns of 32.96, 313.92 in total.
            Grid grid = new Grid {
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing=1,
                
                RowDefinitions = {
                     new RowDefinition { Height = new GridLength ( 75 ,GridUnitType.Absolute ) },
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength (Width * 0.13 ,GridUnitType.Absolute ) },
                new ColumnDefinition { Width = new GridLength ( Width * 0.103 ,GridUnitType.Absolute ) },
                    new ColumnDefinition { Width = new GridLength ( Width * 0.103 ,GridUnitType.Absolute ) },
                    new ColumnDefinition { Width = new GridLength ( Width * 0.103 ,GridUnitType.Absolute ) },
                    new ColumnDefinition { Width = new GridLength ( Width * 0.103 ,GridUnitType.Absolute ) },
                    new ColumnDefinition { Width = new GridLength ( Width * 0.103 ,GridUnitType.Absolute ) },
                    new ColumnDefinition { Width = new GridLength ( Width * 0.103 ,GridUnitType.Absolute ) },
                    new ColumnDefinition { Width = new GridLength ( Width * 0.103 ,GridUnitType.Absolute ) },
                    new ColumnDefinition { Width = new GridLength ( Width * 0.13 ,GridUnitType.Absolute ) },

                },
            };

            // One loading indicator is shared by the constructor and all handlers. The handlers
            // pair Show with Hide on their own paths.
            var loadingService = DependencyService.Get<ILoadingService>();
             
            var monthName = new Label {
                Text = MonthName.Replace (".", "").ToUpper (),
                TextColor = constants.TimeSheet_month_txt,
                FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
                BackgroundColor = constants.TimeSheet_month_bg,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            double monthLeft = 0.6;
            double monthWidth = Width * 0.8;
            var leftArrow = new Image {
                Source = "LeftArrow.png",
                HeightRequest = 35,
                WidthRequest = 15,
            };
            var rightArrow = new Image {
                Source = "RightArrow.png",
                HeightRequest = 35,
                WidthRequest = 15,
            };
            // The top and bottom padding of 20, plus the 35-unit arrow, add up to 75 units, which
            // fills the grid row.
            var leftArrowLayout = new StackLayout {
                Children = { 
                    leftArrow
                },
                BackgroundColor = Color.FromHex("#f2ae94"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0,20,0,20)
            };
            var rightArrowLayout = new StackLayout {
                Children = { 
                    rightArrow
                },
                BackgroundColor = Color.FromHex("#f2ae94"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0,20,0,20)
            };
            // Same size, colour and padding as the arrow boxes but with no image. When navigation
            // in one direction is not allowed, this box stands in column 0 or 8 so the strip keeps
            // its shape.
            var blankArrowLayout=new StackLayout{
                WidthRequest = 15,
                HeightRequest = 35,
                BackgroundColor = Color.FromHex("#f2ae94"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0,20,0,20)
            };
            // The back arrow goes in column 0 and the forward arrow in column 8. The checks below
            // may swap either one for the blank box.
            grid.Children.Add (leftArrowLayout, 0, 0);
            grid.Children.Add (rightArrowLayout, 8, 0);
            shownWeek = weekList;
            // Day i goes in column i + 1, so seven days fill columns 1 to 7 between the arrows.
            for (int i = 0; i < shownWeek.Count; i++) {
                grid.Children.Add (new TimeSheetCell (shownWeek [i]).View, (i + 1), 0);
            }
            var customerViews = new RelativeLayout {
                HeightRequest = 75,
                Padding = 0,
                Children = {
                    {grid, Constraint.Constant(0), Constraint.Constant(0), Constraint.Constant(Width), Constraint.Constant(75)},
                    {monthName , Constraint.Constant (Width * monthLeft), Constraint.Constant (0), Constraint.Constant(monthWidth), Constraint.Constant(20)}

                }
            };
            // This is the month label shown at the top of the page. The arrow handlers and
            // Appearing later rewrite its text from the middle day of the shown week.
            var monthBanner = new Label {
                Text = MonthName.Replace (".", "").ToUpper (),
                TextColor = constants.TimeSheet_customer_txt,
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = constants.TimeSheet_customer_bg,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            AbsoluteLayout headerLayout = new AbsoluteLayout ();
            // These bounds only take effect for children of headerLayout. monthName is never added to
            // headerLayout (it lives in customerViews), so only the grid bounds apply there.
            AbsoluteLayout.SetLayoutFlags (grid, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds (grid, new Rectangle (0, 0, Width * 1f, 75));
            AbsoluteLayout.SetLayoutFlags (monthName, AbsoluteLayoutFlags.None);
            if (device.Name.ToUpper().EndsWith("IPHONE6")) {
                AbsoluteLayout.SetLayoutBounds (monthName, new Rectangle (Width * 0.325f, 0, 80, 20));
            } else {
                AbsoluteLayout.SetLayoutBounds (monthName, new Rectangle (Width * 0.4f, 0, 80, 20));
            }
            // The header holds only the day grid, at the bounds set above.
            headerLayout.Children.Add (grid);

            var name = "Select Customer";
            // Uses the stored customer name if there is one, and otherwise the prompt text.
            if (ESGlobalSettings.CustomerName != null) {
                name = ESGlobalSettings.CustomerName;
            }

            var CustNameBtn = new Button {
                IsEnabled = true,
                Image = "CustomerIcon.png",
                Text = GetLimitedString (name, name.Length),
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = constants.TimeSheet_customer_bg,
                TextColor = constants.TimeSheet_customer_txt,
                BorderRadius = 0,
                HeightRequest = 40,
                FontSize = 14
            };
            var FavoritesBtn = new Button {
                IsEnabled = true,
                Image = "Star.png",
                Text = "Recent tasks as of: " + ESGlobalSettings.SelectedDate.ToString("dd-MM-yyyy"),
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = constants.TimeSheet_customer_bg,
                TextColor = constants.TimeSheet_customer_txt,
                BorderRadius = 0,
                HeightRequest = 40,
                FontSize = 14
            };

            var ActivityExpansionLayout = new StackLayout {
                Padding = 0,
                Spacing = 1
            };

            // Activities from ESGlobalSettings fill the activity list at build time. A null list
            // leaves it empty.
            var Activities = ESGlobalSettings.ActivityList;
            if (Activities != null) {
                for (int i = 0; i < Activities.Count; i++) {
                    ActivityExpansionLayout.Children.Add (new TimeSheetActivityCell (device, Activities [i]).View);
                }
            }
            var TaskExpansionLayout = new StackLayout {
                Padding = 0,
                Spacing = 1
            };

            // Recent tasks saved by an earlier load of the favourites button fill the task list
            // again when a new page instance is built.
            var FavoriteTask = ESGlobalSettings.FavTaskList;
            if (FavoriteTask != null) {
                for (int i = 0; i < FavoriteTask.Count; i++) {
                    TaskExpansionLayout.Children.Add (new FavoriteTaskCell (FavoriteTask [i]).View);
                }
            }

            // Loads the recent tasks for the signed-in resource and SelectedDate. On success it
            // switches the page from the activity list to the task list.
            FavoritesBtn.Clicked += async (object sender, System.EventArgs e) => {
                try {
                    DependencyService.Get<INetworkConnection>();
                    var conn = App.Locator.Login.CheckConnection();
                    // The server check waits at most 5000 ms.
                    var remote = await CrossConnectivity.Current.IsRemoteReachable (Constant.remote, Constant.port, 5000);

                    // With no connection, an ErrorPage replaces the main page, and this page's
                    // navigation stack is popped to its root.
                    if (!conn) {
                        var connPage = new ErrorPage ("No connection!");
                        Application.Current.MainPage = connPage;
                        await Navigation.PopToRootAsync ();
                    } else if (!remote) {
                        var connPage = new ErrorPage ("Not reachable!"); 
                        Application.Current.MainPage = connPage;
                        await Navigation.PopToRootAsync ();
                    } else {
                        // The old task cells and activity cells are both cleared first, so only
                        // the new result is shown.
                        TaskExpansionLayout.Children.Clear ();
                        // The button stays disabled after a load. It is enabled again by the
                        // customer button handler, or by the catch below when the load fails.
                        FavoritesBtn.IsEnabled = false;
                        ActivityExpansionLayout.Children.Clear ();
                        ActivityExpansionLayout.IsVisible = false;
                        TaskExpansionLayout.IsVisible = true;
                        // Resets the customer button, since showing recent tasks drops the
                        // customer choice.
                        CustNameBtn.Text = "Select Customer";
                        loadingService.Show ("Loading Please Wait");
                        // The result is kept on the view model and in
                        // ESGlobalSettings.FavTaskList, which a later page instance reads at build
                        // time.
                        App.Locator.TimeSheet.FavoriteTasks = await App.Locator.CustomerModel.GetFavoriteTaskList (ESGlobalSettings.authentication.ResourceID, ESGlobalSettings.SelectedDate);
                        var recentTasks = App.Locator.TimeSheet.FavoriteTasks;
                        ESGlobalSettings.FavTaskList = App.Locator.TimeSheet.FavoriteTasks;
                        if (recentTasks != null && recentTasks.Count > 0) {
                            for (int i = 0; i < recentTasks.Count; i++) {
                                TaskExpansionLayout.Children.Add (new FavoriteTaskCell (recentTasks [i]).View);
                            }
                            // These flags decide the starting visibility of a new page instance:
                            // the task list is shown and the activity list is hidden.
                            ESGlobalSettings.FavouriteTaskCall = true;
                            ESGlobalSettings.DashboardCall = false;
                        } else {
                            // On a null or empty result only an alert is shown. The flags and
                            // FavTaskList still change as set above.
                            await DisplayAlert ("ES Anywhere", "No Recent Tasks", "OK");
                            
                        }
                        // Hide runs here on the path that loaded data. If an exception is thrown
                        // after Show, the catch hides the indicator instead.
                        loadingService.Hide ();
                    }
                } catch (Exception connectivityException) {
                    Xamarin.Insights.Report (connectivityException);
                    loadingService.Hide ();
                    FavoritesBtn.IsEnabled = true;
                }
            };
            // Loads the customer list and pushes the customer selection page.
            CustNameBtn.Clicked += async (object sender, System.EventArgs e) => {
                try {
                    DependencyService.Get<INetworkConnection>();
                    var conn = App.Locator.Login.CheckConnection();
                    var remote = await CrossConnectivity.Current.IsRemoteReachable (Constant.remote, Constant.port, 5000);

                    if (!conn) {
                        var connPage = new ErrorPage ("No connection!");
                        Application.Current.MainPage = connPage;
                        await Navigation.PopToRootAsync ();
                    } else if (!remote) {
                        var connPage = new ErrorPage ("Not reachable!"); 
                        Application.Current.MainPage = connPage;
                        await Navigation.PopToRootAsync ();
                    } else {
                        // Clearing this flag makes a new page instance start with the task list
                        // hidden.
                        ESGlobalSettings.FavouriteTaskCall = false;
                        // Disabling this button during the load stops a second tap from pushing a
                        // second customer page. FavoritesBtn is enabled again so recent tasks can
                        // be reloaded later.
                        CustNameBtn.IsEnabled = false;
                        FavoritesBtn.IsEnabled = true;
                        TaskExpansionLayout.Children.Clear ();
                        TaskExpansionLayout.IsVisible = false;

                        loadingService.Show ("Loading Please Wait");

                        // The customer items are fetched before the page is built, and the page
                        // receives them together with the resource ID.
                        var customerItems = await CustomerItem.CustomerItems (ESGlobalSettings.authentication.ResourceID);
                        var customerPage = new CustomerPageView (Resolver.Resolve<IDevice> (), ESGlobalSettings.authentication.ResourceID, customerItems);
                        NavigationPage.SetBackButtonTitle (customerPage, "");
                        NavigationPage.SetHasBackButton (customerPage, true);
                        await App.Locator.TimeSheet.Navigation.PushAsync (customerPage);

                        // The button is enabled again after the pushed page returns from
                        // PushAsync, or by the catch below when the load fails.
                        CustNameBtn.IsEnabled = true;
                    }
                    // Hide runs after all three branches. On the two error branches, Show was
                    // never called.
                    loadingService.Hide ();
                } catch (Exception connectivityException) {
                    Xamarin.Insights.Report (connectivityException);
                    loadingService.Hide ();
                    CustNameBtn.IsEnabled = true;
                }
            };

            // If any day of the shown week is on or before the first day of the month two months
            // back, the back arrow is swapped for the blank box. For example, on any day in May,
            // weeks that include March 1 or an earlier date cannot go further back.
            for (int k = 0; k < shownWeek.Count; k++) {

                DateTime today = DateTime.Now;
                DateTime monthAndYear = new DateTime (today.Year, today.Month, 1);
                
                var firstAllowedTime = monthAndYear.AddMonths (-2);
                if (shownWeek [k].CurrentDate <= firstAllowedTime) {
                    grid.Children.Remove (leftArrowLayout);
                    grid.Children.Add (blankArrowLayout, 0, 0);

                    break;

                }

            }

            // Back arrow: moves to the week that ends the day before the first shown day.
            var leftArrowTap = new TapGestureRecognizer();
            leftArrowTap.Tapped += async (object sender, System.EventArgs e) => {
                try {
                    DependencyService.Get<INetworkConnection>();
                    var conn = App.Locator.Login.CheckConnection();
                    var remote = await CrossConnectivity.Current.IsRemoteReachable (Constant.remote, Constant.port, 5000);

                    if (!conn) {
                        var connPage = new ErrorPage ("No connection!");
                        Application.Current.MainPage = connPage;
                        await Navigation.PopToRootAsync ();
                        // Returns early so an error page never leads into redrawing the strip.
                        return;
                    } else if (!remote) {
                        var connPage = new ErrorPage ("Not reachable!"); 
                        Application.Current.MainPage = connPage;
                        await Navigation.PopToRootAsync ();
                        return;
                    }

                    // Removing the blank box clears it from whichever arrow column holds it. The
                    // forward arrow is then put back in column 8 without any check.
                    grid.Children.Remove (blankArrowLayout);
                    grid.Children.Add (rightArrowLayout, 8, 0);
                    DateTime date = shownWeek [0].CurrentDate;
                    // For example, if the first shown day is Monday the 10th, the date passed on
                    // is Sunday the 9th. It is passed as a string in the current culture's format.
                    date = date.AddDays (-1);
                    var previousWeekList = Pages.GetCurrentWeekData.GetPreviousWeekData (date.ToString ());
                    for (int l = 0; l < previousWeekList.Count; l++) {
                        // The new days go in columns 1 to 7, the same columns the old days used.
                        grid.Children.Add (new TimeSheetCell (previousWeekList [l]).View, (l + 1), 0);
                    }

                    // The month comes from the fourth day, so a week that spans two months takes
                    // the later month when that day falls in it. For example, a week from Monday
                    // 29 April to Sunday 5 May has 2 May at index 3 and shows MAY.
                    monthBanner.Text = App.Locator.TimeSheet.MonthName (previousWeekList [3].CurrentDate.ToString ()).ToUpper ();
                    shownWeek = previousWeekList;

                    // Checks the back limit again for the new week. It is the same test used at
                    // build time and on Appearing.
                    for (int k = 0; k < shownWeek.Count; k++) {

                        DateTime today = DateTime.Now;
                        DateTime monthAndYear = new DateTime (today.Year, today.Month, 1);
                        var firstAllowedTime = monthAndYear.AddMonths (-2);
                        if (shownWeek [k].CurrentDate <= firstAllowedTime) {
                            grid.Children.Remove (leftArrowLayout);
                            grid.Children.Add (blankArrowLayout, 0, 0);

                            break;

                        }
                    }
                } catch (Exception connectivityException) {
                    // Errors are only reported. This handler never shows the loading indicator.
                    Xamarin.Insights.Report (connectivityException);
                }
            };
            loadingService.Show ("Loading Please Wait");
            leftArrow.GestureRecognizers.Add (leftArrowTap);
            loadingService.Hide ();
            // Disables forward navigation when the shown week contains today. The equality only
            // matches if CurrentDate is at midnight.
            for (int l = 0; l < shownWeek.Count; l++) {
                if (shownWeek [l].CurrentDate == DateTime.Today.Date) {
                    grid.Children.Remove (rightArrowLayout);
                    grid.Children.Add (blankArrowLayout, 8, 0);
                    break;
                }
            }

            var rightArrowTap = new TapGestureRecognizer();
            // Forward arrow: move one week later, starting the day after the last shown day
            // (shownWeek[6]).
            rightArrowTap.Tapped += async (object sender, System.EventArgs e) => {
                try {
                    DependencyService.Get<INetworkConnection>();
                    var conn = App.Locator.Login.CheckConnection();
                    var remote = await CrossConnectivity.Current.IsRemoteReachable (Constant.remote, Constant.port, 5000);

                    if (!conn) {
                        var connPage = new ErrorPage ("No connection!");
                        Application.Current.MainPage = connPage;
                        await Navigation.PopToRootAsync ();
                    } else if (!remote) {
                        var connPage = new ErrorPage ("Not reachable!"); 
                        Application.Current.MainPage = connPage;
                        await Navigation.PopToRootAsync ();
                    } else {
                        // Moving forward always makes the back arrow available again in column 0.
                        grid.Children.Remove (blankArrowLayout);
                        grid.Children.Add (leftArrowLayout, 0, 0);
                        loadingService.Show ("Loading Please Wait");
                        // The next week starts the day after shownWeek[6]. For example, if the
                        // last shown day is Sunday the 16th, the date passed on is Monday the
                        // 17th.
                        DateTime date = shownWeek [6].CurrentDate;
                        date = date.AddDays (1);
                        IList<Pages.GetCurrentWeekData.DateObject> nextWeekList = Pages.GetCurrentWeekData.GetNextWeekData (date.ToString ());

                        for (int i = 0; i < nextWeekList.Count; i++) {
                            grid.Children.Add (new TimeSheetCell (nextWeekList [i]).View, (i + 1), 0);
                        }
                        monthBanner.Text = App.Locator.TimeSheet.MonthName (nextWeekList [3].CurrentDate.ToString ()).ToUpper ();
                        shownWeek = nextWeekList;
                
                        // Once the new week contains today, the forward arrow gives way to the
                        // blank box. This stops navigation past the current week.
                        for (int k = 0; k < shownWeek.Count; k++) {
                            if (shownWeek [k].CurrentDate == DateTime.Today.Date) {
                                grid.Children.Remove (rightArrowLayout);
                                grid.Children.Add (blankArrowLayout, 8, 0);
                                break;
                            }
                        }
                    }
                } catch (Exception connectivityException) {
                    Xamarin.Insights.Report (connectivityException);
                }
                // Hide runs after the try/catch on every path: success, error page or exception.
                loadingService.Hide ();
            };
            rightArrow.GestureRecognizers.Add (rightArrowTap);

            // Replaces this page with the welcome page.
            Dash_toolbaritem.Clicked += async (object sender, System.EventArgs e) => {
                // This acts as a one-shot latch. The success path leaves it false, so a later tap
                // on this page instance does nothing; a navigation that throws sets it back.
                if (IsTapToolbar) {
                    IsTapToolbar = false;
                    try {
                        DependencyService.Get<INetworkConnection>();
                        var conn = App.Locator.Login.CheckConnection();
                        var remote = await CrossConnectivity.Current.IsRemoteReachable (Constant.remote, Constant.port, 5000);

                        if (!conn) {
                            var connPage = new ErrorPage ("No connection!");
                            Application.Current.MainPage = connPage;
                            await this.Navigation.PopToRootAsync ();
                            return;
                        } else if (!remote) {
                            var connPage = new ErrorPage ("Not reachable!"); 
                            Application.Current.MainPage = connPage;
                            await this.Navigation.PopToRootAsync ();
                            return;
                        }
                        Convert.ToInt32 (ESGlobalSettings.authentication.ResourceID);
                        var welcomePage = new WelcomePageView (Resolver.Resolve<IDevice> (), ESGlobalSettings.authentication.ResourceName);
                        // The welcome page is inserted below this page and this page is popped, so
                        // the welcome page takes its place without adding an extra back entry.
                        this.Navigation.InsertPageBefore (welcomePage, this);
                        await this.Navigation.PopAsync ();
                        IsTapToolbar = false;

                    } catch (Exception connectivityException) {
                        Xamarin.Insights.Report (connectivityException);
                        // Only a failure in the checks or the navigation resets the latch, which
                        // allows another tap.
                        IsTapToolbar = true;
                    }
                }
            };

            // Any GeneralAlert sent under "ShowAlert" by Application.Current is shown as an alert
            // on this page, using the alert's own message and button text.
            MessagingCenter.Subscribe<Xamarin.Forms.Application, Pages.GeneralAlert>(this, "ShowAlert", async (sender, message) =>
            {
                await DisplayAlert("ES Anywhere", message.Message, message.Accept);
                return;
            }, Xamarin.Forms.Application.Current);

            // These flags set the starting visibility of the lists. DashboardCall clears and hides
            // both lists. FavouriteTaskCall hides the activities and shows the saved tasks. With
            // neither flag set, the activities stay visible and the task list is hidden. If both
            // flags are true, the task list is cleared first and then shown empty.
            if (ESGlobalSettings.DashboardCall) {
                CustNameBtn.Text = "Select Customer";
                ActivityExpansionLayout.Children.Clear ();
                ActivityExpansionLayout.IsVisible = false;
                TaskExpansionLayout.Children.Clear ();
                TaskExpansionLayout.IsVisible = false;
            }
            if (ESGlobalSettings.FavouriteTaskCall) {
                CustNameBtn.Text = "Select Customer";
                ActivityExpansionLayout.Children.Clear ();
                ActivityExpansionLayout.IsVisible = false;
                TaskExpansionLayout.IsVisible = true;
                
            }
            if (!ESGlobalSettings.FavouriteTaskCall) {
                TaskExpansionLayout.Children.Clear ();
                TaskExpansionLayout.IsVisible = false;
            }

            // Top-to-bottom order: banner, day strip, customer button, scrollable activities,
            // recent-tasks button, scrollable tasks.
            var layout = new StackLayout {
                Spacing = 0.5,
                Padding = 0,
                Children = {
                    monthBanner,
                    headerLayout,
                    CustNameBtn,
                    new ScrollView{Padding=0,
                        Content=ActivityExpansionLayout,
                         HorizontalOptions = LayoutOptions.FillAndExpand

                     },
                    FavoritesBtn,
                    new ScrollView{Padding=0,
                        Content=TaskExpansionLayout,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    }

                }
            };
            this.Content = layout;

            // Runs every time the page appears, including the return from the customer page. It
            // loads today's timesheet panel into ESGlobalSettings and rebuilds the strip around
            // SelectedDate.
            this.Appearing += async (object sender, EventArgs args) => {
                
                        ESGlobalSettings.TimeSheetPanel = await App.Locator.TimeSheet.GetTimeSheetPanelFinalList(DateTime.Today.Date, ESGlobalSettings.authentication.ResourceID);
                IList<Pages.GetCurrentWeekData.DateObject> currentWeekList = Pages.GetCurrentWeekData.GetWeekData(ESGlobalSettings.SelectedDate.Date.ToString());
               App.Locator.TimeSheet.MonthName (ESGlobalSettings.SelectedDate.Date.ToString ());
               
                        // Unlike the arrow handlers, this clears the whole grid first and then
                        // puts both arrows back before the limit checks run.
                        grid.Children.Clear ();
                        grid.Children.Add (leftArrowLayout, 0, 0);
                        grid.Children.Add (rightArrowLayout, 8, 0);
                        
                shownWeek = currentWeekList;
                        for (int i = 0; i < shownWeek.Count; i++) {
                            grid.Children.Add (new TimeSheetCell (shownWeek [i]).View, (i + 1), 0);
                        }
                        // The month is again taken from the fourth shown day.
                        monthBanner.Text = App.Locator.TimeSheet.MonthName (shownWeek [3].CurrentDate.ToString ()).ToUpper ();
                // The same today check as at build time disables forward navigation for the
                // current week.
                for(int l=0;l<shownWeek.Count;l++){
                if (shownWeek [l].CurrentDate == DateTime.Today.Date) {
                    grid.Children.Remove (rightArrowLayout);
                    grid.Children.Add (blankArrowLayout, 8, 0);
                    break;
                }
                }

                        // The same two-month limit as at build time decides whether the back arrow
                        // stays.
                        for (int k = 0; k < shownWeek.Count; k++) {

                            DateTime today = DateTime.Now;
                            DateTime monthAndYear = new DateTime (today.Year, today.Month, 1);
                            
                            var firstAllowedTime = monthAndYear.AddMonths (-2);
                            if (shownWeek [k].CurrentDate <= firstAllowedTime) {
                                grid.Children.Remove (leftArrowLayout);
                                grid.Children.Add (blankArrowLayout, 0, 0);

                                break;

                            }

                        }
            };
        }

        /// <summary>
        /// Replaces this page with the welcome page and returns true to stop the default back
        /// handling.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            var welcomePage = new WelcomePageView (Resolver.Resolve<IDevice> (), ESGlobalSettings.authentication.ResourceName);
            this.Navigation.InsertPageBefore (welcomePage, this);
            // PopAsync is not awaited, so DashboardCall is set before the pop finishes. A later
            // TimeSheetPageView then starts with both lists cleared.
            this.Navigation.PopAsync ();
            ESGlobalSettings.DashboardCall = true;
            return true;
        }

        /// <summary>
        /// Input longer than 35 characters is cut to its first 35 characters only when it is
        /// shorter than maxLength is false. The result is trimmed and "..." is added, giving at
        /// most 38 characters. A null input throws on Length.
        /// </summary>
        public static string GetLimitedString (string input, int maxLength)
        {
            if (input.Length > 35) {
                //  Return the smallest of the two values
                input = input.Length < maxLength ? input : input.Substring (0, 35);
                // Trimming first drops any space left at the cut before the dots are added.
                input = input.Trim () + "...";
            } return input;
        }

        protected override void OnDisappearing ()
        {
            base.OnDisappearing ();
            // Forces a full garbage collection each time the page disappears, after the base
            // handling has run.
            GC.Collect ();
        }

    }
}
