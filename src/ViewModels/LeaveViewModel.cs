using ESAnywhere.Consumer;
using ESAnywhere.Models;
using ESAnywhere.MVVM;
using ESAnywhere.UserDialogs;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using ESAnywhere.Controls;
namespace ESAnywhere.ViewModels
{
    public class LeaveViewModel : ViewModel
    {
        public ESAnywhere.UserDialogs.IUserDialogService dialogs;
        public INetworkConnection network = DependencyService.Get<INetworkConnection>();
        public ILoadingService service = DependencyService.Get<ILoadingService>();
        public LeaveViewModel(ESAnywhere.UserDialogs.IUserDialogService dialogs)
        {
            this.dialogs = dialogs;
        }

        public Xamarin.Forms.INavigation Navigation { get; set; }



        public IList<LeaveCancel> leaveCancel { get; set; }
        public IList<Consumer.LeaveTypeBalance> leaveBalance { get; set; }
        public IList<Consumer.LeaveType> leaves { get; set; }
        public string[] leavtypes { get; set; }
        public string[] Months { get; set; }

        public bool isclickable { get; set; }
        public bool isTappable { get; set; }
        public string[] GetMonthsList()
        {
            Months = new string[12];
            if (ESGlobalSettings.authentication.isIndie)
            {
                Months[0] = "April";
                Months[1] = "May";
                Months[2] = "June";
                Months[3] = "July";
                Months[4] = "August";
                Months[5] = "September";
                Months[6] = "October";
                Months[7] = "November";
                Months[8] = "December";
                Months[9] = "January";
                Months[10] = "February";
                Months[11] = "March";
            }
            else
            {
                Months[0] = "January";
                Months[1] = "February";
                Months[2] = "March";
                Months[3] = "April";
                Months[4] = "May";
                Months[5] = "June";
                Months[6] = "July";
                Months[7] = "August";
                Months[8] = "September";
                Months[9] = "October";
                Months[10] = "November";
                Months[11] = "December";
            }
            return Months;
        }

        public string[] GetLeaveTypes()
        {
            leavtypes = new string[leaveBalance.Count];
            for (int i = 0; i < leaveBalance.Count; i++)
            {
                leavtypes[i] = leaveBalance[i].LeaveType;
            }
            Array.Sort(leavtypes);
            return leavtypes;

        }
        public string[] GetOnsiteTypes()
        {
            leavtypes = new string[leaves.Count];
            for (int i = 0; i < leaves.Count; i++)
            {
                leavtypes[i] = leaves[i].leaveType;
            }
            Array.Sort(leavtypes);
            return leavtypes;

        }
        public IList<LeaveTypeBalance> UpdateLeaveBalance(int previndex, int currentIndex, List<LeaveTypeBalance> currentBal)
        {
            int days = currentIndex - previndex;
            IList<LeaveTypeBalance> totalList = currentBal;
            for (int i = 0; i < totalList.Count; i++)
            {
                if (ESGlobalSettings.authentication.isIndie)
                {
                    if (totalList[i].LeaveType.ToLower() == "casual leave" || totalList[i].LeaveType.ToLower() == "earned leave")
                    {
                        totalList[i].Balance = totalList[i].Balance + days;
                    }
                    else if (totalList[i].LeaveType.ToLower() == "sick leave")
                    {
                        totalList[i].Balance = totalList[i].Balance + days * 0.5;
                    }
                }
            }

            return totalList;
        }
        /// <summary>
        /// To Get overall leave balance
        /// </summary>
        /// <param name="ResourceID">Logged In User Resource ID</param>
        /// <returns>returns overall leave balance as a list of leave type balances</returns>
        public async Task<IList<Consumer.LeaveTypeBalance>> GetOverallLeaves(string ResourceID, int WorkLocation, DateTime currentDate)
        {
            OverallLeaveBalance ovm = await LeaveBalanceRetrieve.GetOverallLeaveBalance(ResourceID, WorkLocation, currentDate);
            return ovm.leavebalancelist;

        }


        /// <summary>
        /// To Get Leave Types
        /// </summary>
        /// <param name="ResourceID">Logged In User Resource ID</param>
        /// <returns>returns Leave Types as a list of leave types</returns>
        public async Task<IList<LeaveType>> GetLeaves(string ResourceID, int WorkLocation)
        {
            LaeaveTypes lvl = await LeaveBalanceRetrieve.GetLeaveTypes(ResourceID, WorkLocation);
            return lvl.leaveTypes;
        }


        /// <summary>
        /// To Apply Leave
        /// </summary>
        /// <param name="details">Contains details of the leave request to be posted.</param>
        /// <returns>returns the result of the request</returns>
        public async Task<string> PostLeaveRequest(LeaveInputDetails details)
        {
            string result = await LeaveBalanceRetrieve.PostLeaveRequest(details);
            return result;
        }

        /// <summary>
        /// To Check for Partial Leave Feature
        /// </summary>
        /// <returns>leave types with the partial leave check</returns>
        public async Task<ESAnywhere.Consumer.LeaveTypesWithCheck> CheckPartialLeave()
        {
            LeaveTypesWithCheck cpl = await PartialLeaveRetrieve.CheckPartialLeave();
            return cpl;

        }

        /// <summary>
        /// To Get list of partial leaves
        /// </summary>
        /// <param name="StartDate">start of the period</param>
        /// <param name="EndDate">end of the period</param>
        /// <returns>returns list of partial leaves</returns>
        public async Task<PartialLeaveList> GetPartialLeave(string StartDate, string EndDate)
        {
            PartialLeaveList lp = await PartialLeaveRetrieve.GetPartialLeave(StartDate, EndDate);
            return lp;

        }

        /// <summary>
        /// To Post partial leave
        /// </summary>
        /// <param name="postData">Contains details of partial leave to be posted.</param>
        /// <returns>returns success as true and boolean false in case of failure</returns>
        public async Task<bool> ApplyPartialLeave(PartialLeaveApplication postData)
        {
            postData.Source = 1;
            if (Device.OS == TargetPlatform.iOS)
            {
                postData.Source = 2;
            }
            return await PartialLeaveRetrieve.ApplyPartialLeave(postData);

        }

        /// <summary>
        /// To Get pending requests
        /// </summary>
        /// <param name="ResourceID">Logged In User Resource ID</param>
        /// <returns>returns list of pending requests</returns>
        public async Task<IList<LeaveCancel>> GetPendingRequests(string ResourceID, int WorkLocation)
        {
            PendingRequests lc = await LeaveBalanceRetrieve.GetPendingRequests(ResourceID, WorkLocation);
            return lc.pendingRequests;

        }

        /// <summary>
        /// To Cancel leave Request
        /// </summary>
        /// <param name="ResourceID">Logged In User Resource ID</param>
        /// <returns></returns>
        public async Task<string> CancelLeaveRequest(string ResourceID, int WorkLocation, int TransactionID, string Reason)
        {
            string result = await LeaveBalanceRetrieve.CancelLeaveRequest(ResourceID, WorkLocation, TransactionID, Reason);

            return result;
        }

    }
}
