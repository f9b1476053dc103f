/*
 * Holds per-day planning hours for the planning screen. GetPlanningDataList fetches PlanningItems,
 * which the caller stores in PlanningData. UpdatePlanningData merges edits keyed by FromDate, and
 * GetWeekPlanningData builds a Monday-to-Sunday view that pads missing days with zero-hour items.
 * SavePlanningFinalList posts a list and reports success as a bool. PlanningData must be assigned
 * before UpdatePlanningData or GetWeekPlanningData is called, or both throw
 * NullReferenceException. The dialog helpers wrap the injected IUserDialogService.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Generic;
using ESAnywhere.MVVM;
using System.Threading.Tasks;
using System.Collections;
using System.Windows.Input;
using ESAnywhere.Controls;
using ESAnywhere.Models;
using ESAnywhere.Consumer;
using ESAnywhere.UserDialogs;
namespace ESAnywhere.ViewModels
{
    public class PlanningViewModel2 : ViewModel
    {
        private readonly IUserDialogService dialogs;
        public Xamarin.Forms.INavigation Navigation { get; set; }

        public System.Windows.Input.ICommand Save
        {
            get;
            private set;
        }
        public DateTime currentSelectedDate { get; set; }

        /// <summary>
        /// Serves as the initial text of PlanningComment until a value is assigned through the
        /// property.
        /// </summary>
        private string planningComment = "Comments";

        public PlanningViewModel2(IUserDialogService dialog)
        {
            dialogs = dialog;
        }


        public void DispAlert(string message, string title = "ES Anywhere")
        {
            dialogs.Alert(message, title, "OK");
        }

       

        public IList<PlanningItem> PlanningData { get; set; }

        /// <summary>
        /// To Get list of planning tasks assigned for logged in user
        /// </summary>
        /// <param name="resourceID">Pass resource id of logged in user</param>
        /// <returns>returns list of planning items</returns>
        public async Task<IList<PlanningItem>> GetPlanningDataList(string resourceID, DateTime date, string taskID, int CustID)
        {
            // Returns the ResultListTask of the retrieved object; a null result would throw here.
            PlanningTask planningList = await PlanningDataRetrieve.GetPlanningData(resourceID, date, taskID, CustID);
            return planningList.ResultListTask;
        }
        public async Task<bool> SavePlanningFinalList(int taskID, int resourceID, DateTime date, IList<PlanningItem> pi)
        {
            return await SavePlanningService.PostPlanningDataList(taskID, resourceID, date, pi);
        }

        public string PlanningComment
        {
            get
            {
                return planningComment;
            }
            set
            {
                SetProperty(ref planningComment, value, "PlanningComment");
            }
        }
        /// <summary>
        /// Callers pass the title first, and the arguments are reordered into AlertAsync's
        /// message-then-title order. The returned task lets the caller await dismissal.
        /// </summary>
        public Task PVAlert(string title, string message)
        {
            return dialogs.AlertAsync(message, title, "OK");
        }
        public string MonthName(string Date)
        {
            // Parses with the current culture and formats as abbreviated month plus four-digit
            // year; for example, a June value gives "Jun-" followed by the year.
            return Convert.ToDateTime(Date).ToString("MMM-yyyy");
        }
        public void UpdatePlanningData(PlanningItem objPlanningItem)
        {
            // Matching compares the full DateTime including the time of day. A match updates only
            // Hours and Comments in place, and otherwise a new item copying just those three
            // fields is appended.
            var existPlanningItem = PlanningData.FirstOrDefault(item => item.FromDate == objPlanningItem.FromDate);
            if (existPlanningItem != null)
            {
                existPlanningItem.Hours = objPlanningItem.Hours;
                existPlanningItem.Comments = objPlanningItem.Comments;
            }
            else
            {
                PlanningData.Add(new PlanningItem
                {
                    FromDate = objPlanningItem.FromDate,
                    Hours = objPlanningItem.Hours,
                    Comments = objPlanningItem.Comments
                });
            }

        }

        public IList<PlanningItem> GetWeekPlanningData(string currentDate_New)
        {
            DateTime newSelDate = Convert.ToDateTime(currentDate_New);
            IList<PlanningItem> WeekPlanningList = new List<PlanningItem>();
            DateTime startDateOfWeek = DateTime.Today;
            // Steps back to the Monday of the selected week, stepping back 0 days for Monday up to
            // 6 days for Sunday. For example, a Thursday goes back 3 days. The time of day of
            // newSelDate is kept, so only items with the same time of day match below.
            if (newSelDate.DayOfWeek == DayOfWeek.Monday)
            {
                startDateOfWeek = newSelDate;
            }
            else if (newSelDate.DayOfWeek == DayOfWeek.Tuesday)
            {
                startDateOfWeek = newSelDate.AddDays(-1);
            }
            else if (newSelDate.DayOfWeek == DayOfWeek.Wednesday)
            {

                startDateOfWeek = newSelDate.AddDays(-2);
            }
            else if (newSelDate.DayOfWeek == DayOfWeek.Thursday)
            {
                startDateOfWeek = newSelDate.AddDays(-3);
            }
            else if (newSelDate.DayOfWeek == DayOfWeek.Friday)
            {
                startDateOfWeek = newSelDate.AddDays(-4);
            }
            else if (newSelDate.DayOfWeek == DayOfWeek.Saturday)
            {
                startDateOfWeek = newSelDate.AddDays(-5);
            }
            else if (newSelDate.DayOfWeek == DayOfWeek.Sunday)
            {
                startDateOfWeek = newSelDate.AddDays(-6);
            }
            // Always yields seven entries in day order. Existing items are added by reference, so
            // edits to them change PlanningData. Gap days get new zero-hour items that are not
            // added to PlanningData.
            for (int i = 0; i < 7; i++)
            {
                var existPlanningItem = PlanningData.FirstOrDefault(item => item.FromDate == startDateOfWeek.AddDays(i));
                if (existPlanningItem != null)
                {
                    WeekPlanningList.Add(existPlanningItem);
                }
                else
                {
                    WeekPlanningList.Add(new PlanningItem { FromDate = startDateOfWeek.AddDays(i), Hours = 0 });
                }
            }
            return WeekPlanningList;
        }
    }
}
