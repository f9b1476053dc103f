/*
 * Builds the signed-in home screen: a header with the employee's photo and name, a calendar
 * running from two months back to the end of this month, and a menu panel that slides in from the
 * right. Picking a date first checks the network and a remote host. For a date on or before today,
 * it then loads the timesheet panel into ESGlobalSettings and replaces this page with a timesheet
 * page for that week. The constructor wires every handler, and these share the page state
 * IsDateSelected, PanelShowing and bExit. App.Locator.Login.isDashboard is true while this page is
 * showing. A "Logout" message from the menu replaces this page with the login page once the user
 * confirms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin;
using Xamarin.Forms;
using ESAnywhere.Controls;
using ESAnywhere.Core.Device;
using ESAnywhere.ESProperties;
using ESAnywhere.Models;
using ESAnywhere.Pages;
using ESAnywhere.ViewModels;
using Plugin.Connectivity;
using System.Linq.Expressions;
using ESAnywhere.Core.IOC;
using System.Globalization;
using static ESAnywhere.Consumer.TimeSheetPanelRetrieve;

namespace ESAnywhere.Views
{
    public class WelcomePageView : MasterPage
    {
        /// <summary>
        /// Kept as a field because the date, menu-button and tap handlers all enable, disable, hide
        /// or recolour it after construction.
        /// </summary>
        private readonly CalendarView _calendarView;
        private bool _PanelShowing;
        /// <summary>
        /// True while the menu panel is slid open. The menu button flips it, and so does the
        /// one-off tap on the left strip that closes the panel.
        /// </summary>
        private bool PanelShowing
        {
            get { return _PanelShowing; }
            set { _PanelShowing = value; }
        }
        readonly RelativeLayout _relativeLayout;
        bool IsDateSelected;
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Paired with the Appearing handler at the end of the constructor, so isDashboard is
            // true only between this page appearing and disappearing.
            App.Locator.Login.isDashboard = false;
            GC.Collect();
        }

        Constant constants = new Constant();
        public String EmployeeName = "";

        /// <summary>
        /// Starts true so the first back press shows the exit dialog instead of leaving the page.
        /// </summary>
        bool bExit = true;   

        public WelcomePageView (IDevice device,string EmpName)
        {
            ViewModels.WelcomeViewModel viewModel = App.Locator.Welcome;
            BindingContext = viewModel;
            viewModel.Navigation = Navigation;
            // Holds the logout dialog's answer and is captured by the Logout handler; true means
            // the user chose "No".
            var Islogout = true;
            var loadingService = DependencyService.Get<ILoadingService>();
            DependencyService.Get<INetworkConnection>();
            IsDateSelected = true;
            // Every size on the page scales from these display values: the photo is 0.19X by
            // 0.11Y, the header row and first column are 0.12Y, the calendar is X wide, and the
            // main row is 2X wide.
            var properties = new DeviceSpecificProperties(device.Display);
            var X = properties.OriginX;
            var Y = properties.OriginY;
            NavigationPage.SetHasNavigationBar(this, true);
            var btn_Menu = new ToolbarItem
            {
                Icon = "menu.png",
            };
            ToolbarItems.Add(btn_Menu);

            ICircleImage CircleIcon = DependencyService.Get<ICircleImage>();
            string circle;
            var CircleImage = new CircleImage
            {
                WidthRequest = 0.19 * X,
                HeightRequest = 0.11 * Y
            };

            // When Imagebool is set, the photo is read from a file named after the ResourceID. The
            // bytes are read once, and the stream factory wraps them in a new MemoryStream each
            // time the image source asks for one.
            if (ESGlobalSettings.Imagebool == true)
            {
                circle = CircleIcon.GetResourcePath(ESGlobalSettings.authentication.ResourceID + ".png");
                var imagebytes = CircleIcon.ReadAllBytes(circle);
                CircleImage.Source = ImageSource.FromStream(() => new MemoryStream(imagebytes));

            }
            else
            {
                CircleImage.Source = "EmpTest.png";
            }
            var labelEmployeeName = new Label
            {
                Text = EmpName,
                FontSize = constants.employeeNameFontSize,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            var nameParts = EmpName.Split(' ');
            // Split always returns at least one part, so only the length test decides. For
            // example, a 26-character name with two spaces is shown on three lines.
            if (EmpName.Length > 20 && nameParts.Length >= 1)
            {
                labelEmployeeName.Text = EmpName.Replace(' ', '\n');
            }
            var grid = new Grid
            {
                Padding = 3,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                    {
                        new RowDefinition { Height = Y*0.12},



                    },
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = Y*0.12 },
                        new ColumnDefinition { Width = GridLength.Auto},


                    }
            };
            // The photo sits in column 0 spanning rows 0 to 3, and the name sits beside it in
            // column 1, row 0.
            grid.Children.Add(CircleImage, 0, 1, 0, 3);
            grid.Children.Add(labelEmployeeName, 1, 2, 0, 1);

            var menu = new MenuPage(X, Y);
            StackLayout leftPageLayout;

          
            #region Calendar

            // The range covers whole months. For example, if today is 15 March, MinDate is 1
            // January and MaxDate is 31 March, and CurrentDate is taken from today.
            _calendarView = new CalendarView
            {
                CurrentDate = CalendarView.CurrentDayOfMonth(DateTime.Today),
                MinDate = CalendarView.FirstDayOfMonth(DateTime.Today.AddMonths(-2)),
                MaxDate = CalendarView.LastDayOfMonth(DateTime.Today),
                HighlightedDateBackgroundColor = Color.Transparent,
                ShouldHighlightDaysOfWeekLabels = false,
                SelectionBackgroundStyle = CalendarView.BackgroundStyle.CircleOutline,
                TodayBackgroundStyle = CalendarView.BackgroundStyle.CircleFill,
                HighlightedDaysOfWeek = new[] { DayOfWeek.Saturday, DayOfWeek.Sunday },
                ShowNavigationArrows = true,
                DateForegroundColor = Color.White,
                DayOfWeekLabelForegroundColor = Color.White,
                NavigationArrowsColor = Color.White,
                MonthTitleForegroundColor = Color.White,
                MonthTitleBackgroundColor = new Color(0.0, 0.0, 0.0, 0.2),
                ESLogStatus = viewModel.Status

                
            };
            // This is decided once at construction. On iOS a selected date after today gets a
            // transparent selection background; the date handler applies the same rule on Android
            // for each tap.
            if (Device.OS == TargetPlatform.iOS)
            {
                if (_calendarView.SelectedDate > DateTime.Today)
                {
                    _calendarView.SelectedDateBackgroundColor = Color.Transparent;
                    
                }
                else if (_calendarView.SelectedDate <= DateTime.Today)
                {
                    _calendarView.SelectedDateBackgroundColor = Color.Default;
                }
            }
            else if (Device.OS == TargetPlatform.Android)
            {
                // On Android, the calendar is disabled whenever CurrentDate is after today, and its
                // dates are then drawn in black.
                if (_calendarView.CurrentDate <= DateTime.Today)
                {
                    _calendarView.DateForegroundColor = Color.White;
                }
                else
                {
                    _calendarView.IsEnabled = false;
                    _calendarView.DateForegroundColor = Color.Black;
                }
                _calendarView.HighlightedDateBackgroundColor = Color.White;
                _calendarView.MonthTitleBackgroundColor = Color.Transparent;
                 _calendarView.DayOfWeekLabelBackgroundColor = Color.Transparent;
            }     
            #endregion
             _relativeLayout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 0)
            };
            // The calendar is pinned to the top-left corner and is X wide. Its height is twice the
            // parent layout's height.
            _relativeLayout.Children.Add(_calendarView,
                Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(p => { return X;}),
                Constraint.RelativeToParent(p => { return p.Height * 2; })
            );
        
            leftPageLayout = new StackLayout {
                Padding = new Thickness (0, 0, 0, 0),
                Spacing = 0,
                Children = {grid,               
                            _relativeLayout
                           }
            };

            // Hosts the MenuPage's content rather than the page itself, over a black background at
            // alpha 180 of 255.
            var RightPanel = new StackLayout {
                Children = {
                    menu.Content
                },
                BackgroundColor = Color.FromRgba(0,0,0,180),
            };

            // The left page and the menu panel sit side by side in one 2X-wide row. Opening the
            // menu slides this whole row left instead of moving the panel alone.
            var main = new StackLayout { Spacing = 0, WidthRequest = X* 2,Orientation = StackOrientation.Horizontal};

            main.Children.Add(leftPageLayout);
            main.Children.Add(RightPanel);
            Content = main;
            _calendarView.DateSelected += async (object sender, DateTime e) =>
            {
                 try
                {
                    // Both checks run before any branch is taken, and the reachability check waits
                    // up to 5000 ms. Losing the network or the host replaces MainPage with an
                    // ErrorPage.
                    bool IsNetWorkAvailable = App.Locator.Login.CheckConnection();
                    var isReachable = await CrossConnectivity.Current.IsRemoteReachable(Constant.remote, Constant.port, 5000);
                   
                    if (!IsNetWorkAvailable)
                    {
                        var error = new ErrorPage("No connection!");
                        Application.Current.MainPage = error;
                        await Navigation.PopToRootAsync();
                    }
                    else if (!isReachable)
                    {
                        var error = new ErrorPage("Not reachable!");
                        Application.Current.MainPage = error;
                        await Navigation.PopToRootAsync();
                    }
                    else if (isReachable == true)
                    {
                        // Stored for every tapped date once the host is reachable, including dates
                        // after today, which load nothing further.
                        ESGlobalSettings.SelectedDate = Convert.ToDateTime(e.Date, CultureInfo.InvariantCulture);

                        ESGlobalSettings.gStrDecimal_Seperator = Constant.Get_Decimal_Separator();
                        if (Device.OS == TargetPlatform.Android)
                        {
                            if (e.Date > DateTime.Today)
                            {
                                _calendarView.SelectedDateBackgroundColor = Color.Transparent;
                            }
                            else if (e.Date <= DateTime.Today)
                            {
                                _calendarView.SelectedDateBackgroundColor = Color.Default;
                            }
                        }
                        if (e.Date <= DateTime.Today)
                        {
                            // IsDateSelected is cleared before the first await, so a second date
                            // tap during loading cannot start another timesheet load or push
                            // another page. It is set back only when the load fails, so otherwise
                            // only one date selection per page instance takes effect.
                            if (IsDateSelected==true)
                            {
                                IsDateSelected = false;
                                loadingService.Show("Loading Please Wait");
                                // The panel is fetched for today and the resource, not for the
                                // tapped date. The week data and month name come from the tapped
                                // date's string.
                                ESGlobalSettings.TimeSheetPanel = await App.Locator.TimeSheet.GetTimeSheetPanelFinalList(DateTime.Today.Date, ESGlobalSettings.authentication.ResourceID);
                                var myCollection = GetCurrentWeekData.GetWeekData(e.Date.ToString());
                                ESGlobalSettings.DashboardCall = true;
                                string monthName = App.Locator.TimeSheet.MonthName(e.Date.ToString());
                                var timeSheetPage = new TimeSheetPageView(Resolver.Resolve<IDevice>(), myCollection, monthName);
                                // Inserting the timesheet page below this one and then popping
                                // leaves the timesheet page in this page's place, so going back
                                // does not return here.
                                Navigation.InsertPageBefore(timeSheetPage, this);
                                await Navigation.PopAsync();
                                _calendarView.IsEnabled = false;
                                loadingService.Hide();
                               
                            }
                        }

                    }
                }

                catch (Exception ex)
                {
                    // An exception from any step, including the loads, is reported, hides the
                    // loader and reopens the IsDateSelected gate so another tap can retry.
                    Insights.Report(ex);
                    loadingService.Hide();
                    IsDateSelected = true;
                }

           };


            // Subscribed per page instance with no matching Unsubscribe here; only the "Logout" of
            // this page's own menu is taken, so an earlier welcome page does not act on it.
            MessagingCenter.Subscribe<MenuPage, bool>(this, "Logout", async (sender, arg) =>
            {
                try
                {
                    // DisplayAlert returns true for its accept button, which is "No" here. So
                    // Islogout is false only when the user chose "Yes".
                    Islogout = await DisplayAlert("", "Are you sure you want to logout?", "No", "Yes");
                    if (!Islogout)
                    {
                        App.Locator.Login.ImageExist = false;
                        // The name is read before authentication is set to null. It is then kept
                        // as the remembered user name and passed to the new login page.
                        var resourceName = ESGlobalSettings.authentication.ResourceName.ToString();
                        ESGlobalSettings.authentication = null;
                        var login = App.Locator.Login;
                        login.RememberME("","","false", 0);
                        login.RememberUserName(resourceName);
                        var loginPage = new LoginPage(Resolver.Resolve<IDevice>(), resourceName);
                        // Same swap as the date handler: the login page takes this page's place in
                        // the stack.
                        Navigation.InsertPageBefore(loginPage, this);
                        await Navigation.PopAsync();
                      
                    }
                    // Runs on both answers, so the menu shows nothing selected after the dialog.
                    App.Locator.Welcome.MenuList.SelectedItem = null;
                }
                catch (Exception ex)
                {
                    Insights.Report(ex);
                }

            }, menu);

            // Opening slides the row left, hides and disables the calendar, and adds a tap to the
            // left strip. That tap closes the panel and removes itself. Closing with the button
            // clears the strip's gestures instead.
            btn_Menu.Clicked += (sender, e) =>
            {
                PanelShowing = !PanelShowing;
                if (PanelShowing == true)
                {
                    var bounds = main.Bounds;
                    // For example, with X = 360 the row moves to x = -300 and stays 720 wide, so a
                    // 60-unit strip of the left page remains visible to tap.
                    var NewBounds = new Rectangle(0 - (X / 1.2), 0, X * 2, bounds.Height);
                    main.LayoutTo(NewBounds, 250, Easing.CubicIn);
                    _calendarView.IsEnabled = false;                    
                    _calendarView.IsVisible = false;


                    // Add Tap gesture on the left panel
                    var tap = new TapGestureRecognizer();
                    leftPageLayout.GestureRecognizers.Add(tap);
                    tap.Tapped += (tapSender, tapArgs) =>
                    {
                        _calendarView.IsEnabled = true;                      
                        var currentBounds = main.Bounds;
                        var closedBounds = new Rectangle(0, 0, X * 2, currentBounds.Height);
                        main.LayoutTo(closedBounds, 250, Easing.CubicIn);
                        _calendarView.IsVisible = true;
                        // Sets PanelShowing back to false, so the next button press opens the
                        // panel again.
                        PanelShowing = !PanelShowing;
                        leftPageLayout.GestureRecognizers.Remove(tap);
                    };
                }
                else  // Panel Hidde UI Bring back to normal
                {                 
                    // The left strip's tap added when the panel opened goes too, so the next
                    // opening does not leave two taps that each flip PanelShowing.
                    leftPageLayout.GestureRecognizers.Clear();
                    _calendarView.IsEnabled = true;
                    var bounds = main.Bounds;
                    var NewBounds = new Rectangle(0, 0, X *2, bounds.Height);
                    main.LayoutTo(NewBounds, 250, Easing.CubicIn);
                    _calendarView.IsVisible = true;
                }
            };          
            // Sets isDashboard on every appearance, including returns to this page, since
            // OnDisappearing clears it.
            this.Appearing += (sender, e) =>
            {
                App.Locator.Login.isDashboard = true;
            };
        }

        /// <summary>
        /// Returning true consumes the back press. While bExit is true, each press only queues the
        /// exit dialog. After a "Yes" on a platform other than Android, bExit stays false and later
        /// presses fall through to the default back behaviour.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            if (!bExit)
            {
                return false;
            }
            else 
            {
                // The dialog is queued on the main thread, so the return below uses the value of
                // bExit from before the user answers.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    bExit = await DisplayAlert("ES Anywhere", "Do you want to exit the application?", "No", "Yes");
                    // "Yes" is the cancel button, so it sets bExit to false. On Android that
                    // answer closes the app through the loading service.
                    if (!bExit && Device.OS == TargetPlatform.Android)
                        DependencyService.Get<ILoadingService>().CloseApp();
                });
            }

            return bExit;
        }
    }
}
