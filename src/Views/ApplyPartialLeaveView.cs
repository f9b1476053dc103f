/*
 * Builds a page for applying partial leave: a leave type picker, start and end date pickers kept
 * within a fixed range, a vacation balance panel shown only while "Vacation" is selected, a list
 * of days with work and leave hours, a comments editor and an APPLY button. The day list starts
 * from the list passed in, and the end date handler reloads it each time the dates are valid. The
 * current list is also kept in ESGlobalSettings.PartialLeaveList, where cell messages write leave
 * hours and the apply handler reads them back. Shared flags guard repeated taps
 * (App.Locator.Leaves.isclickable, IsTapToolbar) and let one run of each date handler be skipped
 * (ESGlobalSettings.isAlertDisplayedStart and isAlertDisplayedEnd). The toolbar, the back button
 * and a successful apply all leave by inserting a new WelcomePageView below this page and popping.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using ESAnywhere.Controls;
using ESAnywhere.Core.Device;
using ESAnywhere.Core.IOC;
using Plugin.Connectivity;
using Xamarin;
using Xamarin.Forms;
using ESAnywhere.Consumer;
using ESAnywhere.Models;
using ESAnywhere.ViewCells;
using ESAnywhere.ESProperties;

namespace ESAnywhere.Views
{
    public class ApplyPartialLeaveView : MasterPage
    {
        /// <summary>
        /// Supplies navigationColor and textColor, used for the header, the list frame, the editor
        /// text and the button text.
        /// </summary>
        ESProperties.Constant constants;

        /// <summary>
        /// Kept as a field so the end date handler can swap its ItemsSource and clear its selection
        /// after each reload.
        /// </summary>
        ListView LeaveDaysList;

        /// <summary>
        /// Read and written by both the toolbar Clicked lambda and DashboardTaped, so a tap on
        /// either path blocks the other while it runs.
        /// </summary>
        bool IsTapToolbar;
        /// <summary>
        /// X and Y come from DeviceSpecificProperties for the device display and are the base
        /// lengths for most widths, heights and font sizes on the page.
        /// </summary>
        double X;
        double Y;


        /// <summary>
        /// Builds the whole layout and wires every handler in one pass. partial gives the first
        /// rows of the day list, and vacation is both the balance shown in the vacation panel and
        /// the leaveBalance sent with each application.
        /// </summary>
        public ApplyPartialLeaveView(Core.Device.IDevice device, PartialLeaveList partial, double vacation)
        {
            constants = new ESProperties.Constant();

            DeviceSpecificProperties deviceSpecific = new DeviceSpecificProperties(device.Display);
            X = deviceSpecific.OriginX;
            Y = deviceSpecific.OriginY;
            // Leaves is a shared view model, so this flag may still be false from an earlier page.
            // It is set here so the first APPLY tap passes the guard.
            App.Locator.Leaves.isclickable = true;

            // The page binds to the shared Leaves view model and hands it this page's Navigation.
            this.BindingContext = App.Locator.Leaves;
            App.Locator.Leaves.Navigation = Navigation;
            
            IsTapToolbar = true;
            Title = "Partial Leave";
            // The picker lists these strings in this order. Later code looks up the selected
            // string by index and compares it with "Vacation" and with each leave's leaveType.
            string[] types = App.Locator.Leaves.GetOnsiteTypes();
            // By default both date pickers allow three whole calendar years: January 1 of last
            // year through December 31 of next year.
            DateTime from = new DateTime(DateTime.Now.Year - 1, 01, 01);
            DateTime to = new DateTime(DateTime.Now.Year + 1, 12, 31);

            ILoadingService loadingService = DependencyService.Get<ILoadingService>();
            INetworkConnection network = DependencyService.Get<INetworkConnection>();

            Picker LeaveTypesPicker;

            PartialLeaveApplication postData = new PartialLeaveApplication();

            StackLayout vacationStack;
            Grid vacationGrid;
            // For this account type the range shrinks to one April–March year that holds today. In
            // February (month 2 < 4), the range is April 1 of last year to March 31 of this year.
            // In April or any later month, it is April 1 of this year to March 31 of next year.
            if (ESGlobalSettings.authentication.isIndie)
            {
                if (DateTime.Now.Month < 4)
                {
                    from = new DateTime(DateTime.Now.Year - 1, 04, 01);
                    to = new DateTime(DateTime.Now.Year, 03, 31);

                }
                else
                {

                    from = new DateTime(DateTime.Now.Year, 04, 01);
                    to = new DateTime(DateTime.Now.Year + 1, 03, 31);
                }
            }


            #region ToolbarItems

            var DashboardToolbarItem = new ToolbarItem { Icon = "Dashboard.png" };
            ToolbarItems.Add(DashboardToolbarItem);

            #endregion

            Label LeaveHoursLabel;
            Label WorkHoursLabel;
            Label DateLabel;
            // Height shared by the picker rows. For example, with Y = 600 each picker asks for
            // 40.2 units.
            double labelMaxHeight = Y * 0.067;


            //LeaveTypesPicker
            LeaveTypesPicker = new CustomPicker
            {
                Title = "Select Leave Type",
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = labelMaxHeight,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.White
            };

            // No items are added when GetOnsiteTypes returns an empty array. The Appearing handler
            // then skips all of its work.
            foreach (string type in types)
            {
                LeaveTypesPicker.Items.Add(type);
            }


            Label LabelVacationStart;

            LabelVacationStart = new Label
            {
                WidthRequest = X * (0.277),
                Text = "Start Date",
                TextColor = Color.White,
                FontAttributes = FontAttributes.None,
                FontSize = 17,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            DatePicker StartDatePicker;

            // Both date pickers get the same from/to bounds, so neither can move outside the range
            // chosen above.
            StartDatePicker = new CustomDatePicker
            {
                Format = "dd/MM/yyyy",
                MinimumDate = from,
                MaximumDate = to,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = labelMaxHeight,
            };

            StackLayout startDateStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = X
            };

            startDateStack.Children.Add(LabelVacationStart);
            startDateStack.Children.Add(StartDatePicker);
            startDateStack.Padding = new Thickness(00, 0, 10, 0);


            Label LabelVacationEnd;


            LabelVacationEnd = new Label
            {
                WidthRequest = X * (0.277),
                Text = "End Date",
                TextColor = Color.White,
                FontAttributes = FontAttributes.None,
                FontSize = 17,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            DatePicker EndDatePicker;
            EndDatePicker = new CustomDatePicker
            {
                Format = "dd/MM/yyyy",
                MinimumDate = from,
                MaximumDate = to,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = labelMaxHeight,
            };

            StackLayout EndDateStack = new StackLayout();

            EndDateStack.Children.Add(LabelVacationEnd);
            EndDateStack.Children.Add(EndDatePicker);
            EndDateStack.Orientation = StackOrientation.Horizontal;
            EndDateStack.HorizontalOptions = LayoutOptions.StartAndExpand;
            EndDateStack.VerticalOptions = LayoutOptions.Center;
            EndDateStack.WidthRequest = X;
            EndDateStack.Padding = new Thickness(00, 0, 10, 0);


            StackLayout DatesStack = new StackLayout();

            DatesStack.Children.Add(startDateStack);
            DatesStack.Children.Add(EndDateStack);

            DatesStack.Orientation = StackOrientation.Vertical;


            #region LeaveProperty

            // Built once and placed in the layout only when "Vacation" is selected, by adding it
            // to vacationStack. Row 0 holds the caption, and row 1 holds the balance.
            vacationGrid = new Grid { ColumnSpacing = 1, RowSpacing = 1 };

            vacationGrid.RowDefinitions = new RowDefinitionCollection {
                    new RowDefinition {Height = new GridLength(Y * (0.042), GridUnitType.Absolute)},
                    new RowDefinition {Height = new GridLength((Y * (0.08)), GridUnitType.Absolute)},
            };
            vacationGrid.ColumnDefinitions = new ColumnDefinitionCollection {
                    new ColumnDefinition {Width= new GridLength (1,GridUnitType.Star)},
                };
            vacationGrid.WidthRequest = X * (0.35);
            vacationGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            vacationGrid.VerticalOptions = LayoutOptions.FillAndExpand;

            vacationGrid.Children.Add(new Label
            {
                BackgroundColor = Color.Black.MultiplyAlpha(0.5),
                Text = "Vacation",
                FontSize = X * 0.04,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            }, 0, 1, 0, 1);

            // The balance is formatted with the current culture, so 2.5 may show as "2,5" on some
            // devices.
            vacationGrid.Children.Add(new Label
            {
                BackgroundColor = Color.Black.MultiplyAlpha(0.5),
                Text = vacation.ToString(),
                FontSize = X * 0.05,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            }, 0, 1, 1, 2);


            // Holds at most one child, either vacationGrid or a transparent spacer X*0.2 wide. The
            // Appearing and SelectedIndexChanged handlers replace child 0 so the stack never grows
            // past one child.
            vacationStack = new StackLayout
            {
                BackgroundColor = Xamarin.Forms.Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // Header above the day list. Each label spans both rows of its column.
            Grid EnterLeaveHoursGridMain = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = 0,
                BackgroundColor = constants.navigationColor,
                WidthRequest = X * (0.97),
                VerticalOptions = LayoutOptions.Start
            };

            EnterLeaveHoursGridMain.RowDefinitions = new RowDefinitionCollection {
                    new RowDefinition {Height = new GridLength(Y * (0.03), GridUnitType.Absolute)},
                    new RowDefinition {Height = new GridLength(Y * (0.03), GridUnitType.Absolute)},
                };
            // Three fixed columns of X*0.315 each add up to 0.945X, which fits inside the grid's
            // WidthRequest of 0.97X.
            EnterLeaveHoursGridMain.ColumnDefinitions = new ColumnDefinitionCollection {
                    new ColumnDefinition {Width= new GridLength (X * (0.315), GridUnitType.Absolute)},
                    new ColumnDefinition {Width= new GridLength (X * (0.315), GridUnitType.Absolute)},
                    new ColumnDefinition {Width= new GridLength (X * (0.315), GridUnitType.Absolute)},

                };

            DateLabel = new Label
            {
                Text = "Date",
                FontSize = 13,
                TextColor = Xamarin.Forms.Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            EnterLeaveHoursGridMain.Children.Add(DateLabel, 0, 1, 0, 2);

            WorkHoursLabel = new Label
            {
                Text = "Work Hours",
                FontSize = 13,
                TextColor = Xamarin.Forms.Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            EnterLeaveHoursGridMain.Children.Add(WorkHoursLabel, 1, 2, 0, 2);

            LeaveHoursLabel = new Label
            {
                Text = "Leave Hours",
                FontSize = 13,
                TextColor = Xamarin.Forms.Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            EnterLeaveHoursGridMain.Children.Add(LeaveHoursLabel, 2, 3, 0, 2);

            #region LISTVIEW

            // The global list and the ListView's ItemsSource refer to the same list object. Hours
            // that the "abc" message writes into its items are therefore the values the apply
            // handler filters later.
            ESGlobalSettings.PartialLeaveList = partial.PartialLeaveList_Main;

            LeaveDaysList = new ListView();
            LeaveDaysList.ItemsSource = partial.PartialLeaveList_Main;
            // Each row is a PartialLeaveCell. The cells send the "abc" and alert messages handled
            // at the end of the constructor.
            LeaveDaysList.ItemTemplate = new DataTemplate(typeof(PartialLeaveCell));

            LeaveDaysList.RowHeight = 35;
            LeaveDaysList.SeparatorColor = Color.FromHex("#d65c5c"); //matte red

            // Unlike most sizes here, these heights (155 here, 190 for the outer layout) are fixed
            // and not scaled by Y.
            StackLayout ListViewMainLayout = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 155,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Fill
            };

            ListViewMainLayout.Children.Add(LeaveDaysList);

            StackLayout ListViewOuterLayout = new StackLayout();
            ListViewOuterLayout.Children.Add(EnterLeaveHoursGridMain);
            ListViewOuterLayout.Children.Add(ListViewMainLayout);
            ListViewOuterLayout.HeightRequest = 190;
            ListViewOuterLayout.BackgroundColor = constants.navigationColor;
            ListViewOuterLayout.Orientation = StackOrientation.Vertical;
            ListViewOuterLayout.Spacing = 0;
            ListViewOuterLayout.Padding = new Thickness(0);

            #endregion

            #endregion


            // Comments box. Its text becomes the Reason in the application, and text that is empty
            // after trimming blocks the apply.
            var EdReason = new CustomEditor
            {
                FontSize = X * 0.035,
                placeholder = "Comments",
                Text = "",
                TextColor = constants.navigationColor,
                PlaceholderTextColor = Color.Gray,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = Y * 0.185,
                BackgroundColor = Color.White
            };

            StackLayout reason = new StackLayout();
            reason.Children.Add(EdReason);
            reason.Orientation = StackOrientation.Vertical;
            reason.HorizontalOptions = LayoutOptions.FillAndExpand;
            reason.VerticalOptions = LayoutOptions.EndAndExpand;


            // Enabled and disabled together with EdReason, according to whether the current day
            // list has any rows.
            Button applyLeave = new Button
            {
                Text = "APPLY",
                TextColor = constants.textColor,
                BackgroundColor = Color.FromHex("#DD7979"),
                HeightRequest = Y * 0.075,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderRadius = 0,
            };

            StackLayout applyStack = new StackLayout();
            applyStack.Children.Add(applyLeave);
            applyStack.Orientation = StackOrientation.Horizontal;
            applyStack.HorizontalOptions = LayoutOptions.FillAndExpand;
            applyStack.VerticalOptions = LayoutOptions.EndAndExpand;

            StackLayout bottomStack = new StackLayout();
            bottomStack.Children.Add(ListViewOuterLayout);
            // The editor is placed directly in bottomStack, between the day list and the button
            // row.
            bottomStack.Children.Add(EdReason);
            bottomStack.Children.Add(applyStack);
            bottomStack.VerticalOptions = LayoutOptions.FillAndExpand;
            bottomStack.Spacing = 4;
            bottomStack.Padding = new Thickness(0);

            StackLayout VacationBalance = new StackLayout();

            VacationBalance.Children.Add(DatesStack);
            VacationBalance.Children.Add(vacationStack);
            VacationBalance.Orientation = StackOrientation.Horizontal;
        

            StackLayout mainLayout = new StackLayout();



            mainLayout.Children.Add(LeaveTypesPicker);
            mainLayout.Children.Add(VacationBalance);
            mainLayout.Children.Add(bottomStack);
            mainLayout.Padding = new Thickness(5, 5, 5, 5);
            mainLayout.Orientation = StackOrientation.Vertical;
            mainLayout.VerticalOptions = LayoutOptions.FillAndExpand;


            // The ScrollView lets the whole form scroll when the fixed and scaled heights together
            // exceed the screen.
            Content = new ScrollView { Content = mainLayout, HorizontalOptions = LayoutOptions.FillAndExpand };

            // With no days in the starting list, the comments and APPLY stay disabled until an end
            // date selection loads a non-empty list.
            if(partial.PartialLeaveList_Main.Count ==0)
            {
                EdReason.IsEnabled = false;
                applyLeave.IsEnabled = false;
            }
            else
            {
                EdReason.IsEnabled = true;
                applyLeave.IsEnabled = true;
            }

            //####################### Events #########################

            Appearing += (sender, e) =>
            {
                // Runs on each appearance, including a return from another page. It re-opens the
                // APPLY guard and rebuilds the vacation panel to match the current selection.
                // SelectedIndex is -1 until a type is picked, and then the panel is left as it is.
                if (LeaveTypesPicker.Items.Count != 0)
                {
                    App.Locator.Leaves.isclickable = true;

                    if (LeaveTypesPicker.SelectedIndex != -1)
                    {
                        if (LeaveTypesPicker.Items[LeaveTypesPicker.SelectedIndex] == "Vacation")
                        {
                            // Removing child 0 before adding keeps vacationStack at a single
                            // child, so the grid and the spacer never appear together.
                            if (vacationStack.Children.Count > 0)
                            {
                                vacationStack.Children.RemoveAt(0);
                                vacationStack.Children.Add(vacationGrid);
                            }
                            else
                                vacationStack.Children.Add(vacationGrid);
                        }
                        else
                        {
                            if (vacationStack.Children.Count > 0)
                            {
                                vacationStack.Children.RemoveAt(0);
                                vacationStack.Children.Add(new BoxView { Color = Color.Transparent, WidthRequest = X * (0.2) });
                            }
                            else
                                vacationStack.Children.Add(new BoxView { Color = Color.Transparent, WidthRequest = X * (0.2) });
                        }
                    }
                }
            };

            DashboardToolbarItem.Clicked += async (sender, e) =>
            {

                // Blocks repeated taps while the async navigation runs. The flag is set back to
                // true only after an error, so after one tap that leaves the page, further taps
                // do nothing.
                if (IsTapToolbar)
                {
                    IsTapToolbar = false;
                    try
                    {
                        // Both checks finish before either result is used. The remote check waits
                        // up to 5 * 1000 = 5000 ms for Constant.remote on Constant.port.
                        var conn = App.Locator.Login.CheckConnection();

                        bool remote = await CrossConnectivity.Current.IsRemoteReachable(Constant.remote, Constant.port, msTimeout: 5 * 1000);

                        if (!conn)
                        {
                            // On failure the whole MainPage is replaced by an ErrorPage. The stack
                            // is still popped to root, and the flag stays false.
                            ErrorPage errors = new ErrorPage("No connection!");
                            Application.Current.MainPage = errors;
                            await Navigation.PopToRootAsync();
                            return;
                        }

                        if (!remote)
                        {
                            ErrorPage errors = new ErrorPage("Not reachable!");
                            Application.Current.MainPage = errors;
                            await Navigation.PopToRootAsync();
                            return;
                        }

                        int ID = Convert.ToInt32(ESGlobalSettings.authentication.ResourceID);

                        // Inserting the welcome page below this page and then popping leaves the
                        // welcome page on top without a second push animation.
                        WelcomePageView welcomePage = new WelcomePageView(Resolver.Resolve<IDevice>(),ESGlobalSettings.authentication.ResourceName);
                        Navigation.InsertPageBefore(welcomePage, this);

                        // On iOS the pop is not animated; other platforms use the default animated
                        // pop.
                        if (Device.OS == TargetPlatform.iOS)
                            await Navigation.PopAsync(false);
                        else
                            await Navigation.PopAsync();
                        IsTapToolbar = false;
                    }
                    catch (Exception ex)
                    {
                        // The exception is reported to Insights as a warning, and the guard is
                        // reopened so the user can tap again.
                        Insights.Report(ex, Insights.Severity.Warning);
                        IsTapToolbar = true;
                    }
                }

            };

            // Applies the same vacation panel rule as the Appearing handler, this time when the
            // user changes the selection.
            LeaveTypesPicker.SelectedIndexChanged += (object sender, EventArgs e) =>
            {
         
                // The panel is shown only when the item text is exactly "Vacation", compared
                // case-sensitively.
                if (LeaveTypesPicker.Items[LeaveTypesPicker.SelectedIndex] == "Vacation")
                {
                    if (vacationStack.Children.Count > 0)
                    {
                        vacationStack.Children.RemoveAt(0);
                        vacationStack.Children.Add(vacationGrid);
                    }
                    else
                    {
                        vacationStack.Children.Add(vacationGrid);
                    }
                }
                else
                {
                    if (vacationStack.Children.Count > 0)
                    {
                        vacationStack.Children.RemoveAt(0);
                        vacationStack.Children.Add(new BoxView { Color = Color.Transparent, WidthRequest = X * (0.2) });
                    }
                    else
                    {
                        vacationStack.Children.Add(new BoxView { Color = Color.Transparent, WidthRequest = X * (0.2) });
                    }
                }
            };

            // The end date's handler, also run by the start date's when the end date is already
            // the new start date, as setting it then raises no DateSelected.
            EventHandler<DateChangedEventArgs> endDateSelected = null;
            // There are three cases. If the skip flag is clear and the end date already equals the
            // new start date, the end handler is called directly. If the skip flag is clear and
            // the dates differ, the end date is copied from the start date, which raises the end
            // picker's own DateSelected. If the skip flag is set, it is cleared, and this one
            // selection does nothing. Example: start set to the 10th while the end is the 12th
            // moves the end to the 10th, and the list reloads for that single day.
            StartDatePicker.DateSelected += (object sender, DateChangedEventArgs e) =>
            {
                if (!ESGlobalSettings.isAlertDisplayedStart && EndDatePicker.Date == StartDatePicker.Date)
                    endDateSelected(EndDatePicker, e);
                else if (!ESGlobalSettings.isAlertDisplayedStart)
                    EndDatePicker.Date = StartDatePicker.Date;
                else
                    ESGlobalSettings.isAlertDisplayedStart = false;
            };

            // Stored in endDateSelected so the start handler can call it. It checks the order of
            // the dates, fetches the days for the range, and swaps the list and the global copy.
            EndDatePicker.DateSelected += endDateSelected = async (object sender, DateChangedEventArgs e) =>
            {

                if (!ESGlobalSettings.isAlertDisplayedEnd)
                {
                    // Example: start on the 15th and end picked as the 12th. The alert is shown,
                    // and the end is reset to the 15th. That change raises DateSelected again, and
                    // that run loads the list.
                    if (StartDatePicker.Date > EndDatePicker.Date)
                    {
                        await App.Locator.Leaves.dialogs.AlertAsync("Leave end date should be greater than or equal to the leave start date", "Leave application", "OK");
                        EndDatePicker.Date = StartDatePicker.Date;
                        return;
                    }

                    // Each path past this point hides the loading indicator before it shows an
                    // alert or returns.
                    loadingService.Show("Loading");
                    // Both dates pass through ConvertDateTime before the request, the same
                    // conversion the apply handler uses for StartDate and EndDate.
                    PartialLeaveList leaveList = await App.Locator.Leaves.GetPartialLeave(App.Locator.Login.ConvertDateTime(StartDatePicker.Date), App.Locator.Login.ConvertDateTime(EndDatePicker.Date));
                    // A failed load gives null: the days shown can't be applied for the new dates.
                    if (leaveList == null)
                    {
                        EdReason.IsEnabled = false;
                        applyLeave.IsEnabled = false;
                        loadingService.Hide();
                        await DisplayAlert("Message", "Sorry, no Internet connectivity detected. Please reconnect and try again", "OK");
                        return;
                    }
                    // The selection is cleared before the swap so no row from the old list stays
                    // selected.
                    LeaveDaysList.SelectedItem = null;
                    LeaveDaysList.ItemsSource = leaveList.PartialLeaveList_Main;
                    // The global copy follows the new list, so later "abc" messages and the apply
                    // handler work on the reloaded days.
                    ESGlobalSettings.PartialLeaveList = leaveList.PartialLeaveList_Main;


                    // An empty result disables comments and APPLY and shows the Message returned
                    // with the list.
                    if (leaveList.PartialLeaveList_Main.Count == 0)
                    {
                        EdReason.IsEnabled = false;
                        applyLeave.IsEnabled = false;
                        loadingService.Hide();
                        await DisplayAlert("Message", leaveList.Message, "OK");
                        return;
                    }

                    EdReason.IsEnabled = true;
                    applyLeave.IsEnabled = true;
                    loadingService.Hide();
                }
                else
                {
                    // A set flag skips exactly one end date selection and is then cleared, the
                    // same way the start handler treats isAlertDisplayedStart.
                    ESGlobalSettings.isAlertDisplayedEnd = false;
                }
            };



            applyLeave.Clicked += async (sender, e) =>
            {

                // Blocks repeated taps while the request runs. The flag is reopened on every path,
                // after the alerts, after a successful apply and in the catch.
                if (App.Locator.Leaves.isclickable)
                {
                    App.Locator.Leaves.isclickable = false;
                    try
                    {


                        if (LeaveTypesPicker.SelectedIndex == -1)
                        {
                            await DisplayAlert("Message", "Please select the leave type", "OK");
                        }
                        else
                        {

                            var partialLeave = ESGlobalSettings.PartialLeaveList;

                            // Holiday flags 1 and 2 are dropped, and only days with 0 < LeaveHours
                            // <= WorkHours are sent. With WorkHours 8, a day with 4 hours is kept,
                            // one with 9 is dropped, and one with 0 is dropped. Dropped days are
                            // left out without any message. Only when none remain does the user
                            // see the alert at the end.
                            List<PartialLeaveDetails> requestDetails = partialLeave
                                .Where(m => m.IsHoliday != 1 && m.IsHoliday != 2 && m.LeaveHours > 0
                                    && m.LeaveHours <= m.WorkHours)
                                .ToList();

                            if (requestDetails.Count != 0)
                            {
                                // Text that is only whitespace counts as no reason.
                                if (EdReason.Text.Trim() != "")
                                {

                                    // postData is created once in the constructor, and each
                                    // attempt overwrites all of the fields set here before
                                    // sending.
                                    postData.PartialLeaveList = requestDetails;
                                    // Single throws if no leave matches the selected text, or if
                                    // more than one does; the catch below then tells the user and
                                    // re-enables the button.
                                    postData.leaveID = App.Locator.Leaves.leaves.Single(s => s.leaveType == LeaveTypesPicker.Items[LeaveTypesPicker.SelectedIndex]).LeaveID;
                                    postData.AdvanceLeave = 3;
                                    postData.compID = App.Locator.Login.CurrentComapnyID;
                                    postData.EndDate = App.Locator.Login.ConvertDateTime(EndDatePicker.Date);
                                    postData.Reason = EdReason.Text;
                                    postData.ResourceID = Convert.ToInt32(ESGlobalSettings.authentication.ResourceID);
                                    postData.StartDate = App.Locator.Login.ConvertDateTime(StartDatePicker.Date);
                                    // The balance passed to the constructor is sent whatever leave
                                    // type is selected.
                                    postData.leaveBalance = vacation;
                                    var result = await App.Locator.Leaves.ApplyPartialLeave(postData);
                                    if (result)
                                    {
                                        // ShomImage is shown for 600 ms before the page swaps to
                                        // the welcome page, and Hide runs after the pop completes.
                                        loadingService.ShomImage();
                                        await Task.Delay(600);

                                        WelcomePageView welcomePage = new WelcomePageView(Resolver.Resolve<IDevice>(),ESGlobalSettings.authentication.ResourceName);
                                        Navigation.InsertPageBefore(welcomePage, this);
                                        await Navigation.PopAsync();
                                        loadingService.Hide();
                                    }
                                    else
                                    {
                                        await DisplayAlert("Message", "Leave has not been applied,Please try again", "OK");
                                    }

                                }
                                else
                                {
                                    await DisplayAlert("Message", "Please enter the reason", "OK");
                                }

                            }
                            else
                            {
                                await DisplayAlert("Message", "Leave hours data has not been entered", "OK");
                            }

                        }
                        App.Locator.Leaves.isclickable = true;
                    }
                    catch (Exception)
                    {
                        await DisplayAlert("Message", "Leave has not been applied,Please try again", "OK");
                        App.Locator.Leaves.isclickable = true;
                    }

                }


            };
            // A PartialLeaveCell sends "abc" with a row's date and the text typed for it. The row
            // whose Date matches gets the parsed hours as its LeaveHours.
            MessagingCenter.Subscribe<PartialLeaveCell, MessagingCenterData>
              (this, "abc", (sender, args) =>
              {
                  // This is a linear search through the current global list that returns at the
                  // first matching date. A date with no matching row changes nothing.
                  for (int i = 0; i < ESGlobalSettings.PartialLeaveList.Count; i++)
                  {
                      if (ESGlobalSettings.PartialLeaveList[i].Date == args.Date)
                      {
                          if (args.LeaveHours == string.Empty)
                              args.LeaveHours = "0";
                          // Commas become dots so "2,5" and "2.5" both give 2.5. AllowDecimalPoint
                          // rejects signs and spaces, so "-1" is stored as 0 hours, as an empty
                          // entry is.
                          double.TryParse(args.LeaveHours.Replace(",", "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double hours);
                          ESGlobalSettings.PartialLeaveList[i].LeaveHours = hours;
                          return;
                      }
                  }
              }
              );

            // Cells send plain text here, and it is shown as a one-button alert. The alert is not
            // awaited, so the handler returns at once.
            MessagingCenter.Subscribe<PartialLeaveCell, string>(
              this, ESGlobalSettings.MessagingCenterPartialLeaveAlert, (sender, args) =>
              {
                  DisplayAlert("Message", args, "OK");
              }
              );
        }

        /// <summary>
        /// Leaves for the welcome page in the same way as the toolbar, without the connection
        /// checks or the IsTapToolbar guard. The pop is not awaited. Returning true stops the
        /// platform's default back handling, which would otherwise pop a second time.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            WelcomePageView welcomePage = new WelcomePageView(Resolver.Resolve<IDevice>(),ESGlobalSettings.authentication.ResourceName);
            Navigation.InsertPageBefore(welcomePage, this);
            Navigation.PopAsync();
            // The flag is set as soon as the pop starts, before it finishes.
            ESGlobalSettings.DashboardCall = true;
            return true;
        }

        /// <summary>
        /// Runs base.OnDisappearing and then forces a garbage collection each time the page is
        /// hidden.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect();
        }

        /// <summary>
        /// Same steps as the toolbar Clicked lambda: it shares the IsTapToolbar guard, checks the
        /// local and remote connections, swaps to the welcome page and reopens the guard only after
        /// an exception.
        /// </summary>
        private async void DashboardTaped(object sender, EventArgs e)
        {
            if (IsTapToolbar)
            {
                IsTapToolbar = false;
                try
                {
                    var conn = App.Locator.Login.CheckConnection();

                    bool remote = await CrossConnectivity.Current.IsRemoteReachable(Constant.remote, Constant.port, msTimeout: 5 * 1000);

                    if (!conn)
                    {
                        ErrorPage errors = new ErrorPage("No connection!");
                        Application.Current.MainPage = errors;
                        await Navigation.PopToRootAsync();
                        return;
                    }

                    if (!remote)
                    {
                        ErrorPage errors = new ErrorPage("Not reachable!");
                        Application.Current.MainPage = errors;
                        await Navigation.PopToRootAsync();
                        return;
                    }

                    int ID = Convert.ToInt32(ESGlobalSettings.authentication.ResourceID);

                    WelcomePageView welcomePage = new WelcomePageView(Resolver.Resolve<IDevice>(),ESGlobalSettings.authentication.ResourceName);
                    Navigation.InsertPageBefore(welcomePage, this);

                    if (Device.OS == TargetPlatform.iOS)
                        await Navigation.PopAsync(false);
                    else
                        await Navigation.PopAsync();
                    IsTapToolbar = false;

                }
                catch (Exception ex)
                {
                    Insights.Report(ex, Insights.Severity.Warning);
                    IsTapToolbar = true;
                }
            }
        }

        /// <summary>
        /// Shows args as a one-button alert without awaiting it. Its parameters match the shape of
        /// the MessagingCenter callback for PartialLeaveCell string messages.
        /// </summary>
        void DialoguePopUp(PartialLeaveCell sender, string args)
        {
            DisplayAlert("Message", args, "OK");
        }





    }
}
