/*
 * Process-wide state kept in static members so any page can read or replace it. It covers the
 * login password, the chosen customer and date, and lists of activities, favorites, weeks,
 * timesheet totals and input and update entries. Flags coordinate alerts, text focus and dashboard
 * or favorite-task calls. Nothing here synchronizes access or resets values, so each value lasts
 * until some code overwrites it.
 */
using ESAnywhere.Consumer;
using static ESAnywhere.Consumer.CustomerListRetrieve;
using static ESAnywhere.Consumer.TimeSheetPanelRetrieve;
using static ESAnywhere.Consumer.TimeSheetRetrieve;
using static ESAnywhere.Consumer.WeeksDataRetrieve;
using System;
using System.Collections.Generic;

namespace ESAnywhere.Models
{
    public static class ESGlobalSettings
    {               
       public static string  Password { get; set; }
       public static string CustomerName { get; set; }
       public static IList<PartialLeaveDetails> PartialLeaveList { get; set; }
       public static bool MessagingCenterAlert { get; set; }
        public static string CustomerID { get; set; }
        public static bool TextChangeAlert { get; set; }

        #region demo

        public static bool TextUnFocus { get; set; }
        public static string MessagingCenterPartialLeaveAlert { get; set; }
        public static bool PartialLeaveLoaded { get; set; }
        public static Authentication authentication { get; set; }
        /// <summary>
        /// CustomerItem.CustomerItems reads the year and month of this date for its freeze request.
        /// Until it is set, it holds DateTime.MinValue.
        /// </summary>
        public static DateTime SelectedDate { get; set; }
        public static IList<Activity> ActivityList { get; set; }
        public static IList<Favorite> FavTaskList { get; set; }
        public static IList<ESAnywhere.Consumer.WeeksDataRetrieve.Result> WeekList { get; set; }
        public static IList<TimeSheetTotalCalcResultDetails> TimeSheetPanel { get; set; }
        /// <summary>
        /// Starts as an empty string, not the culture's separator that
        /// Constant.Get_Decimal_Separator returns.
        /// </summary>
        public static string gStrDecimal_Seperator= string.Empty;
        public static IList<InputLogTimeDataNew> InputList { get; set; }
        public static IList<InputLogTimeDataNew> UpdateList { get; set; }
        /// <summary>
        /// Fields with initializers start at the values shown, while the bool auto-properties start
        /// false and the list properties start null.
        /// </summary>
        public static bool Imagebool = false;
        public static bool tapbool = true;
        public static bool DashboardCall = false;
        public static bool FavouriteTaskCall = false;
        public static bool isDouble { get; set; }
        public static int TimesheetBreakupValue = 0;
        public static string ExpandText = "Expand All";
        #endregion
        #region Dashboard alerts


        /// <summary>
        /// At Dashboard time, help text enable bool is false or not
        /// </summary>
        public static bool isAlertDisplayedStart { get; set; }
        
        /// <summary>
        /// At Dashboard time, help text end bool is false or not
        /// </summary>
        public static bool isAlertDisplayedEnd { get; set; }
        #endregion


    }
}
