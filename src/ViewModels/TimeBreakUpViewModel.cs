/*
 * Gives the time break-up screen async access to weekly timesheet data and actions, plus the rules
 * for which buttons to show and whether an hours entry is valid. Each data method awaits a static
 * WeeksDataRetrieve call with its arguments passed straight through. Only GetBreakUpFinalList
 * changes the result, unwrapping it to ResultList. GetButtonStatus reads the status property,
 * which must be set before it is called. Validation returns ok or a message to show the user.
 */
using System;
using GalaSoft.MvvmLight.Command;
using ESAnywhere.Consumer;
using Xamarin.Forms;
using System.Collections.Generic;
using ESAnywhere.Models;
using System.Threading.Tasks;
using static ESAnywhere.Consumer.WeeksDataRetrieve;
using System.Globalization;
using Xamarin;

namespace ESAnywhere.ViewModels
{
	public class TimeBreakUpViewModel: ESAnywhere.MVVM.ViewModel
    {

        #region Public Properties

        public INavigation Navigation { get; set; }


        public DateTime refernecDate { get; set; }


        /// <summary>
        /// Read by GetButtonStatus. Each flag it reaches is lower-cased and compared to yes or no,
        /// so a null flag there throws.
        /// </summary>
        public ESAnywhere.Consumer.WeeksDataRetrieve.SubmitRecallStatus status { get; set; }

        /// <summary>
        /// Validation reads this flag through App.Locator.TimeBreakUp, not through the instance it
        /// runs on.
        /// </summary>
        public bool isIndie { get; set; }

         #endregion

        #region Constructors



        #endregion

        #region Public Methods
        public async Task<IList<Result>> GetBreakUpFinalList(DateTime date, string resourceID)
        {
            FinalResult final = await WeeksDataRetrieve.GetWeeKDataList(date, resourceID);

            return final.ResultList;

        }


        public async Task<Boolean> ApproveSubmit(DateTime date, string resourceID, Boolean isResubmit, string userComments)
        {
            return await WeeksDataRetrieve.ApproverSubmit(date, resourceID, isResubmit,userComments);           
        }

         public async Task<SubmitRecallStatus> TimesheetSatus(DateTime date, string resourceID)
        {
            return await WeeksDataRetrieve.GetTimeSheetStatus(date, resourceID);           
        }


         public async Task<int> OnRecall(DateTime date, string resourceID)
        {
            return await WeeksDataRetrieve.Recall(date,resourceID);          
        }

          public async Task<ApprovalTaskList> GetTrail(DateTime date, string resourceID)
        {
            return await WeeksDataRetrieve.ApproverTrail(date,resourceID);          
        }

		public async Task<bool> DeleteEntry(DateTime dt,string resourceID, int taskId)
		{
			return await WeeksDataRetrieve.DeleteEntry (dt, resourceID, taskId);          
		}


		public async Task<bool> UpdateEntry(DateTime dt,string resourceID, int taskId,string comm, double hrs)
		{
			return await WeeksDataRetrieve.UpdateEntry (dt, resourceID, taskId,comm,hrs);          
		}



        /// <summary>
        /// Tests the branches in order and the first match wins. The codes are: 6 approved with the
        /// other four flags no; 7 any unfrozen state; 1 all four main flags no; 2 only submitted; 3
        /// recalled and not submitted; 4 rejected; 5 approved; otherwise 0. For example, Submitted
        /// yes and Approved yes with the others no fails the first six tests and returns 5.
        /// </summary>
        public int GetButtonStatus()
        { 
            int ButtonStatus=0;        
            if (status.Submitted.ToLower() == "no" &&
                 status.Recall.ToLower() == "no" &&
                  status.Approved.ToLower() == "yes" &&
                   status.Rejected.ToLower() == "no" &&
                   status.UnFreezed.ToLower() == "no")
            {
                ButtonStatus=6;
            }
            else if (status.UnFreezed.ToLower() == "yes")
            {
                ButtonStatus = 7;
            }
            else if (status.Submitted.ToLower() == "no" &&
                     status.Recall.ToLower() == "no" &&
                     status.Approved.ToLower() == "no" &&
                     status.Rejected.ToLower() == "no")
                                   
            {                
                ButtonStatus = 1;               
            }
            else if (status.Submitted.ToLower() == "yes" &&
                     status.Recall.ToLower() == "no" &&
                     status.Approved.ToLower() == "no" &&
                     status.Rejected.ToLower() == "no")
                             
            {
                ButtonStatus = 2;  
            }
            else if (status.Submitted.ToLower() == "no" &&
                   status.Recall.ToLower() == "yes")
                              
            {
                ButtonStatus = 3;               
            }
             
            else if (status.Rejected.ToLower() == "yes")
            {
                ButtonStatus = 4;
            }
            else if(status.Approved.ToLower() == "yes")
            {  
                 ButtonStatus = 5;
            }

            return ButtonStatus;
        }



        public string Validation(string hrs)
        {
            double parsedHours = 0;

            // Commas become points, and only digits with one point are accepted. Signs, spaces and
            // thousands separators fail, so 7,5 parses as 7.5, while -1 or an empty string goes to
            // the else branch.
            if (double.TryParse(hrs.Replace(",", "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out parsedHours))
            {
                int limit_hrs = 24;
                // Parses a second time after swapping the comma, as above, and the app decimal
                // separator.
                double hourVal =Double.Parse(hrs.Replace(",", ".").Replace(ESGlobalSettings.gStrDecimal_Seperator,"."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);

                // The limit is inclusive: 24 passes and 24.25 fails.
                if (hourVal > limit_hrs) { return "Please enter hours less than or equal to 24."; }

                // Counts the fraction digits in the default string form; 7.125 has three and is
                // rejected here.
                string[] hrsSplit = hourVal.ToString().Split('.');

                if (hrsSplit.Length > 1 && hrsSplit[1].Length > 2) { return "Upto 2 Decimal values allowed."; }

                // 0.25 is exact in binary, so quarter values leave a remainder of exactly 0: 7.75
                // passes and 7.3 fails.
                if ((hourVal % 0.25) != 0) { return "Please enter data in multiples of 0.25."; }

                if (hourVal < 0){return "Please enter valid hours.";}

            }
            else
            {
                // A null hrs would already have thrown at the Replace call, so only an empty
                // string gets here. For company ID 2, when the shared isIndie flag is false, an
                // empty entry is accepted.
                if (App.Locator.Login.CurrentComapnyID == 2 && !App.Locator.TimeBreakUp.isIndie && string.IsNullOrEmpty(hrs))
                {                  
                    return "ok";
                }
                return "Please enter valid hours.";

            }            
            return "ok";
        }


        #endregion

        #region CONSTANTS

        #endregion

        #region Private member variables

        #endregion

        #region Public Properties
        #endregion

        #region Constructors

        #endregion

        #region Public Methods


        #endregion

        #region Private Methods
        #endregion


    }
}
