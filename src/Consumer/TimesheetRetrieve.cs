#region USING DIRECTIVES
using ESAnywhere.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using ModernHttpClient;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin;


#endregion

namespace ESAnywhere.Consumer
{
    /// <summary>
    /// Timesheet Retrieve
    /// </summary>
    public class TimeSheetRetrieve
    {
        /// <summary>
        /// Activities
        /// </summary>
        public class Activities
        {
            /// <summary>
            /// Gets or sets the activity list.
            /// </summary>
            public IList<Activity> ActivityList { get; set; }
        }

        /// <summary>
        /// Activity
        /// </summary>
        public class Activity
        {
            /// <summary>
            /// Gets or sets the name of the activity.
            /// </summary>
            public string ActivityName { get; set; }

            /// <summary>
            /// Gets or sets the activity identifier.
            /// </summary>
            public int ActivityID { get; set; }

            /// <summary>
            /// Gets or sets the projects list.
            /// </summary>
            public IList<Project> ProjectsList { get; set; }
        }

        /// <summary>
        /// Project
        /// </summary>
        public class Project
        {
            /// <summary>
            /// Gets or sets the name of the project.
            /// </summary>
            public string ProjectName { get; set; }

            /// <summary>
            /// Gets or sets the project identifier.
            /// </summary>
            public int ProjectID { get; set; }

            /// <summary>
            /// Gets or sets the task list.
            /// </summary>
            public IList<Tasks> TaskList { get; set; }
        }

        /// <summary>
        /// Tasks
        /// </summary>
        public class Tasks
        {
            /// <summary>
            /// Gets or sets the task desc.
            /// </summary>
            public string TaskDesc { get; set; }

            /// <summary>
            /// Gets or sets the task identifier.
            /// </summary>
            public int TaskID { get; set; }
        }

        /// <summary>
        /// Gets the activity list for the specified customer identifier.
        /// </summary>
        /// <param name="customerID">The customer identifier.</param>
        /// <param name="resourceID">The resource identifier.</param>
        /// <param name="date">The date.</param>
        /// <returns></returns>
        public async static Task<Activities> GetActivityList(string customerID,string resourceID,DateTime date)
        {
            // Any failure, including a bad date conversion, is reported and returns null.
            try
            {                
                // The converted date, customerID and resourceID go into the query without
                // encoding. Values with '&' or spaces would change the request.
                var SelectedDate = App.Locator.Login.ConvertDateTime(date);

                if (Device.OS == TargetPlatform.Android)
                {
                    using (var client = new HttpClient())
                    {
                        client.Timeout = TimeSpan.FromMilliseconds(200000);

                        // Only the path of this base matters. Its query text is replaced by the
                        // relative string in GetAsync.
                        client.BaseAddress = new Uri(Constants.RestUrl + "TimeSheet.svc/GetTimeSheetDetails?ResourceID=" + resourceID + "&CustomerID=" + customerID + "&InputDate=" + SelectedDate+"&CompID="+App.Locator.Login.CurrentComapnyID);

                        var response = await client.GetAsync("GetTimeSheetDetails?ResourceID=" + resourceID + "&CustomerID=" + customerID + "&InputDate=" + SelectedDate + "&CompID=" + App.Locator.Login.CurrentComapnyID);

                        // The result is read with .Result after the response has already been
                        // awaited. Activities, Projects and Tasks form a three-level tree, and any
                        // level may be null when the reply leaves it out.
                        return JsonConvert.DeserializeObject<Activities>(response.Content.ReadAsStringAsync().Result);
                    }
                }
                else
                {
                    // NativeMessageHandler is used on every non-Android platform. The request is
                    // the same as in the Android branch.
                    using (var client = new HttpClient(new NativeMessageHandler()))
                    {
                        client.Timeout = TimeSpan.FromMilliseconds(200000);

                        client.BaseAddress = new Uri(Constants.RestUrl + "TimeSheet.svc/GetTimeSheetDetails?ResourceID=" + resourceID + "&CustomerID=" + customerID + "&InputDate=" + SelectedDate + "&CompID=" + App.Locator.Login.CurrentComapnyID);

                        var response = await client.GetAsync("GetTimeSheetDetails?ResourceID=" + resourceID + "&CustomerID=" + customerID + "&InputDate=" + SelectedDate + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        
                        return JsonConvert.DeserializeObject<Activities>(response.Content.ReadAsStringAsync().Result);
                    }
                }
            }
            catch (Exception Ex)
            {
                // A report is sent on every failure before null is returned.
                Insights.Report(Ex);
                return null;
            }
        }

      


    }
}
