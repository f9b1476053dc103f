/*
 * Loads the timesheet screen's activity list and panel totals by awaiting TimeSheetRetrieve and
 * TimeSheetPanelRetrieve, and unwraps the list from each result. It also formats a date string as
 * a month heading. Both loaders catch every exception, report it to Xamarin Insights and return
 * null, so callers must treat a null list as a failed load.
 */
using System;
using GalaSoft.MvvmLight.Command;
using ESAnywhere.Consumer;
using Xamarin.Forms;
using System.Collections.Generic;
using ESAnywhere.Models;
using System.Threading.Tasks;
using static ESAnywhere.Consumer.CustomerListRetrieve;
using static ESAnywhere.Consumer.TimeSheetRetrieve;
using static ESAnywhere.Consumer.TimeSheetPanelRetrieve;
using Xamarin;

namespace ESAnywhere.ViewModels
{
	public class TimeSheetViewModel : ESAnywhere.MVVM.ViewModel
    {

        #region Public Properties
        public INavigation Navigation { get; set; }

        public IList<ESAnywhere.Consumer.CustomerListRetrieve.Favorite> FavoriteTasks { get; set; }


        #endregion

        #region CONSTANTS

        #endregion

        #region Private member variables

        #endregion

        #region Constructors



        #endregion

        #region Public Methods


        public async Task<IList<ESAnywhere.Consumer.TimeSheetRetrieve.Activity>> GetActivityFinalList(string customerID, string resourceID, DateTime selectedDate)
        {
            try
            {
                Activities final = await TimeSheetRetrieve.GetActivityList(customerID, resourceID, selectedDate);

                return final.ActivityList;
            }
            catch (Exception e)
            {
                Insights.Report(e);
                return null;
            }
        }


        public async Task<IList<TimeSheetTotalCalcResultDetails>> GetTimeSheetPanelFinalList(DateTime date, string resourceID)
        {
            try
            {
                TimeSheetTotalCalcResult final = await TimeSheetPanelRetrieve.GetWeeKDataList(date, resourceID);

                return final.ResultList;
            }

            catch (Exception e)
            {
                Insights.Report(e);
                return null;
            }

        }



        /// <summary>
        /// Parses with the current culture, so the accepted input follows the device settings and
        /// an unreadable string throws. The output is fixed to English, so a date in March gives
        /// March, a hyphen and the four-digit year.
        /// </summary>
        public string MonthName(string Date)
        {
            DateTime dt = Convert.ToDateTime(Date);
            var ci = new System.Globalization.CultureInfo("en-US");
            string longMonthName = dt.ToString("MMMM-yyyy", ci);
            return longMonthName;
        }

        #endregion

        #region Private Methods
        #endregion





    }
}
