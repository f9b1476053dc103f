using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ESAnywhere.Models;
using Xamarin.Forms;
using Xamarin;

using ModernHttpClient;
using System.Net.Http.Headers;


namespace ESAnywhere.Consumer
{
    /// <summary>
    /// PlanningDataRetrieve
    /// </summary>
    public class PlanningDataRetrieve
    {

       

        /// <summary>
        /// Gets the planning data.
        /// </summary>
        /// <param name="resourceID">The resource identifier.</param>
        /// <param name="dt">The dt.</param>
        /// <param name="taskID">The task identifier.</param>
        /// <param name="CustID">The cust identifier.</param>
        /// <returns></returns>
        public async static Task<PlanningTask> GetPlanningData(string resourceID, DateTime dt, string taskID, int CustID)
        {
            // Any failure is reported and returns null. The request keeps the 200 second timeout
            // because nothing lowers it.
            try
            {
                // The date goes into the query in the form ConvertDateTime produces, with no
                // encoding.
                var date = App.Locator.Login.ConvertDateTime(dt);

                var theUrl = Constants.RestUrl +
                "LogInTIme.svc/GetTaskLogInTimeDetails?ResourceID=" + resourceID +
                 "&InputDate=" + date +
                 "&TaskID=" + taskID +
                 "&CustID=" + CustID +
                 "&CompID=" + App.Locator.Login.CurrentComapnyID;

                // Only this relative part decides the request. The query in theUrl is dropped when
                // it is resolved against BaseAddress.
                var relativeUrl = "GetTaskLogInTimeDetails?ResourceID=" + resourceID +
                     "&InputDate=" + date +
                     "&TaskID=" + taskID +
                     "&CustID=" + CustID +
                     "&CompID=" + App.Locator.Login.CurrentComapnyID;

                if (Device.OS == TargetPlatform.Android)
                {
                    using (var client = new HttpClient())
                    {
                        client.Timeout = TimeSpan.FromMilliseconds(200000);
                        client.BaseAddress = new Uri(theUrl);
                        var response = await client.GetAsync(relativeUrl);
                        // An error status throws here and becomes null in the catch block.
                        response.EnsureSuccessStatusCode();
                        return JsonConvert.DeserializeObject<PlanningTask>(response.Content.ReadAsStringAsync().Result);
                    }
                }
                else
                {
                    using (var client = new HttpClient(new NativeMessageHandler()))
                    {
                        client.Timeout = TimeSpan.FromMilliseconds(200000);
                        client.BaseAddress = new Uri(theUrl);
                        var response = await client.GetAsync(relativeUrl);
                        response.EnsureSuccessStatusCode();
                        return JsonConvert.DeserializeObject<PlanningTask>(response.Content.ReadAsStringAsync().Result);
                    }
                }
            }
            catch (Exception Ex)
            {
                Insights.Report(Ex);
                return null;
            }
        }
    }


    /// <summary>
    /// PlanningTask
    /// </summary>
    public class PlanningTask
    {
        /// <summary>
        /// Gets or sets the result list task.
        /// </summary>
        public IList<PlanningItem> ResultListTask { get; set; }
    }

    /// <summary>
    /// Save Planning
    /// </summary>
    public class SavePlanningService
    {
        /// <summary>
        /// Posts the month list.
        /// </summary>
        /// <param name="taskID">The task identifier.</param>
        /// <param name="resourceId">The resource identifier.</param>
        /// <param name="date">The date.</param>
        /// <returns></returns>
        public async static Task<bool> PostMonthList(int taskID, int resourceId, DateTime date)
        {
            // This sends ESGlobalSettings.UpdateList as the log entries, not a list passed in.
            try
            {
                int SourceofDataValue = (int)ESAnyWhere.SourceOfData.Windows;

                if (Device.OS == TargetPlatform.Android)
                {
                    SourceofDataValue = (int)ESAnyWhere.SourceOfData.Android;
                }

                InputLogTImeDataListNew InputLogTIme = new InputLogTImeDataListNew();
                InputLogTIme.MainTaskID = taskID;
                InputLogTIme.MainResourceID = resourceId;
                InputLogTIme.MainDate = App.Locator.Login.ConvertDateTime(date);
                InputLogTIme.SourceOfData = SourceofDataValue;
                InputLogTIme.CompID = App.Locator.Login.CurrentComapnyID;

                // When UpdateList is null, jsonData stays null and is serialized as JSON null.
                if(ESGlobalSettings.UpdateList != null)
                {
                    // Distinct drops repeated entries only by the element type's equality. If that
                    // type keeps the default reference equality, only the very same object listed
                    // twice is removed.
                    InputLogTIme.jsonData = ESGlobalSettings.UpdateList.Distinct().ToList();
                }
                
                string Input = JsonConvert.SerializeObject(InputLogTIme);

                if (Device.OS == TargetPlatform.Android)
                {
                    using (var httpClient = new HttpClient())
                    {
                        httpClient.Timeout = TimeSpan.FromMilliseconds(200000);
                        httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        var response = await httpClient.PostAsync(Constants.RestUrl + "LogInTIme.svc/GetJSonData", new StringContent(Input, Encoding.UTF8, "application/json"));
                        // Success means a 2xx status only. The body is read but not examined.
                        response.EnsureSuccessStatusCode();
                        await response.Content.ReadAsStringAsync();
                        return true;
                    }
                }
                else
                {
                    using (var httpClient = new HttpClient(new NativeMessageHandler()))
                    {
                        httpClient.Timeout = TimeSpan.FromMilliseconds(200000);
                        httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        var response = await httpClient.PostAsync(Constants.RestUrl + "LogInTIme.svc/GetJSonData", new StringContent(Input, Encoding.UTF8, "application/json"));
                        response.EnsureSuccessStatusCode();
                        await response.Content.ReadAsStringAsync();
                        return true;
                    }
                }
            }
            catch (Exception Ex)
            {
                // Network errors, bad status codes and serialization errors all come back as false
                // after a report.
                Insights.Report(Ex);
                return false;
            }
        }



        /// <summary>
        /// Posts the planning data list.
        /// </summary>
        /// <param name="taskID">The task identifier.</param>
        /// <param name="resourceId">The resource identifier.</param>
        /// <param name="date">The date.</param>
        /// <param name="pi">The pi.</param>
        /// <returns></returns>
        public async static Task<bool> PostPlanningDataList(int taskID, int resourceId, DateTime date, IList<PlanningItem> pi)
        {
            // Each PlanningItem becomes one entry stamped with the given task and resource IDs.
            // Only its date, hours and comments are copied.
            try
            {
                // Every platform other than Android reports the Windows source value, so new
                // platforms fall into that bucket unless this changes.
                int SourceofDataValue = (int)ESAnyWhere.SourceOfData.Windows;

                if (Device.OS == TargetPlatform.Android)
                {
                    SourceofDataValue = (int)ESAnyWhere.SourceOfData.Android;
                }

                InputLogTImeDataListNew InputLogTIme = new InputLogTImeDataListNew();
                InputLogTIme.MainTaskID = taskID;
                InputLogTIme.MainResourceID = resourceId;
                InputLogTIme.MainDate = App.Locator.Login.ConvertDateTime(date);
                InputLogTIme.SourceOfData = SourceofDataValue;
                InputLogTIme.CompID = App.Locator.Login.CurrentComapnyID;

               
                // When pi is null, jsonData stays null and the post still goes out with only the
                // header fields.
                if (pi != null)
                {
                    IList<InputLogTimeDataNew> data = new List<InputLogTimeDataNew>();

                    // pi.Count() is evaluated on every pass, and pi[i] needs an IList that
                    // supports indexing.
                    for (int i = 0; i < pi.Count(); i++)
                    {
                        data.Add(new InputLogTimeDataNew()
                        {
                            TaskID = taskID,
                            ResourceID = resourceId,
                            Date = App.Locator.Login.ConvertDateTime(pi[i].FromDate),
                            TimeSpentInHours = pi[i].Hours,
                            Comments = pi[i].Comments,
                        });
                    }

                    // InputLogTimeDataNew does not override equality, and each entry here is a new
                    // object. Distinct therefore removes nothing, so two items with the same date
                    // are both sent.
                    InputLogTIme.jsonData = data.Distinct().ToList();
                }


                string Input = JsonConvert.SerializeObject(InputLogTIme);

                if (Device.OS == TargetPlatform.Android)
                {
                    using (var httpClient = new HttpClient())
                    {
                        httpClient.Timeout = TimeSpan.FromMilliseconds(200000);
                        httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        var response = await httpClient.PostAsync(Constants.RestUrl + "LogInTIme.svc/GetJSonData", new StringContent(Input, Encoding.UTF8, "application/json"));
                        // A non-2xx status throws here and becomes false in the catch block.
                        response.EnsureSuccessStatusCode();
                        await response.Content.ReadAsStringAsync();
                        return true;
                    }
                }
                else
                {
                    using (var httpClient = new HttpClient(new NativeMessageHandler()))
                    {
                        httpClient.Timeout = TimeSpan.FromMilliseconds(200000);
                        httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        var response = await httpClient.PostAsync(Constants.RestUrl + "LogInTIme.svc/GetJSonData", new StringContent(Input, Encoding.UTF8, "application/json"));
                        response.EnsureSuccessStatusCode();
                        await response.Content.ReadAsStringAsync();
                        return true;
                    }
                }
            }
            catch (Exception Ex)
            {
                Insights.Report(Ex);
                return false;
            }
        }


    }

    /// <summary>
    /// InputLogTImeDataListNew
    /// </summary>
    public class InputLogTImeDataListNew
    {
        /// <summary>
        /// Gets or sets the main task identifier.
        /// </summary>
        public int MainTaskID { get; set; }

        /// <summary>
        /// Gets or sets the main resource identifier.
        /// </summary>
        public int MainResourceID { get; set; }

        /// <summary>
        /// Gets or sets the main date.
        /// </summary>
        public string MainDate { get; set; }


        /// <summary>
        /// Gets or sets the source of data.
        /// </summary>
        public int SourceOfData { get; set; }

        /// <summary>
        /// Gets or sets the json data.
        /// </summary>
        public IEnumerable<InputLogTimeDataNew> jsonData { get; set; }

        /// <summary>
        /// Gets or sets the comp identifier.
        /// </summary>
        public int CompID { get; set; }

    }


    /// <summary>
    /// InputLogTimeDataNew
    /// </summary>
    public class InputLogTimeDataNew
    {
        /// <summary>
        /// Gets or sets the task identifier.
        /// </summary>
        public int TaskID { get; set; }

        /// <summary>
        /// Gets or sets the resource identifier.
        /// </summary>
        public int ResourceID { get; set; }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// Gets or sets the time spent in hours.
        /// </summary>
        public double TimeSpentInHours { get; set; }

        /// <summary>
        /// Gets or sets the comments.
        /// </summary>
        public string Comments { get; set; }
    }

   

    /// <summary>
    /// SavePlanningDataInput
    /// </summary>
    public class SavePlanningDataInput
    {
        /// <summary>
        /// Gets or sets the main task identifier.
        /// </summary>
        public int MainTaskID { get; set; }

        /// <summary>
        /// Gets or sets the main resource identifier.
        /// </summary>
        public int MainResourceID { get; set; }

        /// <summary>
        /// Gets or sets the main date.
        /// </summary>
        public string MainDate { get; set; }

        /// <summary>
        /// Gets or sets the json data.
        /// </summary>
        public IEnumerable<PlanningItem> jsonData { get; set; }
    }
}
