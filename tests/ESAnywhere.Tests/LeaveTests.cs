using System;
using System.Collections.Generic;
using System.Linq;
using ESAnywhere.Host;
using ESAnywhere.Views;
using Xamarin.Forms;
using Xunit;

namespace ESAnywhere.Tests
{
    /// <summary>
    /// Applying for leave by days and by hours, and cancelling a pending leave, from the
    /// dashboard's side menu.
    /// </summary>
    public class LeaveTests : AppTest
    {
        /// <summary>
        /// Selects by the item's index in the picker; an item not in the list gives IndexOf -1,
        /// which leaves nothing selected.
        /// </summary>
        static void Pick(string title, string item) => HeadlessHost.Run(() =>
        {
            var picker = Find<Picker>(p => p.Title == title);
            picker.SelectedIndex = picker.Items.IndexOf(item);
        });

        // Picks the start date, lets the list it loads arrive, then picks the end date, as a user would.
        static void Dates(DateTime start, DateTime end)
        {
            // The pickers are taken by their order on the page: the first is the start date, the
            // second the end date.
            HeadlessHost.Run(() => Page.Descendants().OfType<DatePicker>().First().Date = start);
            HeadlessHost.Run(() => Page.Descendants().OfType<DatePicker>().ElementAt(1).Date = end);
        }

        /// <summary>
        /// The balance shown under a leave type on the apply page.
        /// </summary>
        static string Balance(string type) => HeadlessHost.Main.Invoke(() =>
        {
            // Relies on the balance label coming straight after the type's label; if no label has
            // that text, FindIndex gives -1 and the first label's text comes back.
            var labels = Page.Descendants().OfType<Label>().ToList();
            return labels[labels.FindIndex(l => l.Text == type) + 1].Text;
        });

        /// <summary>
        /// Throws if no alert has been shown yet.
        /// </summary>
        static string Last => Alerts.Last();

        /// <summary>
        /// The working day nearest today that the page's date pickers allow, with the day before it.
        /// </summary>
        static DateTime WorkDayNearToday()
        {
            // Offsets -6..6 are sorted by distance from today, and the stable sort keeps the
            // earlier day first on a tie, so the order is 0, -1, 1, -2, 2 and so on; on a Saturday
            // that finds Friday first. Because the day must be strictly after MinimumDate, the day
            // before it is allowed too. First throws if no weekday within six days fits.
            var picker = Find<DatePicker>();
            return Enumerable.Range(-6, 13).OrderBy(Math.Abs).Select(i => DateTime.Today.AddDays(i))
                .First(d => d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday
                    && d > picker.MinimumDate && d <= picker.MaximumDate);
        }

        /// <summary>
        /// The entry gets and loses focus, as when the user taps it and then leaves it.
        /// </summary>
        static void Leave(Entry entry) => HeadlessHost.Run(() =>
        {
            ((IElementController)entry).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            ((IElementController)entry).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        });

        /// <summary>
        /// Sunday is 0, so Sunday gives +8 and Saturday +2; the result is always 2 to 8 days ahead,
        /// and NextMonday.AddDays(-1) is always a future Sunday.
        /// </summary>
        static DateTime NextMonday => DateTime.Today.AddDays(8 - (int)DateTime.Today.DayOfWeek);

        [Fact]
        public void ApplyLeaveSendsTheRequestAndTheBalanceDrops()
        {
            LogIn("alice", "alice123");
            // A balance call the server fails leaves the menu item ready for another tap.
            StartServer(seed => seed.Replace("\"Balance\": 4 }", "\"Balance\": 4 }, null"));
            Menu("Apply leave");
            // The failed load leaves the user on the dashboard.
            Assert.IsType<WelcomePageView>(Page);
            StartServer();
            Menu("Apply leave");

            Assert.IsType<ApplyLeaveView>(Page);
            Assert.Equal(new[] { "Casual Leave", "Earned Leave", "Sick Leave" }, Find<Picker>(p => p.Title == "Select Leave Type").Items);
            // Leave types come back in alphabetical order, with Earned Leave at a balance of 10
            // before any request.
            Assert.Equal("10", Balance("Earned Leave"));
            var day = WorkDayNearToday();
            Click("APPLY");
            Assert.Equal("Leave application: Please select the leave type", Last);
            Pick("Select Leave Type", "Earned Leave");
            // An end date before the start date is reported as soon as it is picked, and APPLY
            // repeats the same alert.
            Dates(day, day.AddDays(-1));
            Assert.Equal("Leave application: Leave end date should be greater than or equal to the leave start date", Last);
            Click("APPLY");
            Assert.Equal("Leave application: Leave end date should be greater than or equal to the leave start date", Last);
            Dates(day, day);
            Click("APPLY");
            Assert.Equal("Leave application: Please enter comments", Last);
            // Clearing the start-time picker, whose title reads 9AM, shows that a missing start
            // time is checked after the comments.
            HeadlessHost.Run(() => Find<Picker>(p => p.Title == "9AM").SelectedIndex = -1);
            Click("APPLY");
            Assert.Equal("Leave application: Please select the start time", Last);
            Pick("9AM", "1PM");
            HeadlessHost.Run(() => Find<Picker>(p => p.Title == "6PM").SelectedIndex = -1);
            Click("APPLY");
            Assert.Equal("Leave application: Please select the end time", Last);
            // With 1PM to 6PM on a single day, the request takes half a day: 10 becomes 9.5 once
            // the page is opened again.
            Pick("6PM", "6PM");
            Type(Find<Editor>(), "Bank work");
            Click("APPLY");

            Assert.IsType<WelcomePageView>(Page);
            Menu("Apply leave");
            // ToString uses the current culture, so the expected text has the same decimal
            // separator as the page.
            Assert.Equal(9.5.ToString(), Balance("Earned Leave"));

            // A leave type listed twice cannot be told apart, and the user is told so.
            StartServer(seed => seed.Replace("\"Balance\": 4 }", "\"Balance\": 4 }, { \"Type\": \"Sick Leave\", \"Id\": 9, \"Balance\": 1 }"));
            // Going back and opening the page again makes it load the leave types from the
            // restarted server.
            Back();
            Menu("Apply leave");
            Pick("Select Leave Type", "Sick Leave");
            Type(Find<Editor>(), "Fever");
            Click("APPLY");
            Assert.Equal("Leave request: Leave has not been applied,Please try again", Last);
        }

        [Fact]
        public void ApplyLeaveShortOfBalanceAsksTheServersQuestionNoKeepsTheFormYesApplies()
        {
            LogIn("bob", "bob123", "Beta Works");
            Menu("Apply leave");

            // Bob's company has its own leave types, different from those of the Alpha Systems
            // users.
            Assert.Equal(new[] { "Annual Leave", "Sick Leave" }, Find<Picker>(p => p.Title == "Select Leave Type").Items);
            Pick("Select Leave Type", "Annual Leave");
            Dates(NextMonday, NextMonday.AddDays(2));
            Type(Find<Editor>(), "Family visit");
            // The queued No answers the question the server's reply raises; the form stays open
            // and the balance stays at 1.
            HeadlessHost.Answers.Enqueue("No");
            Click("APPLY");
            // The alert is the title, then two spaces, then the server's text and one more space.
            Assert.Equal("Leave request:  " + Server.Leaves.Lop + " ", Last);
            Assert.IsType<ApplyLeaveView>(Page);
            Assert.Equal("1", Balance("Annual Leave"));

            // This time no No is queued, and the request is sent: the page goes back to the
            // dashboard and the balance drops from 1 to 0.
            Click("APPLY");
            Assert.IsType<WelcomePageView>(Page);
            Menu("Apply leave");
            Assert.Equal("0", Balance("Annual Leave"));
        }

        [Fact]
        public void ApplyHourlyLeaveSendsTheHoursOfTheWorkingDays()
        {
            LogIn("carol", "carol123");
            Menu("Apply leave");

            // Carol's login opens the hourly form, whose alerts carry the title Message.
            Assert.IsType<ApplyPartialLeaveView>(Page);
            Click("APPLY");
            Assert.Equal("Message: Please select the leave type", Last);
            Pick("Select Leave Type", "Vacation");
            Assert.Equal("40", Balance("Vacation"));
            Pick("Select Leave Type", "Personal");
            // Sunday as the start and the Saturday before it as the end trips the same date-order
            // check as the daily form.
            Dates(NextMonday.AddDays(-1), NextMonday.AddDays(-2));
            Assert.Equal("Leave application: Leave end date should be greater than or equal to the leave start date", Last);
            Dates(NextMonday.AddDays(-1), NextMonday.AddDays(1));
            Click("APPLY");
            Assert.Equal("Message: Leave hours data has not been entered", Last);

            // A row's labels: holiday flag, work hours, date, day.
            List<string> RowLabels() => Rows(c => string.Join("/", c.View.Descendants().OfType<Label>().Select(l => l.Text)));
            // Sunday comes back with a holiday flag of 2 and 0 work hours; the two weekdays have 8
            // hours each.
            Assert.Equal(new[] { "2/0/{0:yyyy-MM-dd}/Sunday", "0/8/{1:yyyy-MM-dd}/Monday", "0/8/{2:yyyy-MM-dd}/Tuesday" }
                .Select(r => string.Format(r, NextMonday.AddDays(-1), NextMonday, NextMonday.AddDays(1))), RowLabels());
            // A start date moved onto the end date loads that one day.
            HeadlessHost.Run(() => Find<DatePicker>().Date = NextMonday.AddDays(1));
            Assert.Equal(new[] { string.Format("0/8/{0:yyyy-MM-dd}/Tuesday", NextMonday.AddDays(1)) }, RowLabels());
            // Days that can't be loaded say so, and the days shown can't be applied for.
            StopServer();
            // A load that fails because the server is down must not leave the loading indicator
            // shown.
            Assert.False(LoadingLeftShown(() => Dates(NextMonday, NextMonday)));
            Assert.Equal("Message: Sorry, no Internet connectivity detected. Please reconnect and try again", Last);
            // The rows can't be applied for after a failed load, so APPLY is disabled until a
            // later load works.
            Assert.False(Find<Button>(b => b.Text == "APPLY").IsEnabled);
            StartServer();
            Dates(NextMonday.AddDays(-1), NextMonday.AddDays(1));
            // Reads the row again on each call; row 1 is Monday and row 2 Tuesday while Sunday to
            // Tuesday is shown.
            Entry Hours(int row) => HeadlessHost.Main.Invoke(() => Rows(c => c)[row].View.Descendants().OfType<Entry>().First());
            // Each bad value is reported as it is typed and cleared: 9 is above the 8 work hours,
            // 1.3 isn't a multiple of 0.25, 1.125 has three decimals, and x isn't a number.
            foreach (var (text, alert) in new[] { ("9", "Please enter hours less than or equal to Work Hours"), ("1.3", "Please enter data in multiples of 0.25."),
                ("1.125", "Upto 2 Decimal values allowed."), ("x", "Please enter valid hours..") })
            {
                Type(Hours(1), text);
                Assert.Equal("Message: " + alert, Last);
                Assert.Equal("", Hours(1).Text);
            }
            // A rejected value, also one checked only when the field is left, takes back the day's hours.
            foreach (var (text, leave) in new[] { ("1.3", false), (".", false), ("1.2", true) })
            {
                // Typing 4 first gives the day valid hours, so the APPLY alert after the bad value
                // proves those 4 hours were taken back as well.
                Type(Hours(2), "4");
                Type(Hours(2), text);
                if (leave)
                    Leave(Hours(2));
                Assert.Equal("", Hours(2).Text);
                Click("APPLY");
                Assert.Equal("Message: Leave hours data has not been entered", Last);
            }
            // Monday's 2.5 plus Tuesday's 4 gives the 6.5 hours the cancel page shows for this
            // request.
            Type(Hours(1), "2.5");
            Type(Hours(2), "4");
            Click("APPLY");
            Assert.Equal("Message: Please enter the reason", Last);
            Type(Find<Editor>(), "Doctor");
            Click("APPLY");

            Assert.IsType<WelcomePageView>(Page);
            Menu("Cancel leave");
            Assert.Contains("Hours : " + 6.5, Shown);

            // A second request over a booked day leaves that day as it was.
            Toolbar("Dashboard.png");
            Menu("Apply leave");
            Pick("Select Leave Type", "Personal");
            Dates(NextMonday, NextMonday.AddDays(2));
            // The booked days show their hours locked; the free day keeps its entry.
            var locked = Rows(c => c.View.Descendants().OfType<Entry>().Any() ? "entry" : "locked " + c.View.Descendants().OfType<Label>().Last().Text);
            Assert.Equal(new[] { "locked 2.5", "locked 4", "entry" }, locked);
            // Row 2 is now Wednesday, the one free day of Monday to Wednesday.
            Type(Hours(2), "3");
            Type(Find<Editor>(), "Doctor again");
            Click("APPLY");
            Menu("Cancel leave");
            // The first request still shows 6.5 and the new one only Wednesday's 3, so the booked
            // days weren't sent again.
            Assert.Contains("Hours : " + 6.5, Shown);
            Assert.Contains("Hours : " + 3, Shown);
        }

        [Fact]
        public void ApplyLeaveWithNoLeaveTypesSaysTheyAreNotAssigned()
        {
            // Removing Carol's two leave types leaves her with none; the server is changed before
            // login so the first load already sees it.
            StartServer(seed => seed.Replace("{ \"Type\": \"Vacation\", \"Id\": 6, \"Balance\": 40 },", "")
                .Replace("{ \"Type\": \"Personal\", \"Id\": 7, \"Balance\": 16 }", ""));
            LogIn("carol", "carol123");
            Menu("Apply leave");

            // With no leave types, the page isn't opened and the user stays on the dashboard.
            Assert.Equal("Apply Leave: The leaves have not been assigned to you.Please contact admin.", Last);
            Assert.IsType<WelcomePageView>(Page);
        }

        [Fact]
        public void CancelLeaveAsksForAReasonAndConfirmationThenRestoresTheBalance()
        {
            LogIn("alice", "alice123");
            Menu("Cancel leave");

            Assert.IsType<CancelLeaveView>(Page);
            Assert.Contains("Leave type : Casual Leave", Shown);
            Click("CANCEL LEAVE");
            Assert.Equal("Cancel Leave request: Please enter the reason for leave cancellation.", Last);
            Type(Find<Editor>(), "Plans changed");
            // The queued No answers the confirmation, so nothing is sent and the page stays.
            HeadlessHost.Answers.Enqueue("No");
            Click("CANCEL LEAVE");
            Assert.Equal("Cancel Leave request: Are you sure you want to cancel the leave request?", Last);
            Assert.IsType<CancelLeaveView>(Page);
            // A request the server no longer holds is refused, and the app says so.
            StartServer(seed => seed.Replace("\"TransactionID\": 501", "\"TransactionID\": 502"));
            Click("CANCEL LEAVE");
            Assert.Equal("Cancel Leave request: Failed to cancel the leave request", Last);
            Assert.IsType<CancelLeaveView>(Page);
            StartServer();
            Click("CANCEL LEAVE");

            Assert.IsType<WelcomePageView>(Page);
            Menu("Cancel leave");
            // Once the only pending leave is cancelled, the menu item stays on the dashboard with
            // this alert.
            Assert.Equal("Cancel Leave request: There are no pending leaves to cancel", Last);
            Assert.IsType<WelcomePageView>(Page);
            Menu("Apply leave");
            // The cancelled day goes back onto Casual Leave, which now reads 8.
            Assert.Equal("8", Balance("Casual Leave"));
        }

        [Fact]
        public void DashboardImageAndBackGoBackToTheDashboard()
        {
            // Checks both ways back to the dashboard: the toolbar's dashboard image and the back
            // button.
            void ToDashboardAndBack(string item)
            {
                Menu(item);
                Assert.IsNotType<WelcomePageView>(Page);
                Toolbar("Dashboard.png");
                Assert.IsType<WelcomePageView>(Page);
                Menu(item);
                Assert.IsNotType<WelcomePageView>(Page);
                Back();
                Assert.IsType<WelcomePageView>(Page);
            }

            // Carol logs in without remember-me, so the next LogIn, which starts the app again,
            // finds the login page for Alice.
            LogIn("carol", "carol123", remember: false);
            ToDashboardAndBack("Apply leave");
            LogIn("alice", "alice123");
            ToDashboardAndBack("Apply leave");
            ToDashboardAndBack("Cancel leave");
        }
    }
}
