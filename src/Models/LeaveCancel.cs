/*
 * Carries one leave transaction's type, its start and end dates as strings, and its length in both
 * days and hours.
 */
namespace ESAnywhere.Models
{
    public class LeaveCancel
    {
        public string LeaveType { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public double NoDays { get; set; }
        public int TransactionID { get; set; }
        public double NoHours { get; set; }
    }
}
