/*
 * Shows one week of planned hours and comments for a single task as seven stacked day cells. It
 * lets the user page between weeks with arrow images, edit a day's comment in an overlay editor,
 * and save changed days to the server. The constructor builds the layout, loads the week from the
 * Planning2 view model, subscribes to "Comments" messages sent by the cells and wires the save
 * toolbar button. The arrow taps and the save button run the same chain of checks over the seven
 * cells' hour text, and they copy cell values into the view model's items partway through that
 * chain. weekCells and weeklist share indexes 0 to 6, one per day, and a week change refills the
 * same cells rather than making new ones.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using ESAnywhere.Consumer;
using static ESAnywhere.Consumer.CustomerListRetrieve;
using static ESAnywhere.Consumer.TimeSheetPanelRetrieve;
using static ESAnywhere.Consumer.TimeSheetRetrieve;
using ESAnywhere.Controls;
using ESAnywhere.Core.Device;
using ESAnywhere.Core.IOC;
using ESAnywhere.Models;
using ESAnywhere.Pages;
using ESAnywhere.ViewCells;
using ESAnywhere.ViewModels;
using Plugin.Connectivity;
using Xamarin;
using Xamarin.Forms;

namespace ESAnywhere.Views
{
    /// <summary>
    /// All of its state lives in fields shared by the constructor's handlers, the arrow gestures
    /// and the check methods.
    /// </summary>
    public class LogPlanView : MasterPage
    {
        /// <summary>
        /// Supplies the display whose size InitPlanView reads into X and Y.
        /// </summary>
        private IDevice _device;
        private StackLayout mainLayout;
        private Image leftImage;
        private Image rightImage;
        private Label monthLabl;
        private Label taskName;
        /// <summary>
        /// Filled from the device display in InitPlanView and used to size the comment overlay.
        /// </summary>
        private double X;                                         //Width
        private double Y;                                         //Height
        private Grid GrdWeek;
        /// <summary>
        /// One cell per day of the shown week, created once in InitPlanView; index i matches
        /// weeklist[i] and grid row i.
        /// </summary>
        private List<PlanningViewCell> weekCells = new List<PlanningViewCell>();
        /// <summary>
        /// Seven planning items of the shown week from the view model, index 0 being the first day;
        /// refilled on each arrow move.
        /// </summary>
        private IList<PlanningItem> weeklist = new List<PlanningItem>();
        /// <summary>
        /// Fixed culture, so month labels come out with English month names whatever the device
        /// culture is.
        /// </summary>
        private CultureInfo ci = new CultureInfo("en-US");
        /// <summary>
        /// Root of the page: it holds mainLayout at full size and, on top of it, the comment
        /// overlay while that is open.
        /// </summary>
        private RelativeLayout layout = new RelativeLayout();
        /// <summary>
        /// Set true once construction finishes and false after a save succeeds or finds no changes,
        /// so later save taps only show and hide the loading indicator.
        /// </summary>
        private bool IsTapToolbar;
        private StackLayout monthStack;
        /// <summary>
        /// Stops a second tap on save from running while the first one's awaits are pending;
        /// OnDisappearing also reads it.
        /// </summary>
        private bool SavePressable = true;
        /// <summary>
        /// Single save toolbar item, which WeekCellsEnabled and the comment overlay remove and add
        /// back.
        /// </summary>
        private ToolbarItem save;
		/// <summary>
		/// Cleared in OnDisappearing; an open comment editor drops its focus when it sees this
		/// false.
		/// </summary>
		private bool isCurrentPage = true;
        private ScrollView scroll;
        /// <summary>
        /// The editor of the comment overlay opened most recently; each Comments message makes a
        /// new one.
        /// </summary>
        private ExtendedEditor editor;

        /// <summary>
        /// The steps run in a fixed order: DefineMainLayout creates the controls, InitPlanView
        /// needs those controls and loads weeklist, and Validation and the task name need both done
        /// first. Any exception during setup is reported to Insights.
        /// </summary>
        public LogPlanView(IDevice device, Tasks task)
        {
            try
            {
                // Planning2 becomes the binding context; the other methods reach it through
                // App.Locator.Planning2 rather than through vm.
                var vm = App.Locator.Planning2;
                BindingContext = vm;
                vm.Navigation = Navigation;

                _device = device;
                save = new ToolbarItem { Icon = "Save.png" };
                DefineMainLayout();
                InitPlanView();
                // GetLimitedString is passed the description's own length, so any description over
                // 35 characters is cut to its first 35 characters plus an ellipsis.
                taskName.Text = GetLimitedString(task.TaskDesc, task.TaskDesc.Length);
                AddGestures();
                Validation();

                // mainLayout fills the whole relative layout, and the comment overlay is later
                // added over it in the same layout.
                layout.Children.Add(
                    mainLayout,
                    Constraint.Constant(0),
                    Constraint.Constant(0),
                    Constraint.RelativeToParent((parent) => { return parent.Width; }),
                    Constraint.RelativeToParent((parent) => { return parent.Height; })

                );

                Content = layout;

                IsTapToolbar = true;

				var networkConnection = DependencyService.Get<INetworkConnection>();
				ILoadingService loadingService = DependencyService.Get<ILoadingService>();

                // Each PlanningViewCell sends "Comments" with the comment text in arg[0] and
                // "True" in arg[1] when its editor must be disabled; the handler opens an overlay
                // editor over the page for that cell.
                MessagingCenter.Subscribe<PlanningViewCell, string[]>(this, "Comments", (sender, arg) =>
                {
                    // The overlay is sized from the display: with X of 400 the popup column is 320
                    // wide, and the editor and button are about 266.7 wide.
                    var width = X * 0.8;

                    editor = new ExtendedEditor
                    {
                        FontSize = 15,
                        BackgroundColor1 = Color.FromHex("#f2ae94"),
                        TextColor = Color.FromHex("#803215"),
                        HeightRequest = Y * 0.25,
                        WidthRequest = X / 1.5
                    };
                    var btn = new Button
                    {
                        BackgroundColor = Color.FromHex("#fceee8"),
                        TextColor = Color.FromHex("#803215"),
                        Text = "DONE",
                        BorderRadius = 0,
                        WidthRequest = X / 1.5
                    };
                    var PopStack = new StackLayout
                    {
                        Children = { editor, btn },
                        Spacing = 0,
                        WidthRequest = width,
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.Center
                    };

                    // Half-transparent dark backdrop that spans the page width and 86 percent of
                    // its height, holding the popup column near its top.
                    var Stack = new StackLayout
                    {
                        Padding = new Thickness(0, 20, 0, 0),
                        Spacing = 0,
                        WidthRequest = X,
                        BackgroundColor = Color.Black.MultiplyAlpha(0.5),
                        Children = { PopStack },
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        HeightRequest = Y * 0.86
                    };
                   
                    editor.IsMainPopUp = true;
                    editor.Text = arg[0];
                   
                    // Added after mainLayout, so it is drawn above it from the top-left corner.
                    layout.Children.Add(Stack, Constraint.RelativeToParent((parent) =>
                    {
                        return 0;
                    }), Constraint.RelativeToParent((parent) =>
                    {
                        return 0;
                    }));
                    // No save can start while the overlay is open; DONE puts the button back
                    // through WeekCellsEnabled.
                    ToolbarItems.Clear();
                    if (arg[1] == "True")
                    {
                        editor.IsEnabled = false;
                        editor.Enable = false;
                    }
                    else
                    {
                        editor.IsEnabled = true;
                        editor.Enable = true;
                        editor.IsMainPopUp = true;
                        editor.TriggerFocus = true;
                        editor.Focus();
                    }
                    // DONE copies the editor text into the sender cell's comments label and
                    // rewrites its hours text from the cell's current HoursEntered. It then drops
                    // the editor's focus and removes the backdrop.
                    btn.Clicked += (s, ea) =>
                    {
                        var hours = sender.HoursEntered;
                        sender.comments.Text = editor.Text;
                        sender.hours.Text = hours;
                        editor.TriggerFocus = false;
                        editor.Unfocus();
                        layout.Children.Remove(Stack);

                        // The save button returns only if some day's hours entry is still enabled.
                        WeekCellsEnabled();
                    };
                    // Once the page has disappeared, any property change on the editor takes its
                    // focus away.
                    editor.PropertyChanged += (s, ea) =>
                    {
						if (!isCurrentPage)
						{
							editor.TriggerFocus = false;
							editor.Unfocus();
						}
                    };

                    editor.TextChanged += (s, ea) =>
                    {
                        //Prevent more than 100 characters
                        ExtendedEditor changedEditor = s as ExtendedEditor;
                        string value = changedEditor.Text;

                        // Text over 100 characters is cut back to 100 at once, with one alert.
                        // Setting Text raises TextChanged again, which then passes the check.
                        if (value.Length > 100)
                        {
                            //invalidate change
                            value = value.Remove(100);
                            changedEditor.Text = value;
                            App.Locator.Leaves.dialogs.AlertAsync("Please enter character less than 100", "Message", "OK");
                        }
                    };
                }, null);

                // Save runs the same check chain as the arrows. Each failing check hides the
                // loading indicator and shows its own alert. The last two lines hide the indicator
                // and reopen the guard once the checks and saving end.
                save.Clicked += async (s,ea) =>
                {
                    if (SavePressable)
                    {
                        SavePressable = false;

                        loadingService.Show("Loading Please Wait");
                        if (IsTapToolbar)
                        {
                            // The parse check must come first, because UpdatePlanningItem and the
                            // later checks use Double.Parse, which would throw on the text this
                            // check turns away.
                            if (CheckFirstCharacterDecimal())
                            {
                                // The view model's items take the entered hours and comments here,
                                // before the remaining checks run, so they hold the new values
                                // even when a later check fails.
                                for (int i = 0; i < 7; i++)
                                {
                                    vm.UpdatePlanningData(UpdatePlanningItem(weekCells[i]));
                                }
                                if (CheckHoursEntered())
                                {
                                    if (CheckHourLimits())
                                    {
                                        if (CheckDecimalLimits())
                                        {
                                            if (CheckIfValid())
                                            {
                                                // Both the device connection and the reachability of
                                                // the configured remote host and port are tested; if
                                                // either fails, the main page is replaced by an
                                                // error page.
                                                bool conn = App.Locator.Login.CheckConnection();

                                                var remote = await CrossConnectivity.Current.IsRemoteReachable(ESProperties.Constant.remote, port: ESProperties.Constant.port);
                                                if (!conn)
                                                {
                                                    Application.Current.MainPage = new ErrorPage("No connection!");
                                                    await Navigation.PopToRootAsync();
                                                }
                                                else if (!remote)
                                                {
                                                    Application.Current.MainPage = new ErrorPage("Not reachable!");
                                                    await Navigation.PopToRootAsync();
                                                }
                                                else
                                                {
                                                    // Only days whose hours or comment differ from what
                                                    // was loaded are considered. Of those, only days
                                                    // with a non-blank comment, non-zero hours or the
                                                    // delete flag are sent. For example, a day changed
                                                    // from 2 hours to 0 with a blank comment and no
                                                    // delete flag is left out.
                                                    var updateTimePlanning = vm.PlanningData.Where(x => x.IsValueChanged);
                                                    IList<PlanningItem> objPlanningList = new List<PlanningItem>();
                                                    foreach (var value in updateTimePlanning)
                                                    {
                                                        if (!String.IsNullOrEmpty(value.Comments.Trim()) || value.Hours != 0.00 || value.isDelete == true)
                                                        {
                                                            objPlanningList.Add(value);
                                                        }
                                                    }
                                                    if (objPlanningList.Count > 0)
                                                    {
                                                        // The filtered days for this task, the signed-in
                                                        // resource and the selected date are sent in one
                                                        // call.
                                                        bool Result_SaveTimePlanningFinalList = await vm.SavePlanningFinalList(
                                                            task.TaskID,
                                                            Convert.ToInt32(ESGlobalSettings.authentication.ResourceID),
                                                            ESGlobalSettings.SelectedDate,
                                                            objPlanningList);

                                                        // When the save reports failure, the page stays open
                                                        // and the loading indicator is hidden further down.
                                                        if (Result_SaveTimePlanningFinalList)
                                                        {
                                                            // After a successful save, the favourite task list,
                                                            // the timesheet panel totals and the welcome status
                                                            // are fetched again, so the pages shown next carry
                                                            // the new hours.
                                                            ESGlobalSettings.FavTaskList = await App.Locator.CustomerModel.GetFavoriteTaskList(ESGlobalSettings.authentication.ResourceID,
                                                                ESGlobalSettings.SelectedDate);

                                                            ESGlobalSettings.TimeSheetPanel = await App.Locator.TimeSheet.GetTimeSheetPanelFinalList(DateTime.Today, ESGlobalSettings.authentication.ResourceID);

                                                            // The new timesheet page is built for the week and
                                                            // month of the selected date.
                                                            IList<GetCurrentWeekData.DateObject> dates = GetCurrentWeekData.GetWeekData(ESGlobalSettings.SelectedDate.ToString());
                                                            string monthname = App.Locator.TimeSheet.MonthName(ESGlobalSettings.SelectedDate.ToString());
                                                            TimeSheetPageView page = new TimeSheetPageView(Resolver.Resolve<IDevice>(), dates, monthname);
                                                            IsTapToolbar = false;
                                                            App.Locator.Welcome.Status = await LoginRetrieve.GetTimeEnteredStatus(DateTime.Today.Date, ESGlobalSettings.authentication.ResourceID);

                                                            // The loading image stays up for a fixed pause, 500
                                                            // ms on iOS and 1000 ms on Android, before it is
                                                            // hidden.
                                                            loadingService.ShomImage();
                                                            if (Xamarin.Forms.Device.OS == TargetPlatform.iOS)
                                                            {
                                                                await Task.Delay(500);
                                                            }

                                                            if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
                                                            {
                                                                await Task.Delay(1000);
                                                            }

                                                            loadingService.Hide();
                                                            // When FavouriteTaskCall is set, DashboardCall is
                                                            // cleared; otherwise the flags are left as they
                                                            // were.
                                                            if (ESGlobalSettings.FavouriteTaskCall == false)
                                                            {
                                                                ESGlobalSettings.FavouriteTaskCall = false;
                                                            }
                                                            else if (ESGlobalSettings.FavouriteTaskCall == true)
                                                            {
                                                                ESGlobalSettings.FavouriteTaskCall = true;
                                                                ESGlobalSettings.DashboardCall = false;
                                                            }
                                                            // The new timesheet page is inserted beneath this
                                                            // one before the pop, so popping shows the freshly
                                                            // built page.
                                                            Navigation.InsertPageBefore(page, this);

                                                            await Navigation.PopAsync();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // With nothing to send, no server save is made; the
                                                        // user is told so and is still taken to a rebuilt
                                                        // timesheet page.
                                                        ESGlobalSettings.TimeSheetPanel = await App.Locator.TimeSheet.GetTimeSheetPanelFinalList(DateTime.Today.Date, ESGlobalSettings.authentication.ResourceID);

                                                        IList<GetCurrentWeekData.DateObject> dates = GetCurrentWeekData.GetWeekData(ESGlobalSettings.SelectedDate.ToString());
                                                        string monthname = App.Locator.TimeSheet.MonthName(ESGlobalSettings.SelectedDate.ToString());
                                                        TimeSheetPageView page = new TimeSheetPageView(Resolver.Resolve<IDevice>(), dates, monthname);
                                                        IsTapToolbar = false;
                                                        loadingService.Hide();
                                                        vm.DispAlert("No changes done", "Timesheet");
                                                        Navigation.InsertPageBefore(page, this);

                                                        await Navigation.PopAsync();
                                                    }
                                                    // The focus markers on the hours entries are cleared
                                                    // once the save attempt is over.
                                                    for (int i = 0; i < 7; i++)
                                                    {
                                                        weekCells[i].HoursFocus = false;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                loadingService.Hide();
                                                await DisplayAlert("ES Anywhere", "Please enter data in multiples of 0.25.", "OK");
                                            }
                                        }
                                        else
                                        {
                                            loadingService.Hide();
                                            await DisplayAlert("ES Anywhere", "Upto 2 Decimal values allowed.", "OK");
                                        }
                                    }
                                    else
                                    {
                                        loadingService.Hide();
                                        await DisplayAlert("ES Anywhere", "Please enter hours less than 24.", "OK");
                                    }
                                }
                                else
                                {
                                    loadingService.Hide();
                                    await DisplayAlert("ES Anywhere", "Please enter hours against the comment", "OK");
                                }
                            }
                            else
                            {
                                loadingService.Hide();
                                await DisplayAlert("ES Anywhere", "Please enter valid hours.", "OK");
                            }
                        }
                        loadingService.Hide();
                        SavePressable = true;
                    }
                };
            }
            catch (Exception e)
            {
                Insights.Report(e);
            }
        }

	        /// <summary>
	        /// Shows the save button only while at least one day's hours entry is enabled; a week
	        /// whose seven entries are all disabled gets an empty toolbar.
	        /// </summary>
	        public void WeekCellsEnabled()
	        {
				ToolbarItems.Clear();
				ToolbarItems.Add(save);

	            if (weekCells.All(s => !s.hours.IsEnabled))
	            {
	                ToolbarItems.Clear();
	            }
	            else
	            {
	                ToolbarItems.Clear();
	                ToolbarItems.Add(save);
	            }
        }

        /// <summary>
        /// Builds the controls once: a month strip with arrow images around the month label, the
        /// task name label, and a scrolling one-column grid for the days. The month text, the task
        /// name, the arrows' visibility and the day cells are filled in later by the constructor,
        /// InitPlanView and Validation.
        /// </summary>
        public void DefineMainLayout()
        {
            leftImage = new Image { Source = "LeftArrow.png", HeightRequest = 50,WidthRequest = 50};
            rightImage = new Image { Source = "RightArrow.png", HeightRequest = 50, WidthRequest = 50 };
            monthLabl = new Label
            {
                HeightRequest = Y * 0.075,
                TextColor = Color.FromHex("#803215"),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.FromHex("#f6c6b4"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            taskName = new Label
            {
                TextColor = Color.FromHex("#6e3d3d"),
                HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.FromHex("#f6c6b4")
            };

            monthStack = new StackLayout
            {
                HeightRequest = Y * 0.1145,
                BackgroundColor = Color.FromHex("#f6c6b4"),
                Children = { leftImage, monthLabl, rightImage },
                Padding = 5,
				Spacing = 10,
				Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            scroll = new ScrollView();
			// The seven star rows share the height equally, one per day, matching the row index
			// each cell gets in InitPlanView.
			GrdWeek = new Grid 
			{ 
				Padding = 0, 
				RowSpacing = 0, 
				ColumnSpacing = 0, 
				BackgroundColor = Color.Black, 
				WidthRequest = X,
				RowDefinitions = 
				{
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
				},
				ColumnDefinitions = 
				{
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
				},
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill
			};
            scroll.Content = GrdWeek;
            mainLayout = new StackLayout { Children = { monthStack, taskName, scroll }, Spacing = 1 };
        }

        /// <summary>
        /// Reads the display size, takes the globally selected date as the view model's current
        /// date, shows its month, and builds the seven day cells in grid rows 0 to 6. Each cell is
        /// pushed back into the view model straight away, so the view model holds each item as the
        /// cell reads it.
        /// </summary>
        public void InitPlanView()
        {
            DeviceSpecificProperties properties = new DeviceSpecificProperties(_device.Display);
            X = properties.OriginX;
            Y = properties.OriginY;

			App.Locator.Planning2.currentSelectedDate = ESGlobalSettings.SelectedDate;
			var selectedDate = App.Locator.Planning2.currentSelectedDate;
			var monthname = selectedDate.ToString("MMMM yyyy", ci);
			monthLabl.Text = monthname.ToUpper();

			// GetWeekPlanningData must return at least seven items, because the loop below indexes
			// 0 to 6 without a check.
			weeklist = App.Locator.Planning2.GetWeekPlanningData(App.Locator.Planning2.currentSelectedDate.ToString());
			for (var i = 0; i < 7; i++)
			{
				weekCells.Add(new PlanningViewCell());
				weekCells[i].SetPlanningValue(weeklist[i]);
				App.Locator.Planning2.UpdatePlanningData(UpdatePlanningItem(weekCells[i]));
				GrdWeek.Children.Add(weekCells[i].View, 0, i);
			}

            // X and Y are set only a few lines above, so the month strip height and the grid width
            // are set again from them; the same value also goes to the page's own HeightRequest.
            base.HeightRequest = monthStack.HeightRequest = Y * 0.08;
			GrdWeek.WidthRequest = X;
        }

        /// <summary>
        /// Sets the arrows' visibility for the loaded week and sets the save button to match the
        /// cells.
        /// </summary>
        public void Validation()
        {
            rightImage.IsVisible = true;
            leftImage.IsVisible = true;

            // There is no moving forward once the shown week reaches today: the right arrow hides
            // when the last day is today or later.
            if (weeklist[6].FromDate >= DateTime.Today.Date)
            {
                rightImage.IsVisible = false;
            }

            // The backward limit is the first of the month two months before the current one. For
            // example, if today falls in the fifth month, a week starting before the first of the
            // third month hides the left arrow.
            DateTime now = DateTime.Now;
            DateTime date = new DateTime(now.Year, now.Month, 1);

            if (weeklist[0].FromDate < date.AddMonths(-2))
            {
                leftImage.IsVisible = false;
            }
            WeekCellsEnabled();
        }

        /// <summary>
        /// Text longer than 35 characters is cut to its first 35, trimmed at both ends and given
        /// "..."; text of 35 characters or fewer comes back unchanged. With maxLength equal to the
        /// input's length, as the constructor passes it, a 50-character input becomes 35 characters
        /// plus the ellipsis.
        /// </summary>
        public static string GetLimitedString(string input, int maxLength)
        {
            if (input.Length > 35)
            {
                input = input.Length < maxLength ? input : input.Substring(0, 35);
                input = input.Trim() + "...";
            }
            return input;
        }

        /// <summary>
        /// Wires taps on the arrow images. A tap moves one week only when the current week's hours
        /// pass every check; the cells are then refilled in place for the new week, and the month
        /// label and arrows are updated. A failed check shows its alert and leaves the week where
        /// it was.
        /// </summary>
        public  void AddGestures()
        {
            var leftRecog = new TapGestureRecognizer();
            leftImage.GestureRecognizers.Add(leftRecog);
            leftRecog.Tapped += (sender, e) =>
            {
                if (leftImage.IsEnabled && leftImage.IsVisible)
                {
                    DateTime date = DateTime.Now;
                    DateTime fromdate = new DateTime(date.Year, date.Month, 1);
                    if (weeklist[0].FromDate > fromdate.AddMonths(-2))
                    {
                        leftImage.IsVisible = true;
                    }
                    // The order matches save: the parse check, then the copy into the view model,
                    // then the value checks.
                    if (CheckFirstCharacterDecimal())
                    {
                        for (var i = 0; i < 7; i++)
                        {
                            App.Locator.Planning2.UpdatePlanningData(UpdatePlanningItem(weekCells[i]));
                        }

                        if (CheckHoursEntered())
                        {
                            if (CheckHourLimits())
                            {
                                if (CheckDecimalLimits())
                                {
                                    if (CheckIfValid())
                                    {
                                        // Moving the view model's current date back by seven days
                                        // selects the previous week; GetWeekPlanningData then
                                        // returns its seven days.
                                        App.Locator.Planning2.currentSelectedDate = App.Locator.Planning2.currentSelectedDate.AddDays(-7);
                                        weeklist = App.Locator.Planning2.GetWeekPlanningData(App.Locator.Planning2.currentSelectedDate.ToString());
                                        for (var i = 0; i < 7; i++)
                                        {
                                            weekCells[i].SetPlanningValue(weeklist[i]);
                                        }

                                        // Hides the left arrow once the week starts before the
                                        // first of the month two months back.
                                        if (weeklist[0].FromDate < fromdate.AddMonths(-2))
                                        {
                                            leftImage.IsVisible = false;
                                        }
                                        // Moving back, the label follows the first day of the
                                        // week, so a week spanning two months shows the earlier
                                        // month.
                                        var normalDate = weeklist[0].FromDate;
                                        var monthname = normalDate.ToString("MMMM yyyy", ci);
                                        monthLabl.Text = monthname.ToUpper();
                                    }
                                    else
                                    {
                                        DisplayAlert("ES Anywhere", "Please enter data in multiples of 0.25.", "OK");
                                    }
                                }
                                else
                                {
                                    DisplayAlert("ES Anywhere", "Upto 2 Decimal values allowed.", "OK");
                                }
                            }
                            else
                            {
                                DisplayAlert("ES Anywhere", "Please enter hours less than or equal to 24.", "OK");
                            }
                        }
                        else
                        {
                            DisplayAlert("ES Anywhere", "Please enter hours against the comment", "OK");
                        }
                    }
                    else
                    {
                        DisplayAlert("ES Anywhere", "Please enter valid hours.", "OK");
                    }

                    // Shows the right arrow again when the shown week ends before today; this runs
                    // whether or not the checks passed.
                    if (weeklist[6].FromDate < DateTime.Today.Date)
                    {
                        rightImage.IsVisible = true;
                    }
                    WeekCellsEnabled();
                }
            };

            var rightRecog = new TapGestureRecognizer();
            rightImage.GestureRecognizers.Add(rightRecog);

            rightRecog.Tapped += (sender, e) =>
            {
                if (rightImage.IsEnabled && rightImage.IsVisible)
                {
                    DateTime date = DateTime.Now;
                    // Finds the Monday on or before the first of the month two months back, where
                    // diff is 1 minus the weekday number and Sunday is 0. A month starting on a
                    // Wednesday (3) gives diff -2. One starting on a Sunday gives 1, which becomes
                    // -6, the Monday six days earlier.
                    DateTime earliestMonth = new DateTime(date.Year, date.Month, 1);
                    earliestMonth = earliestMonth.AddMonths(-2);
                    int diff = 1 - (int)earliestMonth.DayOfWeek;
                    if (diff > 0)
                        diff -= 7;
                    DateTime fromdate = earliestMonth.AddDays(diff);
                    // Shows the left arrow when the current week starts on or after that Monday.
                    if (weeklist[0].FromDate >= fromdate)
                    {
                        leftImage.IsVisible = true;
                    }
                    if (weeklist[6].FromDate < DateTime.Today.Date)
                    {
                        rightImage.IsVisible = true;
                    }

                    if (CheckFirstCharacterDecimal())
                    {
                        for (var i = 0; i < 7; i++)
                        {
                            App.Locator.Planning2.UpdatePlanningData(UpdatePlanningItem(weekCells[i]));
                        }

                        if (CheckHoursEntered())
                        {
                            if (CheckHourLimits())
                            {
                                if (CheckDecimalLimits())
                                {
                                    if (CheckIfValid())
                                    {
                                        App.Locator.Planning2.currentSelectedDate = App.Locator.Planning2.currentSelectedDate.AddDays(7);
                                        weeklist = App.Locator.Planning2.GetWeekPlanningData(App.Locator.Planning2.currentSelectedDate.ToString());
                                        for (var i = 0; i < 7; i++)
                                        {
                                            weekCells[i].SetPlanningValue(weeklist[i]);
                                        }

                                        // Moving forward, the label follows the last day of the
                                        // week, so a week spanning two months shows the later
                                        // month.
                                        var normalDate = weeklist[6].FromDate;
                                        var monthname = normalDate.ToString("MMMM yyyy", ci);
                                        monthLabl.Text = monthname.ToUpper();
                                        // Reaching a week that ends today or later hides the right
                                        // arrow.
                                        if (weeklist[6].FromDate >= DateTime.Today.Date)
                                        {
                                            rightImage.IsVisible = false;
                                            monthname = normalDate.ToString("MMMM yyyy", ci);
                                            monthLabl.Text = monthname.ToUpper();
                                        }
                                    }
                                    else
                                    {
                                        DisplayAlert("ES Anywhere", "Please enter data in multiples of 0.25.", "OK");
                                    }
                                }
                                else
                                {
                                    DisplayAlert("ES Anywhere", "Upto 2 Decimal values allowed.", "OK");
                                }
                            }
                            else
                            {
                                DisplayAlert("ES Anywhere", "Please enter hours less than 24.", "OK");
                            }
                        }
                        else
                        {
                            DisplayAlert("ES Anywhere", "Please enter hours against the comment", "OK");
                        }
                    }
                    else
                    {
                        DisplayAlert("ES Anywhere", "Please enter valid hours.", "OK");
                    }
                    WeekCellsEnabled();
                }
            };
        }

		/// <summary>
		/// Returns false at the first day whose hours the cell marks invalid, whose text fails to
		/// parse, or whose value is negative, and marks that day's entry with HoursFocus; when all
		/// seven pass, every marker is cleared. Commas become points first and only a decimal point
		/// is allowed, so "7,5" reads as 7.5 while "-1", "" and "1e2" fail.
		/// </summary>
		private bool CheckFirstCharacterDecimal()
		{
			Double val = 0.0;

			for (int i = 0; i < 7; i++)
			{
				bool parsed = Double.TryParse(weekCells[i].HoursEntered.Replace(",", "."), System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out val);
				if (weekCells[i].isInValidHours || parsed == false || val < 0)
				{
					weekCells[i].HoursFocus = true;
					return false;
				}
			}
			for (int i = 0; i < 7; i++)
			{
				weekCells[i].HoursFocus = false;
			}
			return true;
		}

        /// <summary>
        /// Copies a cell's hours and comment into the planning item bound to it, and marks the item
        /// changed when either differs. For example, an item loaded with 4 hours and a cell reading
        /// "4.50" gives 4.5, which is not 4, so the flag is set. This method sets the flag but
        /// never clears it, so an item edited and then restored still counts as changed.
        /// </summary>
        private PlanningItem UpdatePlanningItem(PlanningViewCell cell)
        {
            var item = (PlanningItem)cell.BindingContext;

			if (Double.Parse(cell.HoursEntered.Replace(ESGlobalSettings.gStrDecimal_Seperator, "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture) != item.Hours || item.Comments != cell.CommentsEntered)
			{
				item.IsValueChanged = true;
			}
            item.Hours = Double.Parse(cell.HoursEntered.Replace(ESGlobalSettings.gStrDecimal_Seperator, "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
            item.Comments = cell.CommentsEntered;
            return item;
        }

        /// <summary>
        /// Fails when any day's hours exceed 24; exactly 24 passes.
        /// </summary>
        private bool CheckHourLimits()
        {
            const Int32 limit = 24;
            for (int i = 0; i < 7; i++)
            {
                if (Double.Parse(weekCells[i].HoursEntered.Replace(ESGlobalSettings.gStrDecimal_Seperator, "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture) > limit)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Looks for days that have a comment but zero hours, are dated today or earlier, and have
        /// neither hours nor task marked "Yes" as frozen. Days whose comments text is null are
        /// skipped.
        /// </summary>
        private bool CheckHoursEntered()
        {
            Double hoursEntered = 0.00;

            for (int i = 0; i < 7; i++)
			{
                if (weekCells[i].comments.Text != null)
                {
                    hoursEntered = Double.Parse(weekCells[i].HoursEntered.Replace(ESGlobalSettings.gStrDecimal_Seperator, "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
					if (App.Locator.Login.CurrentComapnyID == 2 && App.Locator.TimeBreakUp.isIndie == false)
					{
						if (hoursEntered == 0 && weekCells[i].comments.Text.Length > 0 && weeklist[i].FromDate <= DateTime.Today && weeklist[i].HoursFreezed != "Yes" && weeklist[i].TaskFreezed != "Yes")
						{
							return true;
						}
					}
					else
					{
                    // Such a day fails the check, since its comment has no hours against it.
                    if (hoursEntered == 0 && weekCells[i].comments.Text.Length > 0 && weeklist[i].FromDate <= DateTime.Today && weeklist[i].HoursFreezed != "Yes" && weeklist[i].TaskFreezed != "Yes")
                    {
                        return false;
                    }
                }
				}
            }
            return true;
        }

        /// <summary>
        /// Formats each parsed value back to text and fails when the part after '.' has more than
        /// two digits. With '.' as the separator in the formatted text, 1.125 gives "125" and
        /// fails, while 1.25 passes; whole numbers have no '.' and pass.
        /// </summary>
        private bool CheckDecimalLimits()
        {
            Double hoursEntered = 0.00;
            const Int32 limit = 2;

            for (int i = 0; i < 7; i++)
            {
                hoursEntered = Double.Parse(weekCells[i].HoursEntered.Replace(ESGlobalSettings.gStrDecimal_Seperator, "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
                string[] val = hoursEntered.ToString().Split('.');
                if (val.Length > 1 && (val[1].Length > limit))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Fails when any day's hours are not a multiple of a quarter hour: 7.75 % 0.25 is 0 and
        /// passes, while 7.3 leaves a remainder and fails. Quarter multiples are exact in binary
        /// floating point, so comparing the remainder with zero holds for them.
        /// </summary>
        private bool CheckIfValid()
        {
            for (int i = 0; i < 7; i++)
            {
                if ((Double.Parse(weekCells[i].HoursEntered.Replace(ESGlobalSettings.gStrDecimal_Seperator, "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture) % 0.25) != 0)
                {
                    return false;
                }
            }
            return true;
        }

        private bool DayHoursLimit()
        {
            IList<TimeSheetTotalCalcResultDetails> panelTotals = ESGlobalSettings.TimeSheetPanel;
            Double entered = 0.00;
            for (var i = 0; i < panelTotals.Count; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    if (panelTotals[i].Date.ToString() == weeklist[0].FromDate.ToString())
                    {
                        entered = Double.Parse(weekCells[j].HoursEntered.Replace(ESGlobalSettings.gStrDecimal_Seperator, "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
                        if (panelTotals[i].TotalTime + entered > 24)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Passes on to the base class only when no save is in progress. Marking the page as no
        /// longer current makes an open comment editor drop its focus on its next property change.
        /// </summary>
        protected override void OnDisappearing()
        {
			if (SavePressable)
			{ base.OnDisappearing(); }
			isCurrentPage = false;
			GC.Collect();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A page taken off the navigation stack is left for good, so it stops receiving the
            // comment messages of the cells of pages opened after it.
            if (Parent == null)
            {
                MessagingCenter.Unsubscribe<PlanningViewCell, string[]>(this, "Comments");
            }
        }
    }

}
