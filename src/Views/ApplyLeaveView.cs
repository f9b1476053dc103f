/*
 * Builds a leave application form in code: a leave-type picker, start and end date pickers with
 * half-day time pickers, a grid of leave balances, a reason box and an APPLY button. The page
 * binds to the shared App.Locator.Leaves view model and reads its type lists and balances from it.
 * The date and time handlers keep the end-time choices consistent with the start selection. APPLY
 * validates the form, builds a LeaveInputDetails, checks connectivity and server reachability, and
 * posts it. Depending on the reply text, it returns to the welcome page, asks for a Yes/No
 * confirmation and posts again with changed flags, or shows the reply. The view model's isTappable
 * flag blocks double submission, and the home toolbar item and back button both replace this page
 * with a WelcomePageView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Newtonsoft.Json;
using ESAnywhere.Models;
using ESAnywhere.Controls;
using ESAnywhere.Consumer;
using Plugin.Connectivity;
using ESAnywhere.Core.IOC;
using ESAnywhere.ViewModels;
using ESAnywhere.ESProperties;
using System.Threading.Tasks;
using ESAnywhere.Core.Device;


namespace ESAnywhere.Views
{
    public class ApplyLeaveView : MasterPage
    {
        Constant constants;
        /// <summary>
        /// Guards the home toolbar item so only one tap is acted on. It is set true in the
        /// constructor, cleared on the first tap, and set true again only in the toolbar handler's
        /// catch.
        /// </summary>
        bool IsTapToolbar;
        /// <summary>
        /// Origin values from DeviceSpecificProperties, used as the scale for almost every size on
        /// the page. For example, with Y = 640 the picker height is 640 × 0.067 = 42.88.
        /// </summary>
        double X, Y;
        RelativeLayout layout;
        public ApplyLeaveView(IDevice device, string resourceID)
        {
            constants = new Constant();
            layout = new RelativeLayout();

            // All state the handlers share lives on this one view model: the type lists, the
            // balances, the isTappable lock, the dialogs and the post call. Navigation is handed
            // over so the view model can navigate from this page.
            BindingContext = App.Locator.Leaves;
            App.Locator.Leaves.Navigation = this.Navigation;
            // Unlocks APPLY before any handler exists. The click handler returns at once while
            // this flag is false.
            App.Locator.Leaves.isTappable = true;
            App.Locator.Leaves.GetMonthsList ();

            // The picker's item texts are later matched exactly against the data used to build the
            // request. For isIndie that is LeaveTypeBalance.LeaveType in leaveBal; otherwise it is
            // leaveType in the view model's leaves. Both lists must therefore use the same
            // strings.
            string[] listItems;
            if (ESGlobalSettings.authentication.isIndie)
                listItems = App.Locator.Leaves.GetLeaveTypes();
            else
                listItems = App.Locator.Leaves.GetOnsiteTypes();

            // A snapshot copy of the balances. The grid and the isIndie lookup on submit both read
            // this list, so later changes to the view model's balances are not seen by this page.
            List<LeaveTypeBalance> leaveBal = App.Locator.Leaves.leaveBalance.ToList();

            // By default the date window runs from January 1 of last year to December 31 of next
            // year. For isIndie it is narrowed to the April-to-March year that contains today. In
            // February, for example, the window is April 1 of last year to March 31 of this year.
            // In June it is April 1 of this year to March 31 of next year.
            var minDate = new DateTime(DateTime.Now.Year - 1, 01, 01);
            var maxDate = new DateTime(DateTime.Now.Year + 1, 12, 31);
            if(ESGlobalSettings.authentication.isIndie){
                if (DateTime.Now.Month < 04)
                {
                    minDate = new DateTime(DateTime.Now.Year - 1, 04, 1);
                    maxDate = new DateTime(DateTime.Now.Year, 03, 31);
                }
                else
                {
                    minDate = new DateTime(DateTime.Now.Year, 04, 1);
                    maxDate = new DateTime(DateTime.Now.Year + 1, 3, 31);
                }
            }


            var deviceProp = new DeviceSpecificProperties(device.Display);
            X = deviceProp.OriginX;
            Y = deviceProp.OriginY;
            IsTapToolbar = true;

            Title = "Apply Leave";

            // The handler for this item is attached at the very end of the constructor
            // (toolbarDashboardClicked).
            var home = new ToolbarItem
            {
                Icon = (FileImageSource)"Dashboard.png"
            };
            ToolbarItems.Add(home);

            // Resolved once and captured by the APPLY handler's closure. Every exit path of that
            // handler calls Hide on it.
            ILoadingService LoaderSvc = DependencyService.Get<ILoadingService>();
            INetworkConnection LoaderConn = DependencyService.Get<INetworkConnection>();

            #region Controls
            double itemHeight = Y * 0.067;
            // No item is preselected here, so SelectedIndex stays -1 until the user picks. APPLY
            // rejects -1 with the "select the leave type" alert.
            var LeaveTypesPicker = new CustomPicker
            {
                Title = "Select Leave Type",
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = itemHeight,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.White
            };

            // Picker indices follow the order of listItems. On submit, the selected text
            // (Items[SelectedIndex]) is what gets matched, not the index.
            foreach (var listItem in listItems)
            {
                LeaveTypesPicker.Items.Add(listItem);
            }

            var startDateLabel = new Label
            {
                WidthRequest = X*0.277,
                Text = "Start Date",
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            // Both date pickers share the same min/max window, so neither can leave it. The order
            // of start and end is checked only in the handlers and on submit.
            var StartDatePicker = new CustomDatePicker
            {
                Format = "dd/MM/yyyy",
                MinimumDate = minDate,
                MaximumDate = maxDate,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = itemHeight
            };

            // Index 0 ("9AM") means the leave starts at the beginning of the day and is sent as
            // 00:00:00.000. Index 1 ("1PM") means an afternoon start and is sent as 12:00:00.000.
            var StartTimePicker = new CustomPicker
            {
                Title = "9AM"
            };
            StartTimePicker.Items.Add("9AM");
            StartTimePicker.Items.Add("1PM");
            StartTimePicker.BackgroundColor = Color.Transparent;
            StartTimePicker.HorizontalOptions = LayoutOptions.FillAndExpand;
            StartTimePicker.VerticalOptions = LayoutOptions.Center;
            StartTimePicker.HeightRequest = itemHeight;
            StartTimePicker.SelectedIndex = 0;
            StartTimePicker.BorderColor = Color.White;

            var startDateLayout = new StackLayout()
            {
                WidthRequest = X,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Children = { startDateLabel, StartDatePicker, StartTimePicker },
                Padding = new Thickness(10,0,10,0)
            };



            var endDateLabel = new Label
            {
                WidthRequest = X * 0.277,
                Text = "End Date",
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            var EndDatePicker = new CustomDatePicker
            {
                Format = "dd/MM/yyyy",
                MinimumDate = minDate,
                MaximumDate = maxDate,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = itemHeight
            };

            // "1PM" means the leave ends at midday and is sent as 11:00:00.000. "6PM" means a full
            // last day and is sent as 23:59:59.000. The handlers below rebuild this list, so an
            // index does not keep a fixed meaning. Submit reads the item text instead.
            var EndTimePicker = new CustomPicker
            {
                Title = "6PM"
            };
            EndTimePicker.Items.Add("1PM");
            EndTimePicker.Items.Add("6PM");
            EndTimePicker.HorizontalOptions = LayoutOptions.FillAndExpand;
            EndTimePicker.VerticalOptions = LayoutOptions.Center;
            EndTimePicker.BackgroundColor = Color.Transparent;
            EndTimePicker.HeightRequest = itemHeight;
            EndTimePicker.SelectedIndex = 1;
            EndTimePicker.BorderColor = Color.White;


            var endDateLayout = new StackLayout()
            {
                Children = { endDateLabel, EndDatePicker, EndTimePicker },
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = X,
                Padding = new Thickness(10, 0, 10, 0) 
            };



            // Row 0 holds the type names and row 1 the balances. With more than three balances,
            // the first three stay in rows 0–1 and the rest go into rows 2–3.
            var grid = new Grid()
            {
                ColumnSpacing = 1,
                RowSpacing = 1 ,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            grid.RowDefinitions = new RowDefinitionCollection
                { 
                    new RowDefinition{
                        Height = new GridLength(Y * 0.042, GridUnitType.Absolute)
                    },
                    new RowDefinition{
                        Height = new GridLength(Y * 0.05, GridUnitType.Absolute)
                    }
                };

            // With three or fewer balances, each gets one equal star-width column. With none, no
            // columns or labels are added and the grid shows only its two empty rows.
            if (leaveBal.Count <= 3){
                for (int i = 0; i < leaveBal.Count; i++)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }
                for (int i = 0; i < leaveBal.Count; i++)
                {
                    var listItem = leaveBal[i].LeaveType;
                    // Only these two names are shortened, compared case-insensitively through
                    // ToLower, so they fit the cell. Every other name is shown as it is. The
                    // picker still uses the full names.
                    if (leaveBal[i].LeaveType.ToLower() == "death (within family)"){
                        listItem = "Death(WF)";
                    }
                    else if (leaveBal[i].LeaveType.ToLower() == "death (other)")
                    {
                        listItem = "Death(O)";
                    }
                    grid.Children.Add(
                     new Label
                     {
                         BackgroundColor = Color.Black.MultiplyAlpha(0.5),
                         Text = listItem,
                         FontSize = X*0.05,
                         TextColor = Color.White,
                         VerticalTextAlignment = TextAlignment.Center,
                         HorizontalTextAlignment = TextAlignment.Center

                     }, i, 0);

                    grid.Children.Add(
                     new Label
                     {
                         BackgroundColor = Color.Black.MultiplyAlpha(0.5),
                         TextColor = Color.White,
                         Text = leaveBal[i].Balance.ToString(),
                         FontSize = 20,
                         VerticalTextAlignment = TextAlignment.Center,
                         HorizontalTextAlignment = TextAlignment.Center
                     }, i, 1);
                }
            }
            else{
                // With more than three balances, the first three columns are absolute at X/3 − 5
                // each. For example, X = 360 gives 115.
                for (int i = 0; i < 3; i++)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength((((X/3))-5), GridUnitType.Absolute) });
                }
                for (int i = 0; i < 3; i++)
                {
                    var listItem = leaveBal[i].LeaveType;
                    if (leaveBal[i].LeaveType.ToLower() == "death (within family)"){
                        listItem = "Death(WF)";
                    }
                    else if (leaveBal[i].LeaveType.ToLower() == "death (other)"){
                        listItem = "Death(O)";
                    }

                    grid.Children.Add(
                     new Label
                     {
                        BackgroundColor = Color.Black.MultiplyAlpha(0.5),
                         Text = listItem,
                         FontSize = X*0.05,
                         TextColor = Color.White,
                         VerticalTextAlignment = TextAlignment.Center,
                         HorizontalTextAlignment = TextAlignment.Center,
                     }, i, 0);

                    grid.Children.Add(
                     new Label
                     {
                        BackgroundColor = Color.Black.MultiplyAlpha(0.5),
                         TextColor = Color.White,
                         Text = leaveBal[i].Balance.ToString(),
                         FontSize = 20,
                         VerticalTextAlignment = TextAlignment.Center,
                         HorizontalTextAlignment = TextAlignment.Center
                     }, i, 1);
                }

                // Two more rows are added for the entries after the third, with the same heights
                // as rows 0 and 1.
                grid.RowDefinitions.Add(new RowDefinition{ Height = new GridLength(Y * 0.042, GridUnitType.Absolute) });
                grid.RowDefinitions.Add(new RowDefinition{ Height = new GridLength(Y * 0.05, GridUnitType.Absolute) });
                for (int i = 3; i < leaveBal.Count; i++){
                    // These columns are appended after the first three, so the grid ends with
                    // leaveBal.Count columns. For example, with 5 balances and X = 360, columns
                    // 0–2 are 115 wide and columns 3–4 are 360/2 − 5 = 175 wide. Entries 3 and 4
                    // are then placed in columns 0 and 1 of rows 2 and 3, because j restarts at 0.
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(((X/(leaveBal.Count-3))-5),GridUnitType.Absolute) });
                }
                // The column index for the second band. It runs from 0 while i runs from 3.
                var j = 0;

                for (int i = 3; i < leaveBal.Count; i++){
                    var listItem = leaveBal[i].LeaveType;
                    if (leaveBal[i].LeaveType.ToLower() == "death (within family)"){
                        listItem = "Death(WF)";
                    }
                    else if (leaveBal[i].LeaveType.ToLower() == "death (other)"){
                        listItem = "Death(O)";
                    }
                    grid.Children.Add(
                     new Label
                     {
                         BackgroundColor = Color.Black.MultiplyAlpha(0.5),
                         Text = listItem,
                         FontSize = X*0.05,
                         TextColor = Color.White,
                         VerticalTextAlignment = TextAlignment.Center,
                         HorizontalTextAlignment = TextAlignment.Center
                     }, j, 2);

                    grid.Children.Add(
                     new Label
                     {
                         BackgroundColor = Color.Black.MultiplyAlpha(0.5),
                         TextColor = Color.White,
                         Text = leaveBal[i].Balance.ToString(),
                         FontSize = 20,
                         VerticalTextAlignment = TextAlignment.Center,
                         HorizontalTextAlignment = TextAlignment.Center
                     }, j, 3);

                    j++;

                }
               
            }


            var lblEnterReason = new Label
            {
                Text = "Please enter the reason below",
                FontSize = X*0.044,
                TextColor = Color.White
            };

            // Text stays null until the user types. APPLY rejects both null and whitespace-only
            // text.
            var EdReason = new Editor
            {
                WidthRequest = X,
                HeightRequest = Y * 0.29,
                BackgroundColor = Color.FromHex("#d9d9d9"),
                TextColor = Color.FromHex("#d65c5c")  
            };

            var reasonLayout = new StackLayout()
            {
                Children = { lblEnterReason, EdReason },
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 10
            };



            var btnAppliedLeaves = new Button
            {
                Text = "APPLY",
                TextColor=constants.textColor,
                BackgroundColor = Color.FromHex("#DD7979"),
                HeightRequest = Y*0.084,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderRadius = 0,
                
            };

            var btnAppliedLeavesLayout = new StackLayout()
            {
                Children = {
                    btnAppliedLeaves
                },
                Orientation=StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing=5
            };

          
            // The vertical order of the form. The balance grid sits between the end-date row and
            // the reason box.
            var SignStackLayout = new StackLayout()
            {
                Children =
                {
                     LeaveTypesPicker,
                     startDateLayout,
                     endDateLayout,grid,
                     reasonLayout,
                     btnAppliedLeavesLayout
                },
                Padding = new Thickness(5, 20, 5, 20),
                Orientation=StackOrientation.Vertical,
                Spacing = 10,
                VerticalOptions=LayoutOptions.FillAndExpand
            };

            #endregion



            // Wrapped in a ScrollView so the form can scroll when it is taller than the screen.
            Content = new ScrollView
            {
                Content = SignStackLayout,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            #region Handlers
            // Rebuilds the end-time choices. On a single-day leave that starts at 1PM, only "6PM"
            // remains; otherwise both "1PM" and "6PM" are offered. The same logic appears in both
            // date handlers, so all three copies must change together.
            StartTimePicker.SelectedIndexChanged += (sender, e) =>
            {
                var toList = new List<string>();

                if (StartDatePicker.Date == EndDatePicker.Date && StartTimePicker.SelectedIndex == 1)
                {
                    toList.Add("6PM");
                }
                else
                {
                    toList.Add("1PM");
                    toList.Add("6PM");
                }
                EndTimePicker.Items.Clear();
                for (var i = 0; i < toList.Count; i++)
                {
                    EndTimePicker.Items.Add(toList[i]);
                }

                // Either way "6PM" ends up selected: it is index 0 when it is the only item and
                // index 1 when there are two. So any change of start time resets the end time to a
                // full day.
                if (toList.Count == 1)
                {
                    EndTimePicker.SelectedIndex = 0;
                }
                else
                {
                    EndTimePicker.SelectedIndex = 1;
                }
            };

            // Choosing a start date resets the end date to the same day, which discards any later
            // end date picked before. Because the dates are then equal, the list built below
            // depends only on the start time: a 1PM start leaves "6PM" as the only end time.
            StartDatePicker.DateSelected += (sender, e) =>
            {
                EndDatePicker.Date = StartDatePicker.Date;

                var toList = new List<string>();

                if (StartDatePicker.Date == EndDatePicker.Date && StartTimePicker.SelectedIndex == 1)
                {
                    toList.Add("6PM");
                }
                else
                {
                    toList.Add("1PM");
                    toList.Add("6PM");
                }
                EndTimePicker.Items.Clear();
                for (var i = 0; i < toList.Count; i++)
                {
                    EndTimePicker.Items.Add(toList[i]);
                }

                if (toList.Count == 1)
                {
                    EndTimePicker.SelectedIndex = 0;
                }
                else
                {
                    EndTimePicker.SelectedIndex = 1;
                }

            };


            // If the end date is before the start, only an alert is shown through the view model's
            // dialogs. The date is not reverted and the end-time list is left unchanged, so APPLY
            // repeats the same check.
            EndDatePicker.DateSelected += async (sender, e) =>
            {
                var toList = new List<string>();

                if (StartDatePicker.Date > EndDatePicker.Date)
                {
                    await App.Locator.Leaves.dialogs.AlertAsync("Leave end date should be greater than or equal to the leave start date", "Leave application", "OK");
                }
                else
                {
                    if (StartDatePicker.Date == EndDatePicker.Date && StartTimePicker.SelectedIndex == 1)
                    {
                        toList.Add("6PM");
                    }
                    else
                    {
                        toList.Add("1PM");
                        toList.Add("6PM");
                    }
                    EndTimePicker.Items.Clear();
                    for (var i = 0; i < toList.Count; i++)
                    {
                        EndTimePicker.Items.Add(toList[i]);
                    }

                    if (toList.Count == 1)
                    {
                        EndTimePicker.SelectedIndex = 0;
                    }
                    else
                    {
                        EndTimePicker.SelectedIndex = 1;
                    }
                }

            };

            btnAppliedLeaves.Clicked += async (sender, e) =>
            {
                // The lock lives on the shared view model, so taps that arrive while a post is
                // awaited return at once. It is released at the end of the try or in the catch.
                if (!App.Locator.Leaves.isTappable)
                    return;
                App.Locator.Leaves.isTappable = false;
                try
                {
                    // Checks run in this order, and the first one that fails shows its alert and
                    // ends the attempt. The lock is then released further down, so the user can
                    // correct the form and tap again.
                    if (StartTimePicker.SelectedIndex == -1)
                    {
                        await DisplayAlert("Leave application", "Please select the start time", "OK");
                    }
                    else if (EndTimePicker.SelectedIndex == -1)
                    {
                        await DisplayAlert("Leave application", "Please select the end time", "OK");
                    }
                    else if (LeaveTypesPicker.SelectedIndex == -1)
                    {
                        await DisplayAlert("Leave application", "Please select the leave type", "OK");
                    }
                    else if (StartDatePicker.Date > EndDatePicker.Date)
                    {
                        await DisplayAlert("Leave application", "Leave end date should be greater than or equal to the leave start date", "OK");
                    }
                    else if (EdReason.Text == null)
                    {
                        await DisplayAlert("Leave application", "Please enter comments", "OK");
                    }
                    else if (EdReason.Text != null && String.IsNullOrWhiteSpace(EdReason.Text))
                    {
                        await DisplayAlert("Leave application", "Please enter comments", "OK");
                    }
                    else
                    {
                        // The work location value depends only on isIndie. It is not taken from
                        // any control on the page.
                        int workOption = 5;
                        if (ESGlobalSettings.authentication.isIndie)
                            workOption = 4;
                        // Both objects start as defaults. Only the one that matches the isIndie
                        // branch is filled and read when building the request.
                        var selectedBalance = new LeaveTypeBalance();
                        var selectedType = new LeaveType();
                        LeaveInputDetails leave;
                        if (ESGlobalSettings.authentication.isIndie)
                        {
                            // Single throws if the picked name matches no balance or more than
                            // one. That exception is caught below, where the user is told, and the
                            // button is unlocked again.
                            selectedBalance = leaveBal.Single(s => s.LeaveType == LeaveTypesPicker.Items[LeaveTypesPicker.SelectedIndex]);
                        }
                        else
                        {
                            // The same Single rule as in the isIndie branch, but matched against
                            // the view model's leaves list rather than the balance snapshot.
                            selectedType = App.Locator.Leaves.leaves.Single(s => s.leaveType == LeaveTypesPicker.Items[LeaveTypesPicker.SelectedIndex]);
                        }

                        // The dates and times are joined into strings such as "yyyy-MM-dd
                        // 00:00:00.000". For example, a 9AM start and a 1PM end send 00:00:00.000
                        // and 11:00:00.000. A 1PM start and a 6PM end send 12:00:00.000 and
                        // 23:59:59.000.
                        var fromDate = StartDatePicker.Date.ToString("yyyy-MM-dd");
                        var toDate = EndDatePicker.Date.ToString("yyyy-MM-dd");
                        var fromTime = "00:00:00.000";
                        var toTime = "23:59:59.000";
                        if (StartTimePicker.Items[StartTimePicker.SelectedIndex] == "1PM")
                            fromTime = "12:00:00.000";
                        if (EndTimePicker.Items[EndTimePicker.SelectedIndex] == "1PM")
                            toTime = "11:00:00.000";





                        // The isIndie request carries the chosen balance's LeaveId and Balance.
                        // The other request carries the type's LeaveID and a balance of 0. Both
                        // start with AdvanceLeave 3 and YesNoValue false.
                        if (ESGlobalSettings.authentication.isIndie)
                            leave = new LeaveInputDetails()
                            {
                                ResourceID = Convert.ToInt32(ESGlobalSettings.authentication.ResourceID),
                                WorkLocation = workOption,
                                StartDate = fromDate + " " + fromTime,
                                EndDate = toDate + " " + toTime,
                                leaveID = selectedBalance.LeaveId,
                                Reason = EdReason.Text,
                                AppliedLeaveBalance = selectedBalance.Balance,
                                AdvanceLeave = 3,
                                YesNoValue = false
                            };
                        else
                            leave = new LeaveInputDetails()
                            {
                                ResourceID = Convert.ToInt32(ESGlobalSettings.authentication.ResourceID),
                                WorkLocation = workOption,
                                StartDate = fromDate + " " + fromTime,
                                EndDate = toDate + " " + toTime,
                                leaveID = selectedType.LeaveID,
                                Reason = EdReason.Text,
                                AppliedLeaveBalance = 0,
                                AdvanceLeave = 3,
                                YesNoValue = false
                            };

                        // This overwrites the initial 3 for non-isIndie users, so only isIndie
                        // requests are sent with AdvanceLeave 3.
                        if(!ESGlobalSettings.authentication.isIndie)
                            leave.AdvanceLeave = 0;

                        // Both checks run before the branch below, so the reachability probe
                        // (5-second timeout on Constant.remote and Constant.port) runs even when
                        // there is no connection.
                        var conn = App.Locator.Login.CheckConnection();
                        var remote = await CrossConnectivity.Current.IsRemoteReachable(Constant.remote, port: Constant.port, msTimeout: 5000);

                        // Without a connection or server, the app's MainPage is replaced with an
                        // ErrorPage and this navigation stack is popped to its root. The lock is
                        // still released further down.
                        if (!conn)
                        {
                            var errorPage = new ErrorPage("No connection!");
                            Application.Current.MainPage = errorPage;
                            await this.Navigation.PopToRootAsync();
                        }
                        else if (!remote)
                        {
                            var errorPage = new ErrorPage("Not reachable!");
                            Application.Current.MainPage = errorPage;
                            await this.Navigation.PopToRootAsync();
                        }
                        else
                        {
                            LoaderSvc.Show("Loading Please Wait");
                            // A null or empty reply, as a failed post gives, leaves the page as it
                            // is, says the leave was not applied, and unlocks the button.
                            var message = await App.Locator.Leaves.PostLeaveRequest(leave); ;
                            if (message != null && message != "")
                            {
                                // Double quotes are turned into spaces so a quoted string reply
                                // reads cleanly in the alerts. Every branch below matches with
                                // ToLower().Contains, which is a case-insensitive substring test.
                                message = message.Replace('"', ' ');
                                if (message.ToLower().Contains("success"))
                                {
                                    // On any reply that contains "success", ShomImage is called
                                    // and the page waits 400 ms before leaving.
                                    LoaderSvc.ShomImage();
                                    await Task.Delay(400);

                                    var welcomePage = new WelcomePageView(Resolver.Resolve<IDevice>(), ESGlobalSettings.authentication.ResourceName);
                                    // Inserting the welcome page below this one and then popping
                                    // replaces this page without making the stack deeper. The back
                                    // button and the home toolbar use the same pattern.
                                    this.Navigation.InsertPageBefore(welcomePage, this);
                                    await this.Navigation.PopAsync();
                                    LoaderSvc.Hide();
                                }
                                else if (message.ToLower().Contains("you do not have enough casual leaves. this will include earned leave. please click on ‘yes’ for applying advance leaves.")
                                      || message.ToLower().Contains("you do not have enough earned leaves. this will include casual leave. please click on ‘yes’ for applying advance leaves."))
                                {
                                    // The replies matched in these branches are compared in lower
                                    // case, so every literal must be lower case and match the
                                    // server text exactly, including the curly quotes around
                                    // ‘yes’. When the user answers Yes, the same request is posted
                                    // again with AdvanceLeave 2 and YesNoValue true.
                                    LoaderSvc.Hide();
                                    var mesgAnswer = await this.DisplayAlert("Leave request", message, "Yes", "No");
                                    if (mesgAnswer)
                                    {
                                        leave.AdvanceLeave = 2;
                                        leave.YesNoValue = true;
                                        LoaderSvc.Show("Loading Please Wait");
                                        var mesg = await App.Locator.Leaves.PostLeaveRequest(leave);
                                        // Only a reply that contains "success" navigates away. Any
                                        // other reply ends quietly, with the loader hidden and the
                                        // form still shown. A null reply throws on ToLower and
                                        // lands in the catch, which shows the generic failure
                                        // alert.
                                        if (mesg.ToLower().Contains("success"))
                                        {
                                            LoaderSvc.ShomImage();
                                            await Task.Delay(400);
                                            var welcomePage = new WelcomePageView(Resolver.Resolve<IDevice>(), ESGlobalSettings.authentication.ResourceName);
                                            this.Navigation.InsertPageBefore(welcomePage, this);
                                            await this.Navigation.PopAsync();
                                        }
                                    }
                                    LoaderSvc.Hide();
                                }
                                else if (message.ToLower().Contains("you do not have enough leaves. this will include advance leave. please click on ‘yes’ for applying advance leaves."))
                                {
                                    // Same confirm-and-repost flow as the branch above, for the
                                    // reply that offers advance leave.
                                    LoaderSvc.Hide();
                                    var mesgAnswer = await this.DisplayAlert("Leave request", message, "Yes", "No");
                                    if (mesgAnswer)
                                    {
                                        leave.AdvanceLeave = 2;
                                        leave.YesNoValue = true;
                                        LoaderSvc.Show("Loading Please Wait");
                                        var mesg = await App.Locator.Leaves.PostLeaveRequest(leave);
                                        if (mesg.ToLower().Contains("success"))
                                        {
                                            LoaderSvc.ShomImage();
                                            await Task.Delay(400);
                                            var welcomePage = new WelcomePageView(Resolver.Resolve<IDevice>(), ESGlobalSettings.authentication.ResourceName);
                                            this.Navigation.InsertPageBefore(welcomePage, this);
                                            await this.Navigation.PopAsync();
                                        }
                                    }
                                    LoaderSvc.Hide();
                                }
                                else if (message.ToLower().Contains("this leave will be considered as lop. please click on ‘yes’ for confirmation."))
                                {
                                    // Same confirm-and-repost flow, for the reply that says the
                                    // leave will be counted as LOP.
                                    LoaderSvc.Hide();
                                    var mesgAnswer = await this.DisplayAlert("Leave request", message, "Yes", "No");
                                    if (mesgAnswer)
                                    {
                                        leave.AdvanceLeave = 2;
                                        leave.YesNoValue = true;
                                        LoaderSvc.Show("Loading Please Wait");
                                        var mesg = await App.Locator.Leaves.PostLeaveRequest(leave);
                                        if (mesg.ToLower().Contains("success"))
                                        {
                                            LoaderSvc.ShomImage();
                                            await Task.Delay(400);
                                            var welcomePage = new WelcomePageView(Resolver.Resolve<IDevice>(), ESGlobalSettings.authentication.ResourceName);
                                            this.Navigation.InsertPageBefore(welcomePage, this);
                                            await this.Navigation.PopAsync();
                                        }
                                    }
                                    LoaderSvc.Hide();
                                }
                                else if (message.ToLower().Contains("you do not have enough leaves including \'earned leave\'.please click on \'yes\' for applying advance leaves.")
                                      || message.ToLower().Contains("you do not have enough leaves including \'casual leave\'.please click on \'yes\' for applying advance leaves.")
                                      || message.ToLower().Contains("you do not have enough casual leave. this leave will include \'earned leave\'.")
                                      || message.ToLower().Contains("you do not have enough earned leave. this leave will include \'casual leave\'."))
                                {
                                    LoaderSvc.Hide();
                                    // Unlike the three branches above, Yes here sets only
                                    // YesNoValue. AdvanceLeave keeps its earlier value: 3 for
                                    // isIndie and 0 otherwise.
                                    var mesgAnswer = await this.DisplayAlert("Leave request", message, "Yes", "No");
                                    if (mesgAnswer)
                                    {
                                        leave.YesNoValue = true;
                                        LoaderSvc.Show("Loading Please Wait");
                                        var mesg = await App.Locator.Leaves.PostLeaveRequest(leave);
                                        if (mesg.ToLower().Contains("success"))
                                        {
                                            LoaderSvc.ShomImage();
                                            await Task.Delay(400);
                                            var welcomePage = new WelcomePageView(Resolver.Resolve<IDevice>(), ESGlobalSettings.authentication.ResourceName);
                                            this.Navigation.InsertPageBefore(welcomePage, this);
                                            await this.Navigation.PopAsync();
                                        }
                                    }
                                    LoaderSvc.Hide();
                                }
                                else
                                {
                                    // Any other reply is shown with its quotes replaced by spaces.
                                    // The page stays open so the form can be edited.
                                    LoaderSvc.Hide();
                                    await this.DisplayAlert("Leave request", message, "OK");
                                }
                            }
                            else
                            {
                                LoaderSvc.Hide();
                                await this.DisplayAlert("Leave request", "Leave has not been applied,Please try again", "OK");
                            }
                            // Hide runs once more after whichever branch was taken.
                            LoaderSvc.Hide();
                            message = null;
                        }
                        leave = null;
                    }
                    // Releases the lock on every path that did not throw, including failed
                    // validations and the no-connection branches.
                    App.Locator.Leaves.isTappable = true;
                }
                catch (Exception)
                {
                    // This catch handles a failed Single lookup, a ResourceID that Convert.ToInt32
                    // cannot parse, and any exception from the connectivity check or the posts.
                    // Each of these shows the same alert and releases the lock.
                    LoaderSvc.Hide();
                    await this.DisplayAlert("Leave request", "Leave has not been applied,Please try again", "OK");
                    App.Locator.Leaves.isTappable = true;
                }

            };
            #endregion
            home.Clicked += toolbarDashboardClicked;
        }

        /// <summary>
        /// Replaces this page with a new welcome page and sets DashboardCall. Returning true stops
        /// the platform's own back action. PopAsync is not awaited, so the method returns at once.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            var page = new WelcomePageView(Resolver.Resolve<IDevice>(), ESGlobalSettings.authentication.ResourceName);
            this.Navigation.InsertPageBefore(page, this);
            this.Navigation.PopAsync();
            ESGlobalSettings.DashboardCall = true;

            return true;
        }
        /// <summary>
        /// Forces a garbage collection every time this page goes out of view.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect();
        }




        /// <summary>
        /// isTappable lives on the shared view model rather than on this page, so it is reset to
        /// true each time this page becomes visible.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.Locator.Leaves.isTappable = true;
        }
        /// <summary>
        /// Runs the same connection and reachability checks as APPLY before replacing this page
        /// with the welcome page.
        /// </summary>
        async void toolbarDashboardClicked(System.Object sender, System.EventArgs e)
        {
            // Only the first tap acts. The flag is set back only when the swap fails, so otherwise
            // this button works once per page instance.
            if (IsTapToolbar)
            {
                IsTapToolbar = false;
                try
                {
                    var conn = App.Locator.Login.CheckConnection();
                    var remote = await CrossConnectivity.Current.IsRemoteReachable(Constant.remote, port: Constant.port, msTimeout: 5000);

                    // When offline or unreachable, the app's MainPage becomes an ErrorPage.
                    // IsTapToolbar stays false in this case.
                    if (!conn)
                    {
                        var errorPage = new ErrorPage("No connection!");
                        Application.Current.MainPage = errorPage;
                        await this.Navigation.PopToRootAsync();
                    }
                    else if (!remote)
                    {
                        var errorPage = new ErrorPage("Not reachable!");
                        Application.Current.MainPage = errorPage;
                        await this.Navigation.PopToRootAsync();
                    }
                    else
                    {
                        // Convert.ToInt32 throws on a ResourceID that is not numeric. That
                        // exception lands in the catch below and re-enables the button.
                        var resourceId = Convert.ToInt32(ESGlobalSettings.authentication.ResourceID);
                        var welcomePage = new WelcomePageView(Resolver.Resolve<IDevice>(), ESGlobalSettings.authentication.ResourceName);
                        this.Navigation.InsertPageBefore(welcomePage, this);
                        // On iOS the pop runs without animation; on every other platform it is
                        // animated.
                        if (Device.OS == TargetPlatform.iOS)
                            await this.Navigation.PopAsync(false);
                        else
                            await this.Navigation.PopAsync();
                        IsTapToolbar = false;
                    }
                }
                catch (Exception ex)
                {
                    // Failures are reported to Insights and not shown to the user; the button
                    // works again.
                    Xamarin.Insights.Report(ex);
                    IsTapToolbar = true;
                }


            }
        }
    }
}
