/*
 * Tests that week data built from a date string runs Sunday to Saturday and takes each day's hours
 * from the shared ESGlobalSettings.TimeSheetPanel list, and that a CalendarView only selects and
 * raises taps between its MinDate and MaxDate. Each test instance first initializes the headless
 * host on its main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESAnywhere.Controls;
using ESAnywhere.Host;
using ESAnywhere.Models;
using ESAnywhere.Pages;
using Xamarin.Forms;
using Xunit;
using static ESAnywhere.Consumer.TimeSheetPanelRetrieve;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ESAnywhere.Tests
{
    public class WeekAndCalendarTests
    {
        public WeekAndCalendarTests()
        {
            HeadlessHost.Main.Invoke(() => { HeadlessHost.Initialize(); return 0; });
        }

        [Fact]
        public void WeekRunsSundayToSaturdayWithEachDaysHoursAcrossAMonthEnd()
        {
            ESGlobalSettings.TimeSheetPanel = new List<TimeSheetTotalCalcResultDetails>
            {
                new TimeSheetTotalCalcResultDetails { Date = new DateTime(2026, 11, 30), TotalTime = 7.5 },
                new TimeSheetTotalCalcResultDetails { Date = new DateTime(2026, 12, 2), TotalTime = 8 },
                new TimeSheetTotalCalcResultDetails { Date = new DateTime(2026, 12, 7), TotalTime = 4 }
            };

            // 1 Dec 2026 is a Tuesday, so the week is 29 Nov to 5 Dec and the 7 Dec entry falls
            // outside it.
            var week = GetCurrentWeekData.GetWeekData(new DateTime(2026, 12, 1, 15, 30, 0).ToString());

            Assert.Equal(Enumerable.Range(0, 7).Select(i => new DateTime(2026, 11, 29).AddDays(i)), week.Select(d => d.CurrentDate));
            // 30 Nov sits at index 1 and 2 Dec at index 3; days with no entry get 0.
            Assert.Equal(new double[] { 0, 7.5, 0, 8, 0, 0, 0 }, week.Select(d => d.hours));
        }

        [Fact]
        public void PreviousAndNextWeekAreTheWeeksOfTheDayPassed()
        {
            ESGlobalSettings.TimeSheetPanel = null;

            // 5 Dec is a Saturday and 6 Dec the next Sunday; each call is expected to return the
            // week holding the date passed.
            var previous = GetCurrentWeekData.GetPreviousWeekData(new DateTime(2026, 12, 5).ToString());
            var next = GetCurrentWeekData.GetNextWeekData(new DateTime(2026, 12, 6).ToString());

            Assert.Equal(new DateTime(2026, 11, 29), previous[0].CurrentDate);
            Assert.Equal(new DateTime(2026, 12, 12), next[6].CurrentDate);
            // A null panel gives zero hours for every day.
            Assert.All(previous.Concat(next), d => Assert.Equal(0, d.hours));
        }

        [Fact]
        public void TappedDayInRangeIsSelectedAndRaisedAndOneOutsideIsNot()
        {
            var raised = new List<DateTime>();
            HeadlessHost.Run(() =>
            {
                var calendar = new CalendarView
                {
                    CurrentDate = new DateTime(2026, 12, 18),
                    MinDate = new DateTime(2026, 12, 3),
                    MaxDate = new DateTime(2026, 12, 20)
                };
                calendar.DateSelected += (sender, date) => raised.Add(date);
                // Single throws unless exactly one button shows that day number.
                Button Day(int day) => calendar.Descendants().OfType<Button>().Single(b => b.Text == day.ToString());

                // 2 Dec is before MinDate and 21 Dec after MaxDate, so only the 10 Dec tap should
                // select and raise.
                Day(2).SendClicked();
                Day(21).SendClicked();
                Day(10).SendClicked();

                Assert.Equal(new DateTime(2026, 12, 10), calendar.SelectedDate);
            });

            Assert.Equal(new[] { new DateTime(2026, 12, 10) }, raised);
        }
    }
}
