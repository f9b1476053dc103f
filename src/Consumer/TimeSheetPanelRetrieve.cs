/*
 * Fetches per-day total times for a resource and date from the TimeSheetTotalTimceCalc.svc service
 * and deserializes them into the nested result classes. The date is formatted by
 * App.Locator.Login.ConvertDateTime, and the company ID comes from App.Locator.Login, so a
 * logged-in session must exist before the call. Failures are reported to Insights and returned as
 * null.
 */
using ESAnywhere.Models;
using ModernHttpClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin;

namespace ESAnywhere.Consumer
{
    public class TimeSheetPanelRetrieve
    {
        /// <summary>
        /// This is the JSON shape the service returns, with a list of date and total-time rows
        /// under ResultList.
        /// </summary>
        public class TimeSheetTotalCalcResult
        {
            public IList<TimeSheetTotalCalcResultDetails> ResultList { get; set; }
        }

        public class TimeSheetTotalCalcResultDetails
        {
            /// <summary>
            /// Gets or sets the total time.
            /// </summary>
            public double TotalTime { get; set; }

            /// <summary>
            /// Gets or sets the date.
            /// </summary>
            public DateTime Date { get; set; }
        }

        /// <summary>
        /// Gets the week totals for the specified date.
        /// </summary>
        /// <param name="dt">The dt.</param>
        /// <param name="resourceID">The resource identifier.</param>
        /// <returns></returns>
        public async static Task<TimeSheetTotalCalcResult> GetWeeKDataList(DateTime dt,string resourceID)
        {
            try
            {
                // ConvertDateTime formats the date before it is placed, unescaped, in the query,
                // and the resource and company IDs are also concatenated as they are.
                var date = App.Locator.Login.ConvertDateTime(dt);

                if (Device.OS == TargetPlatform.Android)
                {
                    using (var client = new HttpClient())
                    {
                        // Only one timeout is set here, so requests wait up to 200 seconds (200000
                        // ms).
                        client.Timeout = System.TimeSpan.FromMilliseconds(200000);

                        string url = Constants.RestUrl + "TimeSheetTotalTimceCalc.svc/GetTimesheetTotalCalc?ResourceID="+ resourceID +
                "&InputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID;

                        // BaseAddress holds the full service URL, and URI resolution of the
                        // relative theUrl below replaces its last segment and query, so the GET
                        // reaches the same GetTimesheetTotalCalc address.
                        client.BaseAddress = new Uri(url);

                        var theUrl = "GetTimesheetTotalCalc?ResourceID=" + resourceID +
                           "&InputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID;


                        var response = await client.GetAsync(theUrl);
                        // The status code is not checked, so the body is deserialized whatever the
                        // status; a body that fails to parse throws into the catch block.
                        return JsonConvert.DeserializeObject<TimeSheetTotalCalcResult>(response.Content.ReadAsStringAsync().Result);

                    }
                }
                else
                {

                    // Non-Android platforms send the identical request through
                    // NativeMessageHandler.
                    using (var client = new HttpClient(new NativeMessageHandler()))
                    {
                        client.Timeout = TimeSpan.FromMilliseconds(200000);

                        string url = Constants.RestUrl + "TimeSheetTotalTimceCalc.svc/GetTimesheetTotalCalc?ResourceID="+ resourceID +
                "&InputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID;

                        client.BaseAddress = new Uri(url);

                        var theUrl = "GetTimesheetTotalCalc?ResourceID=" + resourceID +
                            "&InputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID;


                        var response = await client.GetAsync(theUrl);
                        return JsonConvert.DeserializeObject<TimeSheetTotalCalcResult>(response.Content.ReadAsStringAsync().Result);
                    }
                }
            }
            catch (Exception Ex)
            {
                // Errors are reported to Insights, and the caller receives null.
                Insights.Report(Ex);
                return null;
            }
        }
    }
}
