/*
 * Groups the activities logged under one customer, along with that customer's id and name.
 */
using System.Collections.Generic;
using ActivityItem = ESAnywhere.Consumer.TimeSheetRetrieve.Activity;

namespace ESAnywhere.Models
{
    public class TimeSheetItem
    {
        public int CustomerID;
        public string CustomerName;
        public IList<ActivityItem> Activitys;
    }
}
