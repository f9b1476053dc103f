/*
 * Calls the PartialLeave.svc REST service to check whether partial leave is allocated for the
 * signed-in resource, to fetch partial leave details for a date range, and to submit a leave
 * request; the classes after PartialLeaveRetrieve are the JSON shapes those calls read. The two
 * GET methods build their URLs from Constants.RestUrl, the ResourceID in
 * ESGlobalSettings.authentication and App.Locator.Login.CurrentComapnyID, so login state must be
 * set before they run. On Android a default HttpClient is used, and elsewhere one built on
 * NativeMessageHandler; both branches send the same request. Exceptions are reported to Insights
 * and become null for the reads or false for the apply, and are not rethrown.
 */
#region USING DIRECTIVES
using ESAnywhere.Models;
using ModernHttpClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin;
using System.Net.Http.Headers;

#endregion

namespace ESAnywhere.Consumer
{
    /// <summary>
    /// PartialLeave 
    /// </summary>
    public class PartialLeaveRetrieve
    {

        /// <summary>
        /// Checks for partial leave.
        /// </summary>
        /// <returns></returns>
        public async static Task<LeaveTypesWithCheck> CheckPartialLeave()
        {
            try
            {
                // Android uses the default HttpClient handler, and every other platform gets
                // ModernHttpClient's NativeMessageHandler; the two branches otherwise send the
                // same request.
                if (Device.OS == TargetPlatform.Android)
                {
                    using (var client = new HttpClient())
                    {
                        client.Timeout = TimeSpan.FromMilliseconds(200000);
                        // This second assignment replaces the one above, so the request times out
                        // after 30 seconds, not 200 seconds.
                        client.Timeout = new TimeSpan(0, 0, 30);
                        // BaseAddress already holds the full path and query, and URI resolution of
                        // the relative string below replaces the last path segment and the query.
                        // For ResourceID 7 and CompID 2 the request therefore goes to RestUrl +
                        // PartialLeave.svc/IsPartialAllocated?ResourceID=7&CompID=2.
                        client.BaseAddress = new Uri(Constants.RestUrl + "PartialLeave.svc/IsPartialAllocated?ResourceID=" + ESGlobalSettings.authentication.ResourceID 
                            + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        var response = await client.GetAsync("IsPartialAllocated?ResourceID=" + ESGlobalSettings.authentication.ResourceID 
                            + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        // The status code is not checked here, so whatever body arrives is
                        // deserialized; a body that cannot be parsed as LeaveTypesWithCheck throws
                        // into the catch block.
                        return JsonConvert.DeserializeObject<LeaveTypesWithCheck>(response.Content.ReadAsStringAsync().Result);
                    }
                }
                else
                {
                    using (var client = new HttpClient(new NativeMessageHandler()))
                    {
                        client.Timeout = TimeSpan.FromMilliseconds(200000);
                        client.Timeout = new TimeSpan(0, 0, 30);
                        client.BaseAddress = new Uri(Constants.RestUrl + "PartialLeave.svc/IsPartialAllocated?ResourceID=" + ESGlobalSettings.authentication.ResourceID 
                            + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        var response = await client.GetAsync("IsPartialAllocated?ResourceID=" + ESGlobalSettings.authentication.ResourceID 
                            + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        return JsonConvert.DeserializeObject<LeaveTypesWithCheck>(response.Content.ReadAsStringAsync().Result);
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any failure, including a null authentication object, a timeout or a parse error,
                // is reported to Insights, and the caller gets null, so callers must null-check
                // the result.
                Insights.Report(Ex);
                return null;
            }
        }


        /// <summary>
        /// Gets the partial leave.
        /// </summary>
        /// <param name="StartDate">The start date.</param>
        /// <param name="EndDate">The end date.</param>
        /// <returns></returns>
        public async static Task<PartialLeaveList> GetPartialLeave(string StartDate,string EndDate)
        {
            try
            {
                if (Device.OS == TargetPlatform.Android)
                {
                    using (var client = new HttpClient())
                    {
                        client.Timeout = TimeSpan.FromMilliseconds(200000);
                        // As in CheckPartialLeave, the 30-second value overwrites the 200-second
                        // one.
                        client.Timeout = new TimeSpan(0, 0, 30);
                        // StartDate and EndDate are concatenated into the query exactly as passed,
                        // with no escaping or formatting. They appear in both BaseAddress and the
                        // relative request, which resolves to the same GetPartialLeaveDetails URL.
                        client.BaseAddress = new Uri(Constants.RestUrl + "PartialLeave.svc/GetPartialLeaveDetails?ResourceID=" + ESGlobalSettings.authentication.ResourceID 
                            + "&StartDate=" + StartDate
                            + "&EndDate=" + EndDate
                            + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        var response = await client.GetAsync("GetPartialLeaveDetails?ResourceID=" + ESGlobalSettings.authentication.ResourceID 
                            + "&StartDate=" + StartDate
                            + "&EndDate=" + EndDate
                            + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        // The response status is not raised, so the body is parsed whatever the
                        // status; a parse failure ends in the catch block and yields null.
                        return JsonConvert.DeserializeObject<PartialLeaveList>(response.Content.ReadAsStringAsync().Result);
                    }
                }
                else
                {
                    // This non-Android branch uses the same URL and parsing, sent through
                    // NativeMessageHandler.
                    using (var client = new HttpClient(new NativeMessageHandler()))
                    {
                        client.Timeout = TimeSpan.FromMilliseconds(200000);
                        client.Timeout = new TimeSpan(0, 0, 30);
                        client.BaseAddress = new Uri(Constants.RestUrl + "PartialLeave.svc/GetPartialLeaveDetails?ResourceID=" + ESGlobalSettings.authentication.ResourceID 
                            + "&StartDate=" + StartDate
                            + "&EndDate=" + EndDate
                            + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        var response = await client.GetAsync("GetPartialLeaveDetails?ResourceID=" + ESGlobalSettings.authentication.ResourceID 
                            + "&StartDate=" + StartDate 
                            + "&EndDate=" + EndDate
                            + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        return JsonConvert.DeserializeObject<PartialLeaveList>(response.Content.ReadAsStringAsync().Result);
                    }
                }
            }
            catch (Exception Ex)
            {
                // DeserializeObject also returns null for an empty body, so a null result can mean
                // either a failure or an empty response.
                Insights.Report(Ex);
                return null;
            }
        }

        /// <summary>
        /// Applies the partial leave.
        /// </summary>
        /// <param name="leaveApplication">The leave application.</param>
        /// <returns></returns>
        public async static Task<bool> ApplyPartialLeave(object leaveApplication)
        {
             try
             {
                 // The application object is serialized with Json.NET's default settings, so its
                 // public property names become the JSON field names the service receives.
                 string PartialLeaveInput = JsonConvert.SerializeObject(leaveApplication);

                 if (Device.OS == TargetPlatform.Android)
                 {
                     using (var httpClient = new HttpClient())
                     {
                         // Unlike the GET methods, this call keeps the 200-second (200000 ms)
                         // timeout, because no later assignment overrides it.
                         httpClient.Timeout = TimeSpan.FromMilliseconds(200000);
                         httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                         // The POST goes to the absolute URL RestUrl +
                         // PartialLeave.svc/InsertLeaveRequest with a UTF-8 JSON body; no
                         // BaseAddress is set.
                         var response = await httpClient.PostAsync(Constants.RestUrl + "PartialLeave.svc/InsertLeaveRequest", new StringContent(PartialLeaveInput, Encoding.UTF8, "application/json"));
                         // A non-2xx status throws HttpRequestException here, and the catch turns
                         // it into false.
                         response.EnsureSuccessStatusCode();
                         // The response body is read but discarded, so success is judged only by
                         // the status code.
                         await response.Content.ReadAsStringAsync();
                         return true;
                     }
                 }
                 else
                 {
                     // This is the same POST on non-Android platforms, sent through
                     // NativeMessageHandler.
                     using (var httpClient = new HttpClient(new NativeMessageHandler()))
                     {
                         httpClient.Timeout = TimeSpan.FromMilliseconds(200000);
                         httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                         var response = await httpClient.PostAsync(Constants.RestUrl + "PartialLeave.svc/InsertLeaveRequest", new StringContent(PartialLeaveInput, Encoding.UTF8, "application/json"));
                         response.EnsureSuccessStatusCode();
                         await response.Content.ReadAsStringAsync();
                         return true;
                     }
                 }
             }
             catch (Exception Ex)
             {
                 // Every failure, including serialization errors, timeouts and error statuses, is
                 // reported to Insights and returned as false rather than thrown to the caller.
                 Insights.Report(Ex);
                 return false;
             }
        }
    }

   

    /// <summary>
    /// PartialLeaveDetails
    /// </summary>
    public class PartialLeaveDetails
    {
        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// Gets or sets the day.
        /// </summary>
        public string Day { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether this instance is holiday.
        /// </summary>
        public int IsHoliday { get; set; }


        /// <summary>
        /// Gets or sets the work hours.
        /// </summary>
        public double WorkHours { get; set; }

        /// <summary>
        /// Gets or sets the leave hours.
        /// </summary>
        public double LeaveHours { get; set; }
    }

    /// <summary>
    /// PartialLeaveList
    /// </summary>
    public class PartialLeaveList
    {
        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the partial leave list_ main.
        /// </summary>
        public IList<PartialLeaveDetails> PartialLeaveList_Main { get; set; }
    }


    /// <summary>
    /// LeaveTypesWithCheck
    /// </summary>
    public class LeaveTypesWithCheck
    {
        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the leave types.
        /// </summary>
        public LaeaveTypes leaveTypes { get; set; }


        /// <summary>
        /// Gets or sets the leave balance.
        /// </summary>
        public double leaveBalance { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is partial.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is partial; otherwise, <c>false</c>.
        /// </value>
        public bool isPartial { get; set; }
    }
}
