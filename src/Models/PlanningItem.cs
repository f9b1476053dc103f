/*
 * Holds one day's planned hours for a timesheet cell, together with comment text, freeze flags,
 * status, and change and delete markers.
 */
using System;

namespace ESAnywhere.Models
{
    public class PlanningItem
    {
        public DateTime FromDate
        {
            get
            {
                return _fromDate;
            }
            // Setting FromDate also caches its day of month and weekday. PlanningDay and
            // PlanningDayOfWeek have no setters, so this setter alone keeps them in step; for
            // example, a date on the 15th gives PlanningDay 15.
            set
            {
                _fromDate = value;
                _planningDay = value.Day;
                _planningDayOfWeek = value.DayOfWeek;
            }
        }

        public int PlanningDay
        {
            get
            {
                return _planningDay;
            }
        }
      
    public DayOfWeek PlanningDayOfWeek
    {
        get
        {
          
          return _planningDayOfWeek;
        }
    }

       public double Hours { get; set; }

       public string HoursFreezed { get; set; }
       public string TaskFreezed { get; set; }


       public bool IsValueChanged { get; set; }

       string comments = "";
       public string Comments
       {
           get
           {
               return comments;
           }
           // A null value is stored as an empty string, so Comments never returns null.
           set
           {
               comments = value;
               if (value == null)
               {
                   comments = "";
               }
           }
       }
       public int TimeSheetStatus { get; set; }
       public bool isDelete { get; set; }

       DateTime _fromDate;
       int _planningDay;
       DayOfWeek _planningDayOfWeek;
    }
}
