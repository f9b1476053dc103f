/*
 * Static wrappers around a timesheet web service for submitting, recalling, reading status,
 * approval history and weekly breakdowns, and editing or deleting task entries. Each method turns
 * the date into a query value with App.Locator.Login.ConvertDateTime and adds the resource ID and
 * App.Locator.Login.CurrentComapnyID. It then sends one GET through a new HttpClient with a
 * 200-second timeout: the default handler on iOS, NativeMessageHandler elsewhere. Replies are read
 * as JSON into the nested classes or searched for the word success. No method throws: any
 * exception goes to Insights.Report and a fallback of false, 3 or null is returned.
 */
using System;		
using System.Collections.Generic;		
using System.Linq;		
using System.Threading.Tasks;		
using ESAnywhere.ESProperties;		
using Newtonsoft.Json;		
using Xamarin.Forms;		
using System.Net.Http;		
using ESAnywhere.UserDialogs;
using ModernHttpClient;
using System.Net;
using System.Globalization;
using Xamarin;

namespace ESAnywhere.Consumer
{
	public class WeeksDataRetrieve
	{
		/// <summary>
		/// Fixed en-US culture shared by every Result, so dates parse and print the same way
		/// whatever the device culture is.
		/// </summary>
		public static CultureInfo myCI = new CultureInfo("en-US");

		/// <summary>
		/// Root of the GetTimeBreakUPDetails reply: one Result per day in ResultList, plus a
		/// message from the service.
		/// </summary>
		public class FinalResult
		{
			public IList<Result> ResultList { get; set; }

			public String ResultMessage { get; set; }

			public FinalResult()
			{

			}

		}

		public class Result
		{
			/// <summary>
			/// Raw date text as it came from JSON; it is only parsed when Date is read.
			/// </summary>
			String _date;

			public double Hours { get; set; }

			public String Day { get; set; }

			/// <summary>
			/// The setter stores the text untouched; the getter parses it with myCI and reformats
			/// it on every read, so "3/15/2016" comes back as "15-Mar-2016". A null value reads as
			/// "01-Jan-0001" because Convert.ToDateTime returns DateTime.MinValue for null, while
			/// text that does not parse throws FormatException from the getter itself.
			/// </summary>
			public String Date
			{
				get
				{
					return Convert.ToDateTime(_date, myCI).ToString("dd-MMM-yyyy", myCI);
				}
				set
				{
					_date = value;
				}
			}

			/// <summary>
			/// Task lines for this day, each carrying its own TaskHours.
			/// </summary>
			public IList<ResultDetails> ResultList { get; set; }

			public Result()
			{

			}

		}

		/// <summary>
		/// One task line of a day; unlike Result.Date, its Date is kept exactly as received and
		/// never reformatted.
		/// </summary>
		public class ResultDetails
		{
			public String CustomerName { get; set; }

			public int CustomerID { get; set; }

			public String ActivityName { get; set; }

			public int ActivityID { get; set; }

			public String ProjectName { get; set; }

			public int ProjectID { get; set; }

			public String TaskName { get; set; }

			public int TaskID { get; set; }

			public double TaskHours { get; set; }

			public String ApproverComments { get; set; }

			public String UserComments { get; set; }

			public String Date { get; set; }
		}

		/// <summary>
		/// Reply of the TimesheetSubmit endpoint, read by both ApproverSubmit and Recall; Message
		/// carries the outcome text that Recall matches on.
		/// </summary>
		public class SubmitRecallMail
		{
			public bool Submitted { get; set; }

			public bool MailSent { get; set; }

			public String Message { get; set; }
		}

		/// <summary>
		/// Status flags arrive as strings, not booleans, and GetTimeSheetStatus passes them on
		/// unconverted.
		/// </summary>
		public class SubmitRecallStatus
		{
			public string Submitted { get; set; }

			public string Approved { get; set; }

			public string Rejected { get; set; }

			public string Recall { get; set; }

			public string UnFreezed { get; set; }
		}

		public class ApprovalTaskList
		{
			public IList<ApprovalTrackDetails> ApprovalTaskListDetails { get; set; }
		}

		/// <summary>
		/// One approval-history row; DateTIme is kept as the text the service sent.
		/// </summary>
		public class ApprovalTrackDetails
		{
			public string DateTIme { get; set; }

			public string Status { get; set; }

			public string Comments { get; set; }
		}

		/// <summary>
		/// Submits, or when isResubmit is true resubmits, the timesheet for the given date: BtnText
		/// becomes "Submit" or "ReSubmit" with intID=1. Returns true only when the reply has both
		/// Submitted and MailSent true; a submit without the mail, a null reply or any exception
		/// yields false.
		/// </summary>
		public static async Task<bool> ApproverSubmit(DateTime dt, string resourceID, bool isResubmit, string userComments)
		{
			try
			{
				var date = App.Locator.Login.ConvertDateTime(dt);

				string submitUrl = "Submit";

				if (isResubmit)
				{
					submitUrl = "ReSubmit";
				}

				// Only the free-text comment is URL-encoded, so spaces, & or = in it cannot split
				// the query; resourceID and the date are inserted as they are.
				userComments = WebUtility.UrlEncode(userComments);

				#region Check Platform

				// Both branches build the same request and differ only in the message handler the
				// HttpClient uses.
				if (Device.OS == TargetPlatform.iOS)
				{
					// 200000 ms is 200 seconds; the client is created and disposed within this one
					// call.
					using (var client = new HttpClient()
					{
						Timeout = TimeSpan.FromMilliseconds(200000)
					})
					{
						// Resolving the relative path given to GetAsync against this base replaces
						// its last segment and its query, so the request goes to
						// /SubmitRecall.svc/TimesheetSubmit carrying only the query passed to
						// GetAsync; the query written here is discarded.
						client.BaseAddress = new Uri("http://timesheet.example:8087/SubmitRecall.svc/TimesheetSubmit?intResourceID=" + resourceID + "&dtInputDate=" + date + "&intID=1&BtnText=" + submitUrl + "&UserComments=" + userComments + "&CompID=" + App.Locator.Login.CurrentComapnyID);

						var response = await client.GetAsync("TimesheetSubmit?intResourceID=" + resourceID + "&dtInputDate=" + date + "&intID=1&BtnText=" + submitUrl + "&UserComments=" + userComments+ "&CompID=" + App.Locator.Login.CurrentComapnyID);

						// Result blocks until the body is read. If the body deserializes to null,
						// reading MailSent throws, and the catch turns that into false.
						var submitRequest = JsonConvert.DeserializeObject<SubmitRecallMail>(response.Content.ReadAsStringAsync().Result);

						if (submitRequest.MailSent == true && submitRequest.Submitted == true)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
				}
				else
				{

					using (var client = new HttpClient(new NativeMessageHandler())
					{
						Timeout = TimeSpan.FromMilliseconds(200000)
					})
					{
						client.BaseAddress = new Uri("http://timesheet.example:8087/SubmitRecall.svc/TimesheetSubmit?intResourceID=" + resourceID +  "&dtInputDate=" + date + "&intID=1&BtnText=" + submitUrl +"&UserComments=" + userComments+ "&CompID=" + App.Locator.Login.CurrentComapnyID);

						var response = await client.GetAsync("TimesheetSubmit?intResourceID=" + resourceID +  "&dtInputDate=" + date + "&intID=1&BtnText=" + submitUrl +"&UserComments=" + userComments+ "&CompID=" + App.Locator.Login.CurrentComapnyID );

						var submitRequest = JsonConvert.DeserializeObject<SubmitRecallMail>(response.Content.ReadAsStringAsync().Result);

						if (submitRequest.MailSent == true && submitRequest.Submitted == true)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
				}

				#endregion
			}
			catch (Exception ex)
			{
				Insights.Report(ex);
				return false;
			}
		}

		/// <summary>
		/// Asks the service to recall the timesheet for the given date (intID=4, BtnText=Recall,
		/// empty comments) and maps the reply to a code: 0 recalled, 1 approved, 2 rejected, 3
		/// anything else. A null Message or any thrown exception also gives 3, so 3 covers both an
		/// unexpected reply and an error.
		/// </summary>
		public static async Task<int> Recall(DateTime dt, String resourceID)
		{
			try
			{
				var date = App.Locator.Login.ConvertDateTime(dt);
				#region Check Platform

				if (Device.OS == TargetPlatform.iOS)
				{
					using (var client = new HttpClient()
					{
						Timeout = TimeSpan.FromMilliseconds(200000)
					})
					{
						client.BaseAddress = new Uri("http://timesheet.example:8087/SubmitRecall.svc/TimesheetSubmit?intResourceID=" + resourceID +  "&dtInputDate=" + date + "&intID=4&BtnText=Recall&UserComments=&CompID=" + App.Locator.Login.CurrentComapnyID);

						var response = await client.GetAsync("TimesheetSubmit?intResourceID=" + resourceID + "&dtInputDate=" + date + "&intID=4&BtnText=Recall&UserComments=&CompID=" + App.Locator.Login.CurrentComapnyID);

						var recalledRequest = JsonConvert.DeserializeObject<SubmitRecallMail>(response.Content.ReadAsStringAsync().Result);

						// Message is compared after ToLower, so "Recalled" matches;
						// Submitted=false with Message "Approved" falls to the second branch and
						// returns 1, while Submitted=true with "Approved" matches no branch and
						// returns 3.
						if (recalledRequest.Submitted == true && recalledRequest.Message.ToLower() == "recalled")
						{
							return 0;
						}
						else if (recalledRequest.Submitted == false && recalledRequest.Message.ToLower() == "approved")
						{
							return 1;
						}
						else if (recalledRequest.Submitted == false && recalledRequest.Message.ToLower() == "rejected")
						{
							return 2;
						}
						else
						{
							return 3;
						}
					}
				}
				else
				{

					using (var client = new HttpClient(new NativeMessageHandler())
					{
						Timeout = TimeSpan.FromMilliseconds(200000)
					})
					{
						client.BaseAddress = new Uri("http://timesheet.example:8087/SubmitRecall.svc/TimesheetSubmit?intResourceID=" + resourceID + "&dtInputDate=" + date + "&intID=4&BtnText=Recall&UserComments=&CompID=" + App.Locator.Login.CurrentComapnyID);

						var response = await client.GetAsync("TimesheetSubmit?intResourceID=" + resourceID +  "&dtInputDate=" + date + "&intID=4&BtnText=Recall&UserComments=&CompID=" + App.Locator.Login.CurrentComapnyID);

						var recalledRequest = JsonConvert.DeserializeObject<SubmitRecallMail>(response.Content.ReadAsStringAsync().Result);

						if (recalledRequest.Submitted == true && recalledRequest.Message.ToLower() == "recalled")
						{
							return 0;
						}
						else if (recalledRequest.Submitted == false && recalledRequest.Message.ToLower() == "approved")
						{
							return 1;
						}
						else if (recalledRequest.Submitted == false && recalledRequest.Message.ToLower() == "rejected")
						{
							return 2;
						}
						else
						{
							return 3;
						}
					}
				}

				#endregion
			}
			catch (Exception ex)
			{
				Insights.Report(ex);
				return 3;
			}
		}


		/// <summary>
		/// Fetches the approval history for the resource and date; returns null after any
		/// exception, so callers must null-check before reading ApprovalTaskListDetails.
		/// </summary>
		public static async Task<ApprovalTaskList> ApproverTrail(DateTime dt, string resourceID)
		{
			try
			{
				var date = App.Locator.Login.ConvertDateTime(dt);
				#region Check Platform

				if (Device.OS == TargetPlatform.iOS)
				{
					using (var client = new HttpClient()
					{
						Timeout = TimeSpan.FromMilliseconds(200000)
					})
					{
						client.BaseAddress = new Uri("http://timesheet.example:8087/SubmitRecall.svc/GetApprovalTrack?ResourceID=" + resourceID + "&InputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID);

						// GetApprovalTrack takes ResourceID and InputDate, not the intResourceID
						// and dtInputDate names used by the TimesheetSubmit and TimesheetStatus
						// calls.
						var response = await client.GetAsync("GetApprovalTrack?ResourceID=" + resourceID + "&InputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID);

						return JsonConvert.DeserializeObject<ApprovalTaskList>(response.Content.ReadAsStringAsync().Result);

					}
				}
				else
				{

					using (var client = new HttpClient(new NativeMessageHandler())
					{
						Timeout = TimeSpan.FromMilliseconds(200000)
					})
					{
						client.BaseAddress = new Uri("http://timesheet.example:8087/SubmitRecall.svc/GetApprovalTrack?ResourceID=" + resourceID +  "&InputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID);

						var response = await client.GetAsync("GetApprovalTrack?ResourceID=" + resourceID + "&InputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID);

						return JsonConvert.DeserializeObject<ApprovalTaskList>(response.Content.ReadAsStringAsync().Result);
					}
				}

				#endregion
			}
			catch (Exception ex)
			{
				Insights.Report(ex);
				return null;
			}
		}

		/// <summary>
		/// Reads the status strings for the resource and date from TimesheetStatus; returns null
		/// after any exception.
		/// </summary>
		public static async Task<SubmitRecallStatus> GetTimeSheetStatus(DateTime dt, String resourceID)
		{

			try
			{
				var date = App.Locator.Login.ConvertDateTime(dt);
				#region Check Platform

				if (Device.OS == TargetPlatform.iOS)
				{
					using (var client = new HttpClient()
					{
						Timeout = TimeSpan.FromMilliseconds(200000)
					})
					{
						client.BaseAddress = new Uri("http://timesheet.example:8087/SubmitRecall.svc/TimesheetStatus?intResourceID=" + resourceID + "&dtInputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID);


						var response = await client.GetAsync("TimesheetStatus?intResourceID=" + resourceID + "&dtInputDate=" + date+ "&CompID=" + App.Locator.Login.CurrentComapnyID);

						return JsonConvert.DeserializeObject<SubmitRecallStatus>(response.Content.ReadAsStringAsync().Result);

					}
				}
				else
				{

					using (var client = new HttpClient(new NativeMessageHandler())
					{
						Timeout = TimeSpan.FromMilliseconds(200000)
					})
					{
						client.BaseAddress = new Uri("http://timesheet.example:8087/SubmitRecall.svc/TimesheetStatus?intResourceID=" + resourceID + "&dtInputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID);


						var response = await client.GetAsync("TimesheetStatus?intResourceID=" + resourceID + "&dtInputDate=" + date+ "&CompID=" + App.Locator.Login.CurrentComapnyID);

						return JsonConvert.DeserializeObject<SubmitRecallStatus>(response.Content.ReadAsStringAsync().Result);
					}
				}

				#endregion
			}
			catch (Exception ex)
			{
				Insights.Report(ex);
				return null;
			}
		}

		/// <summary>
		/// Fetches the day-by-day breakdown from TimesheetBreakup.svc as a FinalResult, or null
		/// after any exception. Each Result keeps its raw date, so a bad date from the service
		/// fails only later, when Date is read outside this catch.
		/// </summary>
		public static async Task<FinalResult> GetWeeKDataList(DateTime dt, String resourceID)
		{
			try
			{
				var date = App.Locator.Login.ConvertDateTime(dt);
				#region Check Platform

				if (Device.OS == TargetPlatform.iOS)
				{
					using (var client = new HttpClient()
					{
						Timeout = TimeSpan.FromMilliseconds(200000)
					})
					{
						client.BaseAddress = new Uri("http://timesheet.example:8087/TimesheetBreakup.svc/GetTimeBreakUPDetails?ResourceID=" + resourceID + "&InputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID);


						var response = await client.GetAsync("GetTimeBreakUPDetails?ResourceID=" + resourceID + "&InputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID);

						return JsonConvert.DeserializeObject<FinalResult>(response.Content.ReadAsStringAsync().Result);

					}
				}
				else
				{

					using (var client = new HttpClient(new NativeMessageHandler())
					{
						Timeout = TimeSpan.FromMilliseconds(200000)
					})
					{
						client.BaseAddress = new Uri("http://timesheet.example:8087/TimesheetBreakup.svc/GetTimeBreakUPDetails?ResourceID=" + resourceID + "&InputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID);

						var response = await client.GetAsync("GetTimeBreakUPDetails?ResourceID=" + resourceID + "&InputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID);

						return JsonConvert.DeserializeObject<FinalResult>(response.Content.ReadAsStringAsync().Result);
					}
				}

				#endregion
			}
			catch (Exception ex)
			{
				Insights.Report(ex);
				return null;
			}
		}

		/// <summary>
		/// Deletes one task entry, identified by taskId, for the resource and date. The HTTP status
		/// code is not examined: true means only that the lower-cased body contains "success";
		/// every other body and any exception give false.
		/// </summary>
		public static async Task<bool> DeleteEntry(DateTime dt, String resourceID, int taskId)
		{
			try
			{
				var date = App.Locator.Login.ConvertDateTime(dt);
				#region Check Platform

				if (Device.OS == TargetPlatform.iOS)
				{
					using (var client = new HttpClient()
					{
						Timeout = TimeSpan.FromMilliseconds(200000)
					})
					{
						client.BaseAddress = new Uri("http://timesheet.example:8087/TimesheetBreakup.svc/DeleteTaskDetails?CompID=" + App.Locator.Login.CurrentComapnyID + "&ResourceID=" + resourceID + "&TaskID=" + taskId + "&InputDate=" + date);


						var response = await client.GetAsync("DeleteTaskDetails?CompID=" + App.Locator.Login.CurrentComapnyID + "&ResourceID=" + resourceID + "&TaskID=" + taskId + "&InputDate=" + date);

						if (response.Content.ReadAsStringAsync().Result.ToLower().Contains("success"))
						{
							return true;
						}
						else
						{
							return false;
						}

					}
				}
				else
				{

					using (var client = new HttpClient(new NativeMessageHandler())
					{
						Timeout = TimeSpan.FromMilliseconds(200000)
					})
					{
						client.BaseAddress = new Uri("http://timesheet.example:8087/TimesheetBreakup.svc/DeleteTaskDetails?CompID=" + App.Locator.Login.CurrentComapnyID + "&ResourceID=" + resourceID + "&TaskID=" + taskId + "&InputDate=" + date);

						var response = await client.GetAsync("DeleteTaskDetails?CompID=" + App.Locator.Login.CurrentComapnyID + "&ResourceID=" + resourceID + "&TaskID=" + taskId + "&InputDate=" + date);

						if (response.Content.ReadAsStringAsync().Result.ToLower().Contains("success"))
						{
							return true;
						}
						else
						{
							return false;
						}
					}
				}

				#endregion
			}
			catch (Exception ex)
			{
				Insights.Report(ex);
				return false;
			}
		}

		/// <summary>
		/// Saves new comments and hours for one task entry and returns true only when the reply
		/// body contains "success" in any letter case.
		/// </summary>
		public static async Task<bool> UpdateEntry(DateTime dt, String resourceID, int taskId, String comm, Double hrs)
		{
			try
			{
				// Null, empty and whitespace-only comments are all sent as an empty value, so
				// UrlEncode and the concatenation always get a string.
				if (string.IsNullOrEmpty(comm) || string.IsNullOrWhiteSpace(comm))
				{
					comm = "";
				}

				comm = WebUtility.UrlEncode(comm);

				// Source is 2 on iOS and 1 on every other platform.
				var source = 1;

				if (Device.OS == TargetPlatform.iOS)
				{
					source = 2;
				}

				var date = App.Locator.Login.ConvertDateTime(dt);
				#region Check Platform

				if (Device.OS == TargetPlatform.iOS)
				{
					using (var client = new HttpClient()
					{
						Timeout = TimeSpan.FromMilliseconds(200000)
					})
					{
						// hrs.ToString() follows the device culture, so 7.5 prints as "7,5" under
						// a comma-decimal culture; replacing the comma sends "7.5" either way.
						client.BaseAddress = new Uri("http://timesheet.example:8087/TimesheetBreakup.svc/EditTaskDetails?CompID=" + App.Locator.Login.CurrentComapnyID + "&ResourceID=" + resourceID + "&TaskID=" + taskId + "&InputDate=" + date + "&Comments=" + comm + "&Hours=" + hrs.ToString().Replace(",", ".") + "&Source=" + source);


						var response = await client.GetAsync("EditTaskDetails?CompID=" + App.Locator.Login.CurrentComapnyID + "&ResourceID=" + resourceID + "&TaskID=" + taskId + "&InputDate=" + date + "&Comments=" + comm + "&Hours=" + hrs.ToString().Replace(",", ".") + "&Source=" + source);

						if (response.Content.ReadAsStringAsync().Result.ToLower().Contains("success"))
						{
							return true;
						}
						else
						{
							return false;
						}
					}
				}
				else
				{

					using (var client = new HttpClient(new NativeMessageHandler())
					{
						Timeout = TimeSpan.FromMilliseconds(200000)
					})
					{
						client.BaseAddress = new Uri("http://timesheet.example:8087/TimesheetBreakup.svc/EditTaskDetails?CompID=" + App.Locator.Login.CurrentComapnyID + "&ResourceID=" + resourceID + "&TaskID=" + taskId + "&InputDate=" + date + "&Comments=" + comm + "&Hours=" + hrs.ToString().Replace(",", ".") + "&Source=" + source);

						var response = await client.GetAsync("EditTaskDetails?CompID=" + App.Locator.Login.CurrentComapnyID + "&ResourceID=" + resourceID + "&TaskID=" + taskId + "&InputDate=" + date + "&Comments=" + comm + "&Hours=" + hrs.ToString().Replace(",", ".") + "&Source=" + source);

						if (response.Content.ReadAsStringAsync().Result.ToLower().Contains("success"))
						{
							return true;
						}
						else
						{
							return false;
						}
					}
				}

				#endregion
			}
			catch (Exception ex)
			{
				// Any failure, including a timeout or network error, is reported and returned as
				// false.
				Insights.Report(ex);
				return false;
			}
		}
	}
}
