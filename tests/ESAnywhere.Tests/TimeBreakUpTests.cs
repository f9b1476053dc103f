/*
 * Drives TimeBreakUpPageView end to end through the headless host: each test logs in, walks the
 * dashboard calendar and then the week strip to a past week, acts, and reads back what the user
 * sees. The static helpers find views by their layout rather than by name: strip cells are
 * tappable three-child stacks keyed by day number, day rows are tappable stacks headed by the
 * formatted date, and the floating buttons are told apart by their image file. Reads go through
 * HeadlessHost.Main.Invoke, taps go through HeadlessHost.Run or Tap, and Alerts holds the messages
 * shown so far. Week offsets count back from the week holding today, so the expected dates move
 * with the day the tests run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ESAnywhere.Core.Device;
using ESAnywhere.Core.IOC;
using ESAnywhere.Host;
using ESAnywhere.Views;
using FAB.Forms;
using Xamarin.Forms;
using Xunit;
using static ESAnywhere.Consumer.WeeksDataRetrieve;

namespace ESAnywhere.Tests
{
    /// <summary>
    /// A week's time breakup from a day of the week strip: its entries, editing and deleting
    /// them, submitting, recalling and resubmitting the week, and its approval trail.
    /// </summary>
    public class TimeBreakUpTests : AppTest
    {
        /// <summary>
        /// Alert texts as Alerts records them, title then colon then message; Freezed and
        /// SubmitFailed are each checked in more than one test.
        /// </summary>
        const string Recalled = "Recall: Your timesheet has been recalled,you can edit and resubmit for approval";
        const string Freezed = "Message: Sorry,timesheet is freezed";
        const string SubmitFailed = "Message: Sorry, Timesheet submit failed!";

        /// <summary>
        /// A day of a Sunday-Saturday week: week 0 holds today; dayOfWeek 0 is Sunday.
        /// </summary>
        static DateTime Day(int week, int dayOfWeek) => DateTime.Today.AddDays(7 * week - (int)DateTime.Today.DayOfWeek + dayOfWeek);

        /// <summary>
        /// The day-row title: day name, two-digit day, abbreviated month and four-digit year; the
        /// en-US culture keeps the names English whatever the machine's culture.
        /// </summary>
        static string Header(DateTime day) => day.ToString("dddd, dd-MMM-yyyy", new CultureInfo("en-US"));

        /// <summary>
        /// From the dashboard: taps the week's Monday on the calendar, then on the week strip.
        /// </summary>
        static void ShowWeek(int week)
        {
            // Works from the week's Monday, so the tapped date always lies inside the wanted week.
            var day = Day(week, 1);
            // Whole calendar months between today and that Monday; today in March with the Monday
            // in January gives 2, so "<" is clicked twice, which puts a calendar starting on
            // today's month onto the Monday's month.
            var months = DateTime.Today.Year * 12 + DateTime.Today.Month - (day.Year * 12 + day.Month);
            HeadlessHost.Run(() =>
            {
                var calendar = Page.Descendants().OfType<Controls.CalendarView>().First();
                for (int i = 0; i < months; i++)
                    calendar.Descendants().OfType<Button>().First(b => b.Text == "<").SendClicked();
                // Among the buttons showing that day number, the first enabled one is clicked, so
                // disabled buttons with the same number are passed over.
                calendar.Descendants().OfType<Button>().First(b => b.Text == day.Day.ToString() && b.IsEnabled).SendClicked();
            });
            // The calendar tap opens TimeSheetPageView; tapping the Monday's strip cell then opens
            // the breakup, or alerts and stays when the week has no entries.
            Tap(StripDay(day));
        }

        /// <summary>
        /// A strip cell is a tappable stack of exactly three children whose first label is the day
        /// number; its third child holds the day's hours, which StripHours reads.
        /// </summary>
        static StackLayout StripDay(DateTime day) =>
            Find<StackLayout>(s => s.GestureRecognizers.Count > 0 && s.Children.Count == 3 && (s.Children[0] as Label)?.Text == day.Day.ToString());

        /// <summary>
        /// Returns the hours as the strip shows them, e.g. "7.5", or "0" for a day with no entries.
        /// </summary>
        static string StripHours(DateTime day) => HeadlessHost.Main.Invoke(() => ((Label)StripDay(day).Children[2]).Text);

        /// <summary>
        /// A day row is a tappable stack whose first child is a label reading Header(day); tapping
        /// it toggles that one day's entries.
        /// </summary>
        static StackLayout DayRow(DateTime day) =>
            Find<StackLayout>(s => s.GestureRecognizers.Count > 0 && (s.Children.FirstOrDefault() as Label)?.Text == Header(day));

        /// <summary>
        /// The label texts the user can see: those with no hidden layout around them.
        /// </summary>
        static List<string> Seen() => HeadlessHost.Main.Invoke(() => Page.Descendants().OfType<Label>()
            .Where(l => !string.IsNullOrEmpty(l.Text) && Visible(l)).Select(l => l.Text).ToList());

        /// <summary>
        /// Walks up the parent chain: a label inside any VisualElement whose IsVisible is false
        /// counts as hidden even when its own IsVisible is true, and reaching the root with nothing
        /// hidden returns true.
        /// </summary>
        static bool Visible(Element element)
        {
            for (; element != null; element = element.Parent)
                if (element is VisualElement visual && !visual.IsVisible)
                    return false;
            return true;
        }

        /// <summary>
        /// The floating buttons carry no text, so their image file is what tells them apart; a
        /// button whose Source is not a FileImageSource makes the cast throw.
        /// </summary>
        static FloatingActionButton Fab(string icon) => Find<FloatingActionButton>(b => ((FileImageSource)b.Source).File == icon);

        static void Press(string icon) => HeadlessHost.Run(() => Fab(icon).SendClicked());

        /// <summary>
        /// Whether Submit, Recall and History are enabled.
        /// </summary>
        static bool[] Fabs() => new[] { "Submit.png", "Recall.png", "History.png" }.Select(i => HeadlessHost.Main.Invoke(() => Fab(i).IsEnabled)).ToArray();

        /// <summary>
        /// Taps the parent of the first edit.png image, since that parent holds the tap gesture;
        /// the tests expand the entries before calling this.
        /// </summary>
        static void EditFirstEntry() => Tap((View)Image("edit.png").Parent);

        [Fact]
        public void BreakupShowsTheWeeksEntriesAndOpensAllDaysOrOneDay()
        {
            // The previous week has entries on weekdays; collapsed, each day row shows only its
            // header and total, so the label right after Monday's header is its hours.
            LogIn("alice", "alice123");
            ShowWeek(-1);

            var seen = Seen();
            Assert.IsType<TimeBreakUpPageView>(Page);
            Assert.Equal("Expand All", seen[0]);
            Assert.Equal("8.00", seen[seen.IndexOf(Header(Day(-1, 1))) + 1]);
            Assert.All(Enumerable.Range(1, 5), d => Assert.Contains(Header(Day(-1, d)), seen));
            Assert.DoesNotContain("Portal code review", seen);
            // On a week not yet submitted, only Submit is enabled.
            Assert.Equal(new[] { true, false, false }, Fabs());

            // Expanding shows each entry's customer, activity, project, task and hours for every
            // day.
            Tap(Label("Expand All"));
            seen = Seen();
            Assert.Contains("Collapse All", seen);
            Assert.True(new[] { "Acme Corp", "Development", "Acme Portal", "Portal code review", "2 hrs" }.All(seen.Contains));
            Assert.True(new[] { "Support", "Acme Helpdesk", "Ticket triage", "2.5 hrs" }.All(seen.Contains));

            // Tapping one day row hides that day's entries only, so the other day stays open; a
            // second tap shows them again.
            Tap(DayRow(Day(-1, 2)));
            Assert.DoesNotContain("Portal code review", Seen());
            Assert.Contains("Ticket triage", Seen());
            Tap(DayRow(Day(-1, 2)));
            Assert.Contains("Portal code review", Seen());

            Tap(Label("Collapse All"));
            Assert.DoesNotContain("Ticket triage", Seen());
            Assert.Contains("Expand All", Seen());

            // With the server down the day says so and opens again once it is back.
            Back();
            // With the server stopped, tapping the strip cell alerts and leaves no breakup page;
            // after StartServer the same tap opens it again.
            StopServer();
            Tap(StripDay(Day(-1, 1)));
            Assert.Equal("ES Anywhere: Sorry, no Internet connectivity detected. Please reconnect and try again", Alerts.Last());
            StartServer();
            Tap(StripDay(Day(-1, 1)));
            Assert.IsType<TimeBreakUpPageView>(Page);
        }

        [Fact]
        public void WeekWithoutEntriesSaysNoRecordsFoundAndGoesBack()
        {
            LogIn("alice", "alice123");
            // Six weeks back holds no entries for this user, so the app alerts once and ends on
            // the timesheet page.
            ShowWeek(-6);

            Assert.Equal(new[] { "ES Anywhere: No records found" }, Alerts);
            Assert.IsType<TimeSheetPageView>(Page);
        }

        [Fact]
        public void EditingAnEntryChecksTheHoursAndUpdatesTheEntryAndTheWeek()
        {
            LogIn("alice", "alice123");
            ShowWeek(-1);
            Tap(Label("Expand All"));
            // The edit panel, titled with the task, shows the entry's hours as "8" and, for this
            // week, no approver comment line.
            EditFirstEntry();

            Assert.Contains("EDIT Portal coding", Seen());
            Assert.DoesNotContain(Seen(), t => t.StartsWith("Approver Comments"));
            Assert.Equal("8", Find<Entry>().Text);
            // Clear.png closes the panel without saving, and the edit icon opens it again.
            Tap(Image("Clear.png"));
            Assert.DoesNotContain("EDIT Portal coding", Seen());
            EditFirstEntry();
            Assert.Contains("EDIT Portal coding", Seen());
            // Hours left as they were are refused with a no-changes alert.
            Click("UPDATE");
            Assert.Equal("Edit entry: No changes done.", Alerts.Last());
            // The checks speak in turn: not a number, over 24, more than two decimals, then not a
            // multiple of 0.25; 7.3 passes the first three checks but fails the last.
            foreach (var (hours, message) in new[] { ("abc", "Please enter valid hours."), ("25", "Please enter hours less than or equal to 24."),
                ("7.333", "Upto 2 Decimal values allowed."), ("7.3", "Please enter data in multiples of 0.25.") })
            {
                Type(Find<Entry>(), hours);
                Click("UPDATE");
                Assert.Equal("Message: " + message, Alerts.Last());
            }

            // 7.5 is a multiple of 0.25, so the update goes through: the panel closes, Monday's
            // total reads 7.50, the entry reads 7.5 hrs and the strip reads 7.5.
            Type(Find<Entry>(), "7.5");
            Click("UPDATE");
            var seen = Seen();
            Assert.DoesNotContain("EDIT Portal coding", seen);
            Assert.Equal("7.50", seen[seen.IndexOf(Header(Day(-1, 1))) + 1]);
            Assert.Contains("7.5 hrs", seen);
            Back();
            Assert.Equal("7.5", StripHours(Day(-1, 1)));

            // Two weeks back is frozen, so editing alerts and no edit panel opens.
            Back();
            ShowWeek(-2);
            Tap(Label("Expand All"));
            EditFirstEntry();
            Assert.Equal(Freezed, Alerts.Last());
            Assert.DoesNotContain(Seen(), t => t.StartsWith("EDIT"));
        }

        [Fact]
        public void EditingAnEntryOfARejectedWeekShowsTheApproversComment()
        {
            LogIn("bob", "bob123", "Beta Works");
            ShowWeek(-4);
            // Keeps the first breakup page; after going back and reopening the day, editing on the
            // new page must not open a panel on the kept one.
            var left = Page;
            Back();
            Tap(StripDay(Day(-4, 1)));
            Tap(Label("Expand All"));
            EditFirstEntry();

            Assert.Contains("Approver Comments : Hours missing on Friday", Seen());
            Assert.DoesNotContain(HeadlessHost.Main.Invoke(() => left.Descendants().OfType<Label>().Select(l => l.Text).ToList()), t => t?.StartsWith("EDIT") == true);
        }

        [Fact]
        public void DeletingAnEntryAsksFirstAndRemovesItOnYes()
        {
            LogIn("alice", "alice123");
            ShowWeek(-1);
            Tap(Label("Expand All"));
            EditFirstEntry();

            // The queued "No" answers the confirmation, so the first delete keeps the entry; the
            // second click, with the queue empty, deletes it, as the two recorded alerts and
            // Monday's missing header show.
            HeadlessHost.Answers.Enqueue("No");
            Click("DELETE");
            Assert.Equal("Delete entry: Are you sure, you want to delete?", Alerts.Last());
            Assert.Contains(Header(Day(-1, 1)), Seen());

            Click("DELETE");
            Assert.Equal(2, Alerts.Length);
            // Monday's only entry is gone, so its header disappears and its strip cell reads 0,
            // while Tuesday keeps 8.
            Assert.DoesNotContain(Header(Day(-1, 1)), Seen());
            Assert.Contains(Header(Day(-1, 2)), Seen());
            Back();
            Assert.Equal("0", StripHours(Day(-1, 1)));
            Assert.Equal("8", StripHours(Day(-1, 2)));
        }

        [Fact]
        public void SubmittingAWeekMakesItPendingAndGoesBack()
        {
            LogIn("alice", "alice123");
            ShowWeek(-1);

            // Submit returns to the timesheet page without any alert.
            Press("Submit.png");
            Assert.IsType<TimeSheetPageView>(Page);
            Assert.Empty(Alerts);

            Tap(StripDay(Day(-1, 3)));
            // Reopened, the now pending week enables only Recall and History, and editing is
            // refused as frozen.
            Assert.Equal(new[] { false, true, true }, Fabs());
            Tap(Label("Expand All"));
            EditFirstEntry();
            Assert.Equal(Freezed, Alerts.Last());

            // Submit is disabled on a pending week; this is what its tap runs when the week was
            // submitted after the page opened.
            Assert.False(LoadingLeftShown(() => HeadlessHost.Run(() => Fab("Submit.png").Command.Execute(null))));
            // The failed submit alerts, and LoadingLeftShown must be false after it.
            Assert.Equal(SubmitFailed, Alerts.Last());
        }

        [Fact]
        public void RecallingAPendingWeekSaysItIsRecalledAndGoesBack()
        {
            LogIn("bob", "bob123", "Beta Works");
            ShowWeek(-3);
            // This user's week three back is pending, so Submit is off and Recall on.
            Assert.Equal(new[] { false, true, true }, Fabs());

            Press("Recall.png");
            Assert.Equal(new[] { Recalled }, Alerts);
            Assert.IsType<TimeSheetPageView>(Page);

            Tap(StripDay(Day(-3, 2)));
            // After the recall the week can be submitted again: Submit on, Recall off.
            Assert.Equal(new[] { true, false, true }, Fabs());
        }

        [Fact]
        public void ResubmittingARecalledWeekAsksForTheReason()
        {
            LogIn("bob", "bob123", "Beta Works");
            ShowWeek(-3);
            Press("Recall.png");
            Tap(StripDay(Day(-3, 1)));

            // A recalled week asks for a reason before it is resubmitted; DONE with an empty
            // editor is refused and the page stays.
            Press("Submit.png");
            Assert.Contains("ENTER COMMENTS", Seen());
            Click("DONE");
            Assert.Equal("Message: Please enter the reason for re-submitting the time sheet.", Alerts.Last());
            Assert.IsType<TimeBreakUpPageView>(Page);
            // Typing 150 characters alerts as soon as they are typed, before DONE is pressed.
            ExpectAlert("Message: Please enter character less than 100", () => Type(Find<Editor>(), new string('a', 150)));

            // With a reason given, the week goes back to pending: Submit off, Recall and History
            // on.
            Type(Find<Editor>(), "Hours corrected");
            Click("DONE");
            Assert.IsType<TimeSheetPageView>(Page);
            Tap(StripDay(Day(-3, 1)));
            Assert.Equal(new[] { false, true, true }, Fabs());

            // The restarted server holds the seed's pending week, as if resubmitted after the
            // page opened, so it refuses the resubmit.
            Press("Recall.png");
            Tap(StripDay(Day(-3, 1)));
            StartServer();
            Press("Submit.png");
            Type(Find<Editor>(), "Hours corrected");
            Assert.False(LoadingLeftShown(() => Click("DONE")));
            Assert.Equal(SubmitFailed, Alerts.Last());
        }

        [Fact]
        public void HistoryListsTheWeeksSubmissionAndApprovalWithDatesAndComments()
        {
            LogIn("alice", "alice123");
            ShowWeek(-2);
            // An approved week enables only History.
            Assert.Equal(new[] { false, false, true }, Fabs());

            Press("History.png");

            var seen = Seen();
            // The trail heading must be seen before its rows are read.
            var at = seen.IndexOf("APPROVAL TRAIL");
            Assert.True(at >= 0);
            // Each trail row reads day number, weekday, time and action; starting three labels
            // before SUBMITTED lines up both rows, whose dates fall in the week after the one
            // shown.
            var rows = new[] { Day(-1, 1).ToString("dd"), "MON", "09:30", "SUBMITTED", Day(-1, 2).ToString("dd"), "TUE", "11:15", "APPROVED" };
            Assert.Equal(rows, seen.Skip(seen.IndexOf("SUBMITTED") - 3).Take(8));
            Assert.Contains("All tasks done", seen);
            Assert.Contains("Approved", seen);
        }

        [Fact]
        public void RecallOfAnApprovedOrRejectedWeekSaysSoAndOfAWeekNotSubmittedSaysNothing()
        {
            LogIn("alice", "alice123", remember: false);
            // Recall is disabled on an approved week; this is what its tap runs when the week was
            // approved after the page opened.
            ShowWeek(-2);
            HeadlessHost.Run(() => Fab("Recall.png").Command.Execute(null));
            Assert.Equal(new[] { "Recall: Your timesheet has been approved.Please request your manager to unfreeze." }, Alerts);
            Assert.IsType<TimeSheetPageView>(Page);

            Back();
            ShowWeek(-1);
            // A week not submitted recalls with no alert, so Alerts still holds one message, yet
            // the page still goes back to the timesheet.
            HeadlessHost.Run(() => Fab("Recall.png").Command.Execute(null));
            Assert.Single(Alerts);
            Assert.IsType<TimeSheetPageView>(Page);

            // The second company's user has a rejected week four back.
            LogIn("bob", "bob123", "Beta Works");
            ShowWeek(-4);
            HeadlessHost.Run(() => Fab("Recall.png").Command.Execute(null));
            Assert.Equal("Recall: Your timesheet has been rejected.", Alerts.Last());
        }

        /// <summary>
        /// Each row sets the five status flags by hand and expects the code from GetButtonStatus
        /// and the Submit and Recall states, with History always enabled; the second row shows an
        /// unfreeze flag of "No" giving the same result as "no".
        /// </summary>
        [Theory]
        [InlineData("no", "no", "yes", "no", "no", 6, false, false)]
        [InlineData("no", "no", "yes", "no", "No", 6, false, false)]
        [InlineData("no", "no", "no", "no", "yes", 7, true, false)]
        [InlineData("no", "no", "no", "yes", "no", 4, true, false)]
        [InlineData("yes", "yes", "no", "no", "no", 0, true, true)]
        public void ButtonStatusOfTheOtherWeekStatesSetsSubmitAndRecall(string submitted, string recall, string approved, string rejected, string unfreezed, int code, bool submit, bool recallOn)
        {
            HeadlessHost.Start();
            var buttons = HeadlessHost.Main.Invoke(() =>
            {
                // Set before the page is built; the page gets one day with no entries, and its
                // floating buttons are read straight after construction.
                App.Locator.TimeBreakUp.status = new SubmitRecallStatus { Submitted = submitted, Recall = recall, Approved = approved, Rejected = rejected, UnFreezed = unfreezed };
                var day = new Result { Day = "Monday", Date = "2026-12-07", Hours = 8, ResultList = new List<ResultDetails>() };
                var page = new TimeBreakUpPageView(Resolver.Resolve<IDevice>(), new[] { day });
                return page.Descendants().OfType<FloatingActionButton>().Select(b => b.IsEnabled).ToArray();
            });

            // GetButtonStatus is read afterwards, against the same status.
            Assert.Equal(code, App.Locator.TimeBreakUp.GetButtonStatus());
            Assert.Equal(new[] { submit, recallOn, true }, buttons);
        }
    }
}
