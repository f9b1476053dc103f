/*
 * Data shapes for leave requests. PartialLeaveApplication bundles a resource's partial leave
 * entries with the date range, reason, balance and ids, and MessagingCenterData carries one date
 * with its leave hours, both as strings.
 */
using ESAnywhere.Consumer;
using System.Collections.Generic;

namespace ESAnywhere.Models
{
    public class PartialLeaveApplication
    {
        public List<PartialLeaveDetails> PartialLeaveList { get; set; }
        public int ResourceID { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int leaveID { get; set; }
        public string Reason { get; set; }
        public int compID { get; set; }
        public int AdvanceLeave { get; set; }
        public double leaveBalance { get; set; }
        public int Source { get; set; }

    }
    public class MessagingCenterData
    {
        public string Date { get; set; }
        public string LeaveHours { get; set; }
    }
}
