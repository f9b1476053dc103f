/*
 * Drives the dashboard calendar, the week strip of TimeSheetPageView, the customer list and
 * LogPlanView through the headless host. Helpers find views by layout: strip cells are three-label
 * stacks, log rows are entries inside grids beside a day label, and tappable parts are reached by
 * climbing from a label to the nearest view with a gesture. Expected values are built from today's
 * date by WeekOf and RowsOf, so no dates are fixed in the tests. Tests that need the server to
 * fail restart it with StartServer(FreezeUnreadable), then call StartServer() to bring back its
 * usual data.
 */
using System;
using System.Globalization;
using System.Linq;
using ESAnywhere.Controls;
using ESAnywhere.Host;
using ESAnywhere.Views;
using Xamarin.Forms;
using Xunit;

namespace ESAnywhere.Tests
{
    /// <summary>
    /// The timesheet jobs from the dashboard: the menu, a day's week, browsing weeks, customers
    /// and their tasks, recent tasks, logging hours, and the way back. Dates follow the seed:
    /// week 0 is the Sunday-Saturday week holding today; alice's week -2 is approved and Globex is
    /// frozen for the current month.
    /// </summary>
    public class TimesheetTests : AppTest
    {
        /// <summary>
        /// Read once, so every helper and test works from the same date.
        /// </summary>
        static readonly DateTime Today = DateTime.Today;

        /// <summary>
        /// Day 1 of the month two months back: today in month M gives the first of month M-2, and
        /// the arrow test expects the earliest reachable week to hold it.
        /// </summary>
        static readonly DateTime FirstShown = new DateTime(Today.Year, Today.Month, 1).AddMonths(-2);

        /// <summary>
        /// Sunday of the week offset from today's; with today a Wednesday, week -1 gives the Sunday
        /// ten days earlier.
        /// </summary>
        static DateTime Sunday(int week) => Today.AddDays(7 * week - (int)Today.DayOfWeek);

        /// <summary>
        /// Monday of the Monday-Sunday week holding day: (DayOfWeek + 6) % 7 counts days since
        /// Monday, so a Sunday steps back 6 and a Wednesday back 2. LogPlanView rows start on this
        /// Monday, while the strip starts on Sunday.
        /// </summary>
        static DateTime Monday(DateTime day) => day.AddDays(-(((int)day.DayOfWeek + 6) % 7));

        /// <summary>
        /// Month name, hyphen and four-digit year in upper case, as the timesheet page's month
        /// label shows them.
        /// </summary>
        static string Month(DateTime day) => day.ToString("MMMM-yyyy", new CultureInfo("en-US")).ToUpper();

        /// <summary>
        /// Logs alice in and taps a day on the dashboard calendar, going back months as needed.
        /// </summary>
        static void OpenDay(DateTime day, bool logIn = true)
        {
            if (logIn)
                LogIn("alice", "alice123");
            HeadlessHost.Run(() =>
            {
                // Single throws unless the page holds exactly one CalendarView.
                var calendar = Page.Descendants().OfType<CalendarView>().Single();
                var buttons = calendar.Descendants().OfType<Button>();
                // Whole months from day's month up to today's, counted down in "<" clicks; a day
                // in the current month needs none, and a later month gives no clicks at all.
                for (int i = Today.Year * 12 + Today.Month - day.Year * 12 - day.Month; i > 0; i--)
                    buttons.First(b => b.Text == "<").SendClicked();
                buttons.First(b => b.Text == day.Day.ToString() && b.IsEnabled).SendClicked();
            });
        }

        /// <summary>
        /// The day cells of TimeSheetPageView's week strip as "day WEEKDAY hours"; the cells of a
        /// moved week are laid over the old ones, so the last seven are the ones seen.
        /// </summary>
        static string[] Week() => HeadlessHost.Main.Invoke(() => Page.Descendants().OfType<Grid>().First().Children
            .OfType<StackLayout>().Where(s => s.Children.Count == 3 && s.Children.All(c => c is Label)).TakeLast(7)
            .Select(s => string.Join(" ", s.Children.Cast<Label>().Select(l => l.Text))).ToArray());

        /// <summary>
        /// Expected strip cells from that Sunday on; hours are indexed by DayOfWeek, so they run
        /// Sunday to Saturday, and with no hours given every cell ends in 0.
        /// </summary>
        static string[] WeekOf(DateTime sunday, params double[] hours) => Enumerable.Range(0, 7).Select(i => sunday.AddDays(i))
            .Select(d => d.Day + " " + d.DayOfWeek.ToString().Substring(0, 3).ToUpper() + " " + (hours.Length > 0 ? hours[(int)d.DayOfWeek] : 0)).ToArray();

        /// <summary>
        /// True when any image on the page uses that file, which tells whether an arrow is present.
        /// </summary>
        static bool Shows(string image) =>
            HeadlessHost.Main.Invoke(() => Page.Descendants().OfType<Image>().Any(i => (i.Source as FileImageSource)?.File == image));

        /// <summary>
        /// Taps the nearest view holding a tap gesture around the label with this text.
        /// </summary>
        static void TapText(Func<string, bool> text)
        {
            Tap(HeadlessHost.Main.Invoke(() =>
            {
                Element e = Page.Descendants().OfType<Label>().First(l => l.Text != null && text(l.Text));
                // Climbs the parents until a View with at least one gesture recognizer is found.
                while (!(e is View v && v.GestureRecognizers.Count > 0))
                    e = e.Parent;
                return (View)e;
            }));
        }

        static void TapText(string text) => TapText(t => t == text);

        /// <summary>
        /// The recent-tasks button carries the selected date as dd-MM-yyyy; a task is then picked
        /// by the label that ends in "/" and its name.
        /// </summary>
        static void RecentTask(DateTime selected, string task)
        {
            Click("Recent tasks as of: " + selected.ToString("dd-MM-yyyy"));
            TapText(t => t.EndsWith("/" + task));
        }

        /// <summary>
        /// LogPlanView's rows as "day hours comment"; Hours and Comments are their entries.
        /// </summary>
        static string[] Rows() => HeadlessHost.Main.Invoke(() => Hours().Select((h, i) =>
            ((Label)((Grid)h.Parent).Children[0]).Text + " " + h.Text + " " + Comments()[i].Text).ToArray());

        /// <summary>
        /// Expected log rows from Monday, each given row being "hours comment"; days not given
        /// become "0 ", i.e. zero hours and an empty comment, so RowsOf(monday, "8 ") gives Monday
        /// 8 and six zero days.
        /// </summary>
        static string[] RowsOf(DateTime monday, params string[] rows) =>
            Enumerable.Range(0, 7).Select(i => monday.AddDays(i).Day + " " + (i < rows.Length ? rows[i] : "0 ")).ToArray();

        /// <summary>
        /// All entries on the page in order; the tests index them with Monday as 0.
        /// </summary>
        static Entry[] Hours() => HeadlessHost.Main.Invoke(() => Page.Descendants().OfType<Entry>().ToArray());

        /// <summary>
        /// Only editors inside a grid are row comments; the zoom popup's editor sits elsewhere and
        /// is left out.
        /// </summary>
        static Editor[] Comments() => HeadlessHost.Main.Invoke(() => Page.Descendants().OfType<Editor>().Where(e => e.Parent is Grid).ToArray());

        /// <summary>
        /// One Zoom.png per row; the row-th one opens that row's comment popup.
        /// </summary>
        static void TapZoom(int row) =>
            Tap(HeadlessHost.Main.Invoke(() => Page.Descendants().OfType<Image>().Where(i => (i.Source as FileImageSource)?.File == "Zoom.png").ElementAt(row)));

        /// <summary>
        /// A seed whose customers' freeze months the server cannot read, so it fails to answer
        /// the customer list and the recent tasks.
        /// </summary>
        static string FreezeUnreadable(string seed) => seed.Replace("\"FrozenMonths\": []", "\"FrozenMonths\": null");

        [Fact]
        public void MenuButtonSlidesTheMenuInBesideTheCalendarAndOutAgain()
        {
            LogIn("alice", "alice123");
            var calendar = Find<CalendarView>();
            var main = HeadlessHost.Main.Invoke(() => (View)((ContentPage)Page).Content);
            // The menu's entries are the first label of each row, read before the menu opens.
            var menu = Rows(c => c.View.Descendants().OfType<Label>().First().Text);

            // Opening slides the main content left (X below 0) and hides the calendar; pressing
            // again restores both.
            Toolbar("menu.png");
            Assert.True(main.X < 0 && !calendar.IsVisible);
            Assert.Equal(new[] { "Apply leave", "Cancel leave", "Logout" }, menu);
            Toolbar("menu.png");
            Assert.True(main.X == 0 && calendar.IsVisible);
            Toolbar("menu.png");
            // With the menu open, tapping the calendar's grandparent closes it too and leaves the
            // calendar enabled.
            Tap(calendar.Parent.Parent as View);
            Assert.True(main.X == 0 && calendar.IsVisible && calendar.IsEnabled);
        }

        [Fact]
        public void PastDateOpensItsSundayToSaturdayWeekWithTheServersHoursAndAFutureDateNothing()
        {
            LogIn("alice", "alice123");
            // OpenDay only moves the calendar back, so tomorrow is tried only while it lies in
            // this month; a future day stays on the dashboard.
            if (Today.AddDays(1).Month == Today.Month)
            {
                OpenDay(Today.AddDays(1), logIn: false);
                Assert.IsType<WelcomePageView>(Page);
            }

            // A Wednesday five weeks back; its week holds fixed hours from the server, with 0 on
            // Sunday and Saturday.
            var wednesday = Sunday(-5).AddDays(3);
            OpenDay(wednesday, logIn: false);

            Assert.IsType<TimeSheetPageView>(Page);
            Assert.Equal(WeekOf(Sunday(-5), 0, 8, 8, 8, 7.5, 8, 0), Week());
            // Label finds the month label; it names the Wednesday's month, since the week may
            // straddle two months.
            Label(Month(wednesday));
        }

        [Fact]
        public void ArrowsBrowseWeeksFromTodaysBackToTheFirstOfTheMonthTwoMonthsBack()
        {
            OpenDay(Today);
            // The strip cannot move past today's week, so it shows no right arrow.
            Assert.False(Shows("RightArrow.png"));
            Tap(Image("LeftArrow.png"));
            Assert.Equal(WeekOf(Sunday(-1), 0, 8, 8, 8, 8, 8, 0), Week());
            Tap(Image("RightArrow.png"));
            Assert.Equal(Sunday(0).Day + " SUN 0", Week()[0]);
            Assert.False(Shows("RightArrow.png"));

            var sunday = Sunday(0);
            // Steps back until the left arrow disappears, checking each week's days and that the
            // right arrow is back.
            while (Shows("LeftArrow.png"))
            {
                Tap(Image("LeftArrow.png"));
                sunday = sunday.AddDays(-7);
                // Hours are cut from both sides: WeekOf with no hours ends in " 0", so two
                // characters go, while shown cells lose everything after their last space.
                Assert.Equal(WeekOf(sunday).Select(d => d.Substring(0, d.Length - 2)), Week().Select(d => d.Substring(0, d.LastIndexOf(' '))));
                Label(Month(sunday.AddDays(3)));
                Assert.True(Shows("RightArrow.png"));
            }
            // The last reachable week is the one holding FirstShown.
            Assert.True(sunday <= FirstShown && FirstShown <= sunday.AddDays(6));
        }

        [Fact]
        public void CustomerListShowsTheFreezeAndOpensActivitiesProjectsAndTasks()
        {
            OpenDay(Today);
            StartServer(FreezeUnreadable);
            // With the freeze months unreadable the list cannot load, so the button stays enabled;
            // StartServer() then brings the data back.
            Assert.False(LoadingLeftShown(() => Click("Select Customer")));
            Assert.True(Find<Button>(b => b.Text == "Select Customer").IsEnabled);
            StartServer();
            Click("Select Customer");
            var list = Find<ListView>();
            var rows = Rows(c => c);
            // Each row is read as its name plus its image file: the frozen customer carries
            // Freezed.png, the others SelectionButtonDisabled.png.
            Assert.Equal(new[] { "Acme Corp SelectionButtonDisabled.png", "Globex Freezed.png", "Initech SelectionButtonDisabled.png" },
                HeadlessHost.Main.Invoke(() => rows.Select(r => r.View.Descendants().OfType<Label>().First().Text + " "
                    + ((FileImageSource)r.View.Descendants().OfType<Image>().First().Source).File).ToArray()));

            // Tapping the frozen row alerts and stays on CustomerPageView; tapping the first row
            // opens the timesheet with that customer.
            ExpectAlert("ES Anywhere: Timesheet for the selected customer is freezed for the month.",
                () => HeadlessHost.Run(() => list.NotifyRowTapped(1, rows[1])));
            Assert.IsType<CustomerPageView>(Page);
            HeadlessHost.Run(() => list.NotifyRowTapped(0, rows[0]));

            Assert.IsType<TimeSheetPageView>(Page);
            Find<Button>(b => b.Text == "Acme Corp");
            // Activities are listed collapsed; tapping one shows its projects, a project its
            // tasks, and a task opens LogPlanView.
            Assert.Contains("  Development\n  Support\n", Shown);
            Assert.DoesNotContain("Acme Portal", Shown);
            TapText("Development");
            Assert.Contains("Acme Portal", Shown);
            TapText("Acme Portal");
            TapText("Portal code review");

            Assert.IsType<LogPlanView>(Page);
            Label("Portal code review");
            // The log rows start on this week's Monday; only the day numbers are compared.
            Assert.Equal(RowsOf(Monday(Today)).Select(r => r.Split(' ')[0]), Rows().Select(r => r.Split(' ')[0]));
        }

        [Fact]
        public void RecentTaskOpensItsWeekOrTellsOfTheFreezeAndNoneSaysSo()
        {
            var monday = Sunday(-1).AddDays(1);
            OpenDay(monday);
            RecentTask(monday, "Portal coding");
            Assert.IsType<LogPlanView>(Page);
            Label("Portal coding");
            // Last week's task has hours on Monday, Tuesday and Friday only.
            Assert.Equal(RowsOf(monday, "8 ", "6 ", "0 ", "0 ", "8 "), Rows());

            Back();
            Toolbar("Dashboard.png");
            OpenDay(Today, logIn: false);
            var recent = "Recent tasks as of: " + Today.ToString("dd-MM-yyyy");
            StartServer(FreezeUnreadable);
            Assert.False(LoadingLeftShown(() => Click(recent)));
            Assert.True(Find<Button>(b => b.Text == recent).IsEnabled);
            StartServer();
            // Audit report belongs to the customer frozen this month, so picking it alerts and
            // stays.
            ExpectAlert("ES Anywhere: Timesheet for the selected customer is freezed for the month.", () => RecentTask(Today, "Audit report"));
            Assert.IsType<TimeSheetPageView>(Page);

            Toolbar("Dashboard.png");
            OpenDay(FirstShown, logIn: false);
            // The first reachable day has no recent tasks.
            ExpectAlert("ES Anywhere: No Recent Tasks", () => Click("Recent tasks as of: " + FirstShown.ToString("dd-MM-yyyy")));

            Toolbar("Dashboard.png");
            OpenDay(monday, logIn: false);
            Click("Recent tasks as of: " + monday.ToString("dd-MM-yyyy"));
            // The server stops between opening the list and tapping a task, so the tap alerts and
            // the page stays.
            StopServer();
            ExpectAlert("ES Anywhere: Sorry, no Internet connectivity detected. Please reconnect and try again", () => TapText(t => t.EndsWith("/Portal coding")));
            Assert.IsType<TimeSheetPageView>(Page);
        }

        [Fact]
        public void SavedHoursReachTheServerAndShowOnTheWeek()
        {
            OpenDay(Today);
            RecentTask(Today, "Portal coding");
            // Today's index in the Monday-based rows; a Wednesday gives 2 and a Sunday 6.
            int today = (int)(Today - Monday(Today)).TotalDays;
            // Only today and the earlier days of the week can be typed in.
            Assert.Equal(Enumerable.Range(0, 7).Select(i => i <= today), Hours().Select(h => h.IsEnabled));

            Type(Hours()[today], "2.5");
            Type(Comments()[today], "Date filters");
            Toolbar("Save.png");

            Assert.IsType<TimeSheetPageView>(Page);
            // The strip is Sunday-based, so today's cell is found by DayOfWeek rather than by the
            // row index.
            Assert.EndsWith(" 2.5", Week()[(int)Today.DayOfWeek]);
            RecentTask(Today, "Portal coding");
            Assert.Equal(Today.Day + " 2.5 Date filters", Rows()[today]);
        }

        [Fact]
        public void HoursChecksSpeakInTurnOnSaveAndOnTheArrows()
        {
            var monday = Sunday(-3).AddDays(1);
            OpenDay(monday);
            RecentTask(monday, "Portal coding");
            // Saving an untouched week alerts and returns to the timesheet with the hours
            // unchanged.
            ExpectAlert("Timesheet: No changes done", () => Toolbar("Save.png"));
            Assert.IsType<TimeSheetPageView>(Page);
            Assert.Equal(WeekOf(Sunday(-3), 0, 8, 8, 8, 8, 8, 0), Week());

            RecentTask(monday, "Portal coding");
            var wednesday = Hours()[2];

            // Each value, typed with a comment, is refused on save with its own message; 0 with a
            // comment asks for hours, and the over-24 check here reads "less than 24".
            foreach (var (hours, alert) in new[]
            {
                ("abc", "Please enter valid hours."),
                ("0", "Please enter hours against the comment"),
                ("25", "Please enter hours less than 24."),
                ("1.125", "Upto 2 Decimal values allowed."),
                ("1.3", "Please enter data in multiples of 0.25.")
            })
            {
                Type(wednesday, hours);
                Type(Comments()[2], "Review");
                ExpectAlert("ES Anywhere: " + alert, () => Toolbar("Save.png"));
            }
            // Leaving by either arrow with 25 typed also alerts, but the two arrows word the limit
            // differently, and the rows stay as typed.
            Type(wednesday, "25");
            ExpectAlert("ES Anywhere: Please enter hours less than or equal to 24.", () => Tap(Image("LeftArrow.png")));
            ExpectAlert("ES Anywhere: Please enter hours less than 24.", () => Tap(Image("RightArrow.png")));
            Assert.Equal(RowsOf(monday, "0 ", "0 ", "25 Review"), Rows());

            // With the row cleared the arrows move: the week before holds 8 and 4.5 on Monday and
            // Tuesday, and coming back shows this week empty.
            Type(wednesday, "0");
            Type(Comments()[2], "");
            Tap(Image("LeftArrow.png"));
            Assert.Equal(RowsOf(monday.AddDays(-7), "8 ", "4.5 "), Rows());
            Tap(Image("RightArrow.png"));
            Assert.Equal(RowsOf(monday), Rows());
        }

        [Fact]
        public void CommentsOpenThroughTheZoomAndStopAtOneHundredCharacters()
        {
            var monday = Sunday(-1).AddDays(1);
            OpenDay(monday);
            RecentTask(monday, "Portal code review");
            Tap(Image("LeftArrow.png"));
            Tap(Image("RightArrow.png"));

            // Zoom on row 1 opens a popup editor outside the grid with that row's comment, and the
            // toolbar is empty while it is open.
            TapZoom(1);
            var popup = HeadlessHost.Main.Invoke(() => Page.Descendants().OfType<Editor>().First(e => !(e.Parent is Grid)));
            Assert.Equal("Pull requests", popup.Text);
            Assert.Empty(HeadlessHost.Main.Invoke(() => Page.ToolbarItems.ToList()));
            // Both 101 and 150 characters alert; DONE then keeps the first 100 and brings back the
            // single toolbar item.
            ExpectAlert("Message: Please enter character less than 100", () => Type(popup, new string('a', 101)));
            ExpectAlert("Message: Please enter character less than 100", () => Type(popup, new string('a', 150)));
            Click("DONE");
            Assert.Equal(new string('a', 100), Comments()[1].Text);
            Assert.Single(HeadlessHost.Main.Invoke(() => Page.ToolbarItems.ToList()));

            // Typing straight into a row's editor alerts the same way and keeps 100 characters.
            ExpectAlert("Message: Please enter character less than 100", () => Type(Comments()[3], new string('b', 150)));
            Assert.Equal(100, Comments()[3].Text.Length);
        }

        [Fact]
        public void DaysOfASubmittedWeekOrAFrozenMonthCantBeTypedIn()
        {
            var monday = Sunday(-2).AddDays(1);
            OpenDay(monday);
            RecentTask(monday, "Portal coding");
            // Week -2 was submitted, so only the last row is open: a Sunday, which belongs to the
            // next Sunday-Saturday week.
            Assert.Equal(new[] { false, false, false, false, false, false, true }, Hours().Select(h => h.IsEnabled));
            TapZoom(0);
            var popup = HeadlessHost.Main.Invoke(() => Page.Descendants().OfType<Editor>().First(e => !(e.Parent is Grid)));
            // A locked row's zoom popup shows its comment but cannot be edited.
            Assert.True(popup.Text == "Profile page" && !popup.IsEnabled);

            Back();
            Toolbar("Dashboard.png");
            // The last day of the previous month, one day before the current month's first.
            var lastMonth = new DateTime(Today.Year, Today.Month, 1).AddDays(-1);
            OpenDay(lastMonth, logIn: false);
            Click("Select Customer");
            // Row 1 is the customer frozen this month; it opens here because the picked day lies
            // in last month.
            HeadlessHost.Run(() => Find<ListView>().NotifyRowTapped(1, Rows(c => c)[1]));
            TapText("Consulting");
            TapText("Globex Audit");
            TapText("Audit report");
            var week = Monday(lastMonth);
            // When that last day is a Sunday, the test moves one week right, to a week lying
            // wholly in the frozen current month, where every day should be locked.
            if (lastMonth.DayOfWeek == DayOfWeek.Sunday)
            {
                Tap(Image("RightArrow.png"));
                week = week.AddDays(7);
            }
            // A day is open only when it is not after lastMonth, i.e. not in the frozen month, and
            // lies outside the submitted week that starts at Sunday(-2).
            Assert.Equal(Enumerable.Range(0, 7).Select(i => week.AddDays(i)).Select(d => d <= lastMonth && (d < Sunday(-2) || d >= Sunday(-1))),
                Hours().Select(h => h.IsEnabled));
        }

        [Fact]
        public void DashboardImageAndBackButtonGoBackToTheDashboard()
        {
            OpenDay(Sunday(-1).AddDays(3));
            Toolbar("Dashboard.png");
            Assert.IsType<WelcomePageView>(Page);

            OpenDay(Today, logIn: false);
            // Back from the customer list returns to the timesheet page, and back again returns to
            // the dashboard, with no alert along the way.
            Click("Select Customer");
            Back();
            Assert.IsType<TimeSheetPageView>(Page);
            Back();
            Assert.IsType<WelcomePageView>(Page);
            Assert.Empty(Alerts);
        }
    }
}
