/*
 * Builds a month grid of day buttons under a header with previous and next arrows around the month
 * title. Each setter that feeds the grid stores its value and calls Render, which clears and
 * rebuilds every day cell from the shown month, the date range, the selection and the status list.
 * Tapping a cell first sets SelectedDate, which renders again, and then raises DateSelected with
 * that date. The arrows move one month at a time and skip a move whose month lies wholly outside
 * MinDate to MaxDate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESAnywhere.Models;
using Xamarin.Forms;

namespace ESAnywhere.Controls
{
    /// <summary>
    /// A month of day cells between MinDate and MaxDate, with arrows to change the month. Each day
    /// that ESLogStatus lists is marked by its MapValue; a tapped day becomes SelectedDate and is
    /// raised through DateSelected.
    /// </summary>
    public class CalendarView : ContentView
    {
        public enum BackgroundStyle
        {
            CircleFill,
            CircleOutline
        }

        /// <summary>
        /// Marks of the entry statuses: 1 is time entered, 2 is submitted.
        /// </summary>
        static readonly Color[] StatusColors = { Color.Transparent, Color.FromHex("#f6c6b4"), Color.FromHex("#8bc34a") };

        readonly Button previous = new Button { Text = "<" };
        readonly Button next = new Button { Text = ">" };
        readonly Label title = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
        /// <summary>
        /// Holds seven labels, one per column, in the same column order Render uses for the days.
        /// </summary>
        readonly Grid daysOfWeek = new Grid { ColumnSpacing = 0 };
        readonly Grid days = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
        /// <summary>
        /// MinDate and MaxDate start at the widest range, so every day is enabled until they are
        /// set.
        /// </summary>
        DateTime currentDate = DateTime.Today, minDate = DateTime.MinValue, maxDate = DateTime.MaxValue;
        DateTime? selectedDate;
        List<ESTimeEntryStatus> logStatus;
        Color dateForeground = Color.Default, highlightedBackground = Color.Default, selectedBackground = Color.Default;

        public event EventHandler<DateTime> DateSelected;

        public CalendarView()
        {
            for (int i = 0; i < 7; i++)
            {
                // Casting 0 to 6 to DayOfWeek gives Sunday to Saturday, so each column index
                // equals the DayOfWeek value. The label is the first three letters of the enum
                // name, such as "Sun", in any culture.
                daysOfWeek.Children.Add(new Label { Text = ((DayOfWeek)i).ToString().Substring(0, 3), HorizontalTextAlignment = TextAlignment.Center }, i, 0);
            }
            previous.Clicked += (sender, e) => ChangeMonth(-1);
            next.Clicked += (sender, e) => ChangeMonth(1);
            // The previous button stays in column 0, the default.
            var header = new Grid { Children = { previous, title, next } };
            Grid.SetColumn(title, 1);
            Grid.SetColumn(next, 2);
            Content = new StackLayout { Spacing = 0, Children = { header, daysOfWeek, days } };
            // Renders once here so today's month shows before any property is set.
            Render();
        }

        public static DateTime FirstDayOfMonth(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTime LastDayOfMonth(DateTime date)
        {
            // For 10 Feb 2024 this gives 1 Feb, then 1 Mar, then 29 Feb.
            return FirstDayOfMonth(date).AddMonths(1).AddDays(-1);
        }

        public static DateTime CurrentDayOfMonth(DateTime date)
        {
            // Gives the date with its time dropped: 15 Mar 14:30 gives 15 Mar 00:00.
            return FirstDayOfMonth(date).AddDays(date.Day - 1);
        }

        /// <summary>
        /// Every setter below calls Render, so setting several of them in a row rebuilds the grid
        /// each time.
        /// </summary>
        public DateTime CurrentDate { get { return currentDate; } set { currentDate = value; Render(); } }

        public DateTime MinDate { get { return minDate; } set { minDate = value; Render(); } }

        public DateTime MaxDate { get { return maxDate; } set { maxDate = value; Render(); } }

        public DateTime? SelectedDate { get { return selectedDate; } set { selectedDate = value; Render(); } }

        public List<ESTimeEntryStatus> ESLogStatus { get { return logStatus; } set { logStatus = value; Render(); } }

        public Color DateForegroundColor { get { return dateForeground; } set { dateForeground = value; Render(); } }

        public Color HighlightedDateBackgroundColor { get { return highlightedBackground; } set { highlightedBackground = value; Render(); } }

        public Color SelectedDateBackgroundColor { get { return selectedBackground; } set { selectedBackground = value; Render(); } }

        /// <summary>
        /// Its setter does not render, so a new value shows only at the next Render.
        /// </summary>
        public DayOfWeek[] HighlightedDaysOfWeek { get; set; } = new DayOfWeek[0];

        public bool ShouldHighlightDaysOfWeekLabels { get; set; }

        public BackgroundStyle SelectionBackgroundStyle { get; set; }

        public BackgroundStyle TodayBackgroundStyle { get; set; }

        public bool ShowNavigationArrows
        {
            get { return previous.IsVisible; }
            set { previous.IsVisible = next.IsVisible = value; }
        }

        public Color NavigationArrowsColor
        {
            get { return previous.TextColor; }
            set { previous.TextColor = next.TextColor = value; }
        }

        public Color MonthTitleForegroundColor
        {
            get { return title.TextColor; }
            set { title.TextColor = value; }
        }

        public Color MonthTitleBackgroundColor
        {
            get { return title.BackgroundColor; }
            set { title.BackgroundColor = value; }
        }

        public Color DayOfWeekLabelForegroundColor
        {
            // The constructor adds seven labels, so First has one to read.
            get { return daysOfWeek.Children.Cast<Label>().First().TextColor; }
            set { foreach (Label label in daysOfWeek.Children) label.TextColor = value; }
        }

        public Color DayOfWeekLabelBackgroundColor
        {
            get { return daysOfWeek.BackgroundColor; }
            set { daysOfWeek.BackgroundColor = value; }
        }

        void ChangeMonth(int months)
        {
            var month = FirstDayOfMonth(currentDate).AddMonths(months);
            // A move is allowed if any day of the target month is in range. With MaxDate 10 Apr,
            // April is allowed because 1 Apr is not after it, while May is ignored.
            if (month <= maxDate && LastDayOfMonth(month) >= minDate)
                CurrentDate = month;
        }

        /// <summary>
        /// Lays out the shown month: a cell for each day, Sunday first.
        /// </summary>
        void Render()
        {
            var first = FirstDayOfMonth(currentDate);
            title.Text = first.ToString("MMMM yyyy");
            days.Children.Clear();
            // The loop stops when AddDays crosses into the next month.
            for (var day = first; day.Month == first.Month; day = day.AddDays(1))
            {
                // A for loop shares one variable across iterations, so this copy gives each
                // Clicked handler its own date.
                var date = day;
                // Matches on the date part of MappingDate, and the last match wins. A null list or
                // no match gives 0. A status of 1 or 2 colours the cell ahead of the weekday
                // highlight, while 0 and other values fall back to the highlight or transparent.
                var status = logStatus?.LastOrDefault(s => s.MappingDate.Date == date)?.MapValue ?? 0;
                var cell = new Button
                {
                    Text = date.Day.ToString(),
                    TextColor = dateForeground,
                    IsEnabled = date >= minDate.Date && date <= maxDate.Date,
                    BackgroundColor = status > 0 && status < StatusColors.Length ? StatusColors[status]
                        : HighlightedDaysOfWeek.Contains(date.DayOfWeek) ? highlightedBackground : Color.Transparent
                };
                // The selected day gets a 2-wide border in the selected colour, not a fill.
                if (date == selectedDate?.Date)
                {
                    cell.BorderColor = selectedBackground;
                    cell.BorderWidth = 2;
                }
                cell.Clicked += (sender, e) =>
                {
                    SelectedDate = date;
                    DateSelected?.Invoke(this, date);
                };
                // The row is the day's place counted from the first Sunday. In a month that starts
                // on a Wednesday (3), day 5 gives (4 + 3) / 7 = 1, so it lands in row 1, column 0
                // (Sunday).
                days.Children.Add(cell, (int)date.DayOfWeek, (date.Day - 1 + (int)first.DayOfWeek) / 7);
            }
        }
    }
}
