/*
 * Calls the leave service for one employee: it reads leave balances, leave types and pending
 * requests, submits a new leave request and cancels one. Each call builds its URL from the
 * caller's arguments plus the company id held in App.Locator.Login, so that value must be current
 * before any call. iOS uses the default HttpClient handler and other platforms the
 * ModernHttpClient native handler; the two branches are otherwise the same. Json.NET parses
 * responses into the small classes at the end, and exceptions are reported to Insights and turned
 * into null, an empty string or a placeholder.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using Xamarin.Forms;
using System.Text;
using Newtonsoft.Json;
using ESAnywhere.Models;
using Xamarin;
using System.Net;




namespace ESAnywhere.Consumer
{
    public class LeaveBalanceRetrieve
    {
        /// <summary>
        /// Returns one of three results, and callers must handle all of them: the parsed balances;
        /// a list holding one zero balance with LeaveId 0 and no LeaveType, after a failed host
        /// name lookup; or null after any other exception.
        /// </summary>
        public static async Task<OverallLeaveBalance> GetOverallLeaveBalance(string ResourceID,int WorkLocation,DateTime currentDate)
        {
            try
            {
                if (Device.OS == TargetPlatform.iOS)
                {
                    using (var client = new HttpClient () { Timeout = TimeSpan.FromMilliseconds (200000) })
                    {
                        // Replaces the 200000 ms (200 s) timeout from the initializer, so this
                        // request gives up after 30 seconds.
                        client.Timeout = new TimeSpan (0, 0, 30);
                        // The relative path in the next line resolves against this base by
                        // replacing its last segment and query, which gives the same URL.
                        // CurrentDate goes as four-digit year, two-digit month and two-digit day,
                        // and ResourceID is not encoded.
                        client.BaseAddress = new Uri ("http://leave-service.example:8087/LeaveApplication.svc/GetLeaveBalance?ResourceID="+ ResourceID + "&WorkLocation=" + WorkLocation.ToString()+ "&CurrentDate="+currentDate.ToString("yyyy-MM-dd") + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        HttpResponseMessage response = await client.GetAsync ("GetLeaveBalance?ResourceID="+ResourceID +"&WorkLocation="+WorkLocation.ToString()+ "&CurrentDate="+currentDate.ToString("yyyy-MM-dd") + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        // The status code is not checked, so whatever body comes back is handed to
                        // the deserializer.
                        string json = response.Content.ReadAsStringAsync ().Result;
                        return JsonConvert.DeserializeObject<OverallLeaveBalance>(json);
                    }
                }
                else
                {
                    using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()) { Timeout = TimeSpan.FromMilliseconds(200000) })
                    {
                        client.Timeout = new TimeSpan (0, 0, 30);
                        client.BaseAddress = new Uri ("http://leave-service.example:8087/LeaveApplication.svc/GetLeaveBalance?ResourceID="+ ResourceID + "&WorkLocation=" + WorkLocation.ToString()+ "&CurrentDate="+currentDate.ToString("yyyy-MM-dd") + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        HttpResponseMessage response = await client.GetAsync ("GetLeaveBalance?ResourceID="+ResourceID +"&WorkLocation="+WorkLocation.ToString()+ "&CurrentDate="+currentDate.ToString("yyyy-MM-dd") + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        string json = response.Content.ReadAsStringAsync().Result;
                        return JsonConvert.DeserializeObject<OverallLeaveBalance>(json);
                    }
                }
            }
            catch(Exception e)
            {
                Insights.Report (e);
                // Only a WebException whose message text contains NameResolutionFailure gets the
                // placeholder result; any other wording falls through to null.
                if (e is WebException && e.Message.Contains("NameResolutionFailure"))
                {
                    List<LeaveTypeBalance> balances = new List<LeaveTypeBalance>();
                    balances.Add(new LeaveTypeBalance{ Balance = 0, LeaveId = 0 });
                    return new OverallLeaveBalance{ leavebalancelist = balances };
                }
                return null;
            }
        }

        /// <summary>
        /// Lists the leave types available to a resource at a work location, with the same 30 s
        /// timeout and URL scheme as the balance call. Any exception, including a failed lookup,
        /// gives null.
        /// </summary>
        public static async Task<LaeaveTypes> GetLeaveTypes(string ResourceID,int WorkLocation )
        {
            try
            {
                if (Device.OS == TargetPlatform.iOS)
                {
                    using (var client = new HttpClient () { Timeout = TimeSpan.FromMilliseconds (200000) })
                    {
                        client.Timeout = new TimeSpan (0, 0, 30);
                        client.BaseAddress = new Uri ("http://leave-service.example:8087/LeaveApplication.svc/GetLeaveTypes?ResourceID="+ ResourceID + "&WorkLocation=" + WorkLocation.ToString()+ "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        HttpResponseMessage response = await client.GetAsync ("GetLeaveTypes?ResourceID="+ ResourceID + "&WorkLocation=" + WorkLocation.ToString() + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        string json = response.Content.ReadAsStringAsync ().Result;
                        return JsonConvert.DeserializeObject<LaeaveTypes>(json);
                    }
                }
                else
                {
                    using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()) { Timeout = TimeSpan.FromMilliseconds(200000) })
                    {
                        client.Timeout = new TimeSpan (0, 0, 30);
                        client.BaseAddress = new Uri ("http://leave-service.example:8087/LeaveApplication.svc/GetLeaveTypes?ResourceID="+ ResourceID + "&WorkLocation=" + WorkLocation.ToString()+ "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        HttpResponseMessage response = await client.GetAsync ("GetLeaveTypes?ResourceID="+ResourceID +"&WorkLocation="+WorkLocation.ToString()+ "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        string json = response.Content.ReadAsStringAsync ().Result;
                        return JsonConvert.DeserializeObject<LaeaveTypes>(json);
                    }
                }
            }
            catch(Exception e)
            {
                Insights.Report (e);
                return null;
            }
        }
        /// <summary>
        /// Fills in company id and Source on the caller's object before sending, so the object is
        /// changed even if the post fails. Returns the response body, or an empty string on any
        /// failure.
        /// </summary>
        public static async Task<string> PostLeaveRequest(LeaveInputDetails details)
        {
            try
            {
                details.compID = App.Locator.Login.CurrentComapnyID;
                // Source marks the platform: 2 on iOS, 1 on any other.
                details.Source = 1;
                if (Device.OS == TargetPlatform.iOS)
                    details.Source = 2;

                // Serialized with the property names as written in LeaveInputDetails, such as
                // compID and leaveID, so renaming a property changes the JSON the service
                // receives.
                var detailsJson= JsonConvert.SerializeObject(details);
                if (Device.OS == TargetPlatform.iOS)
                {
                    using (var client = new HttpClient (){ Timeout = TimeSpan.FromMilliseconds (200000)})
                    {
                        // Asks for a JSON reply, while the body goes as UTF-8 JSON through the
                        // StringContent below. No timeout override here, so the 200 s limit holds.
                        client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                        HttpResponseMessage response = await client.PostAsync ("http://leave-service.example:8087/LeaveApplication.svc/InsertLeaveRequest", new StringContent(detailsJson, Encoding.UTF8, "application/json"));
                        // Throws for any non-2xx status, which the catch turns into an empty
                        // string, so "" covers both network and server errors.
                        response.EnsureSuccessStatusCode ();
                        return await response.Content.ReadAsStringAsync ();
                    }
                }
                else
                {
                    using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()) { Timeout = TimeSpan.FromMilliseconds(200000) })
                    {
                        client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                        HttpResponseMessage response = await client.PostAsync ("http://leave-service.example:8087/LeaveApplication.svc/InsertLeaveRequest", new StringContent(detailsJson, Encoding.UTF8, "application/json"));
                        response.EnsureSuccessStatusCode ();
                        return await response.Content.ReadAsStringAsync ();
                    }
                }
            }
            catch(Exception e)
            {
                Insights.Report (e);
                return "";
            }
        }
        /// <summary>
        /// Fetches the resource's pending leave requests, or null on any exception. Unlike the
        /// balance and type calls, it keeps the 200 s timeout.
        /// </summary>
        public static async Task<PendingRequests> GetPendingRequests(string ResourceID,int WorkLocation)
        {
            try
            {
                if (Device.OS == TargetPlatform.iOS)
                {
                    using (var client = new HttpClient () { Timeout = TimeSpan.FromMilliseconds (200000) })
                    {
                        client.BaseAddress = new Uri ("http://leave-service.example:8087/LeaveApplication.svc/GetPendingRequest?ResourceID="+ ResourceID + "&WorkLocation=" + WorkLocation+ "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        HttpResponseMessage response = await client.GetAsync ("GetPendingRequest?ResourceID=" +ResourceID +"&WorkLocation=" + WorkLocation+ "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        // As in the other reads, the body is parsed without checking the status
                        // code.
                        string json = response.Content.ReadAsStringAsync ().Result;
                        return JsonConvert.DeserializeObject<PendingRequests>(json);
                    }
                }
                else
                {
                    using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()) { Timeout = TimeSpan.FromMilliseconds(200000) })
                    {
                        client.BaseAddress = new Uri ("http://leave-service.example:8087/LeaveApplication.svc/GetPendingRequest?ResourceID="+ ResourceID + "&WorkLocation=" + WorkLocation+ "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        HttpResponseMessage response = await client.GetAsync ("GetPendingRequest?ResourceID=" +ResourceID +"&WorkLocation=" + WorkLocation+ "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        string json = response.Content.ReadAsStringAsync ().Result;
                        return JsonConvert.DeserializeObject<PendingRequests>(json);
                    }
                }
            }
            catch(Exception e)
            {
                Insights.Report (e);
                return null;
            }
        }
        /// <summary>
        /// Asks the service to cancel the request with the given TransactionID. Returns "1" when
        /// the service confirms, "0" when it answers otherwise, and null when an exception is
        /// thrown, so null and "0" mean different things.
        /// </summary>
        public static async Task<string> CancelLeaveRequest(string ResourceID,int WorkLocation,int TransactionID,string Reason)
        {
            try
            {
                // Reason is free text placed in the query, so it is URL-encoded first: "not needed
                // & sorry" becomes "not+needed+%26+sorry", which keeps the ampersand from starting
                // a new parameter.
                Reason = WebUtility.UrlEncode(Reason);
                if (Device.OS == TargetPlatform.iOS)
                {
                    using (var client = new HttpClient () { Timeout = TimeSpan.FromMilliseconds (200000) })
                    {
                        client.BaseAddress = new Uri ("http://leave-service.example:8087/LeaveApplication.svc/LeaveCancelRequest?ResourceID="+ ResourceID + "&TransactionID="+ TransactionID + "&WorkLocation=" + WorkLocation + "&Reason="+Reason + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        HttpResponseMessage response = await client.GetAsync ("LeaveCancelRequest?ResourceID=" +ResourceID + "&TransactionID="+ TransactionID + "&WorkLocation=" + WorkLocation+ "&Reason="+Reason + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        // Success needs both a 2xx status and a body equal to 1 once surrounding
                        // double quotes are trimmed. The quoted JSON string "1" and a bare 1 both
                        // count; "01" or "1 " do not.
                        if (response.IsSuccessStatusCode && response.Content.ReadAsStringAsync().Result.Trim('"') == "1")
                        {
                            return "1";
                        }
                        else
                            return "0";
                    }
                }
                else
                {
                    using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()) { Timeout = TimeSpan.FromMilliseconds(200000) })
                    {
                        client.BaseAddress = new Uri ("http://leave-service.example:8087/LeaveApplication.svc/LeaveCancelRequest?ResourceID="+ ResourceID + "&TransactionID="+ TransactionID + "&WorkLocation=" + WorkLocation + "&Reason="+Reason + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        HttpResponseMessage response = await client.GetAsync ("LeaveCancelRequest?ResourceID=" +ResourceID + "&TransactionID="+ TransactionID + "&WorkLocation=" + WorkLocation+ "&Reason="+Reason + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        if (response.IsSuccessStatusCode && response.Content.ReadAsStringAsync().Result.Trim('"') == "1")
                        {
                            return "1";
                        }
                        else
                            return "0";
                    }
                }
            }
            catch(Exception e)
            {
                Insights.Report (e);
                return null;
            }
        }


    }
    /// <summary>
    /// One leave type's balance as returned in the balance list; Balance is a double, so fractional
    /// values survive.
    /// </summary>
    public class LeaveTypeBalance
    {
        public string LeaveType { get; set; }
        public double Balance { get; set; }
        public int LeaveId{get;set;}
    }
    /// <summary>
    /// Wraps the list so the JSON object's leavebalancelist array maps onto it; Json.NET matches
    /// property names regardless of case when reading.
    /// </summary>
    public class OverallLeaveBalance
    {
        public IList<LeaveTypeBalance> leavebalancelist { get; set; }

    }
    /// <summary>
    /// Body of the InsertLeaveRequest post. StartDate and EndDate are strings sent exactly as the
    /// caller formats them, and PostLeaveRequest overwrites compID and Source.
    /// </summary>
    public class LeaveInputDetails
    {
        public int ResourceID { get; set; }
        public int WorkLocation { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int leaveID { get; set; }
        public string Reason { get; set; }
        public double AppliedLeaveBalance { get; set; }
        public int AdvanceLeave { get; set; }
        public bool YesNoValue { get; set; }
        public int compID{ get; set; }
        public int Source { get; set; }
    }
    /// <summary>
    /// Response wrapper whose pendingRequests array maps to LeaveCancel entries.
    /// </summary>
    public class PendingRequests
    {
        public IList<LeaveCancel> pendingRequests { get; set; }
    }
    /// <summary>
    /// Response wrapper for GetLeaveTypes, holding the leaveTypes array.
    /// </summary>
    public class LaeaveTypes
    {
        public IList<LeaveType> leaveTypes { get; set; }
    }
    public class LeaveType
    {
        public string leaveType { get; set; }
        public int LeaveID { get; set; }
    }

    
}
