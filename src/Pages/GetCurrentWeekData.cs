using System;
using System.Collections.Generic;
using System.Linq;
using ESAnywhere.Models;

namespace ESAnywhere.Pages
{
    /// <summary>
    /// Builds the Sunday-to-Saturday week strip of the timesheet, each day with the hours that
    /// ESGlobalSettings.TimeSheetPanel holds for it.
    /// </summary>
    public class GetCurrentWeekData
    {
        public class DateObject
        {
            public DateTime CurrentDate { get; set; }

            public double hours { get; set; }
        }

        /// <summary>
        /// The seven days, Sunday to Saturday, of the week holding the given date.
        /// </summary>
        public static IList<DateObject> GetWeekData(string date)
        {
            var sunday = Convert.ToDateTime(date).Date;
            sunday = sunday.AddDays(-(int)sunday.DayOfWeek);
            var panel = ESGlobalSettings.TimeSheetPanel;
            return Enumerable.Range(0, 7).Select(i => sunday.AddDays(i)).Select(day => new DateObject
            {
                CurrentDate = day,
                hours = panel == null ? 0 : panel.Where(p => p.Date.Date == day).Sum(p => p.TotalTime)
            }).ToList();
        }

        /// <summary>
        /// The week before the one shown; the caller passes a day of that week.
        /// </summary>
        public static IList<DateObject> GetPreviousWeekData(string date)
        {
            return GetWeekData(date);
        }

        /// <summary>
        /// The week after the one shown; the caller passes a day of that week.
        /// </summary>
        public static IList<DateObject> GetNextWeekData(string date)
        {
            return GetWeekData(date);
        }
    }
}
