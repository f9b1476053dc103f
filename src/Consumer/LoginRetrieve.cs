/*
 * Makes the login-related calls to the authentication service: it checks credentials, loads the
 * version and company list, and reads per-day time entry status. GetLogin goes through
 * Connect.GetData, while the other network call sites build their own HttpClient per platform.
 * GetVersionNumber stores its results on App.Locator.Login, where the company arrays it fills
 * share indexes. GetEntryLogStatus makes no request and returns a fixed pattern of dates.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using Xamarin.Forms;
using Newtonsoft.Json;
using ESAnywhere.Models;
using Xamarin;
using System.Net;

namespace ESAnywhere.Consumer
{
	public class LoginRetrieve
	{
        public static async Task<Authentication> GetLogin(string username, string password, int compId)
		{
			
			try{
				// Connect.GetData inserts credentials into the query as given, so they are encoded
				// here: a password "a&b" becomes "a%26b" and stays one value.
				password = WebUtility.UrlEncode(password);
				username = WebUtility.UrlEncode(username);
				// Resolves to LogInAuthenticate.svc/GetAuthenticated with the encoded values; any
				// exception gives null.
				string result=await Connect.GetData("http://leave-service.example:8087/LogInAuthenticate.svc/","GetAuthenticated",username,password,compId);
				return JsonConvert.DeserializeObject<Authentication>(result);
			}
			catch(Exception e)
			{
				Insights.Report (e);
				return null;
			}
		}
		/// <summary>
		/// Loads the app version data for company 1 and copies it onto App.Locator.Login before
		/// returning it. Returns null on any exception, but fields already copied by then stay set.
		/// </summary>
		public static async Task<VersionNumber> GetVersionNumber()
		{
			try{
				if (Device.OS == TargetPlatform.iOS)
				{
					using (var client = new HttpClient () { Timeout = TimeSpan.FromMilliseconds (200000) })
					{
						client.BaseAddress = new Uri ("http://leave-service.example:8087/LogInAuthenticate.svc/GetVersionNumber?CompID=1&IsAppstore=false");
						HttpResponseMessage response = await client.GetAsync ("GetVersionNumber?CompID=1&IsAppstore=false");
						var json=JsonConvert.DeserializeObject<VersionNumber>(response.Content.ReadAsStringAsync ().Result);
						App.Locator.Login.VersionNumber = json.VersionNum.ToString();
	                    App.Locator.Login.LogicalVersion = json.LogicalVersion;
						// iOSUrl keeps its previous value when the reply has no IosURL.
						if(json.IosURL!=null)
						{
							App.Locator.Login.iOSUrl=json.IosURL;
						}
						// companies[i] is the name of companyDetails[i], so the two arrays share
						// indexes. A missing CompanyDetailsList throws here, and the method
						// returns null.
						string[] companies=new string[json.CompanyDetailsList.Count];
						for(int i = 0; i < json.CompanyDetailsList.Count; i++) 
						{
							companies[i] = json.CompanyDetailsList[i].CompanyName;
						}
						App.Locator.Login.companies = companies; 
						App.Locator.Login.companyDetails = json.CompanyDetailsList;
						return json;
					}
				}
				else
				{
					using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()) { Timeout = TimeSpan.FromMilliseconds(200000) })
					{
						client.BaseAddress = new Uri ("http://leave-service.example:8087/LogInAuthenticate.svc/GetVersionNumber?CompID=1&IsAppstore=false");
						HttpResponseMessage response = await client.GetAsync ("GetVersionNumber?CompID=1&IsAppstore=false");
						var json=JsonConvert.DeserializeObject<VersionNumber>(response.Content.ReadAsStringAsync ().Result);
						App.Locator.Login.VersionNumber = json.VersionNum.ToString();
	                    App.Locator.Login.LogicalVersion = json.LogicalVersion;
						if(json.IosURL!=null)
						{
							App.Locator.Login.iOSUrl=json.IosURL;
						}
						string[] companies=new string[json.CompanyDetailsList.Count];
						for(int i = 0; i < json.CompanyDetailsList.Count; i++) 
						{
							companies[i] = json.CompanyDetailsList[i].CompanyName;
						}
						App.Locator.Login.companies = companies; App.Locator.Login.companyDetails = json.CompanyDetailsList;
						return json;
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
		/// Builds status data without a network call. With today as T, dates T-29 through T-20 get
		/// MapValue 2 and T-19 through T-10 get MapValue 1: twenty entries in date order.
		/// </summary>
		public static List<ESTimeEntryStatus> GetEntryLogStatus()
		{
			try{
				List<ESTimeEntryStatus> Status = new List<ESTimeEntryStatus>();
				DateTime date = DateTime.Today.AddDays (-30);
				for (int i=0;i<10; i++) {
					Status.Add(new ESTimeEntryStatus{MappingDate = date.AddDays(i+1),MapValue=2     });
				}

				for (int i=10;i<20; i++) {
					Status.Add(new ESTimeEntryStatus{MappingDate = date.AddDays(i+1),MapValue=1    });
				}
				return Status;
			}
			catch(Exception e)
			{
				Insights.Report (e);
				return null;
			}
		}
		/// <summary>
		/// Reads time entry status for dt and a resource, and converts each entry's MappingDate
		/// text to a DateTime. The list keeps the service's order, and any unparsable date or other
		/// exception gives null.
		/// </summary>
		public static async Task<List<ESTimeEntryStatus>> GetTimeEnteredStatus(DateTime dt, string resourceID)
		{
			try{
				var date=App.Locator.Login.ConvertDateTime(dt);
				if (Device.OS == TargetPlatform.iOS)
				{
					using (var client = new HttpClient () { Timeout = TimeSpan.FromMilliseconds (200000) })
					{
						client.BaseAddress = new Uri ("http://leave-service.example:8087/LogInAuthenticate.svc/GetTimeStatus?ResourceID=" + resourceID + "&InputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID);
						HttpResponseMessage response = await client.GetAsync ("GetTimeStatus?ResourceID=" + resourceID + "&InputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID);
						var json=JsonConvert.DeserializeObject<ESTimeEntryStatusList>(response.Content.ReadAsStringAsync ().Result);
						List<ESTimeEntryStatus> Status = new List<ESTimeEntryStatus>();

						for (int i=0;i<json.EntryStatusList.Count; i++) {
							// The invariant culture fixes how the date text is read, so results do
							// not depend on the device's regional settings.
							Status.Add(new ESTimeEntryStatus{MappingDate = Convert.ToDateTime(json.EntryStatusList[i].MappingDate, System.Globalization.CultureInfo.InvariantCulture) ,MapValue=json.EntryStatusList[i].MapValue    });
						}
						return Status;
					}
				}
				else
				{
					using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()) { Timeout = TimeSpan.FromMilliseconds(200000) })
					{
						client.BaseAddress = new Uri ("http://leave-service.example:8087/LogInAuthenticate.svc/GetTimeStatus?ResourceID=" + resourceID + "&InputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID);
						HttpResponseMessage response = await client.GetAsync ("GetTimeStatus?ResourceID=" + resourceID + "&InputDate=" + date + "&CompID=" + App.Locator.Login.CurrentComapnyID);
						var json=JsonConvert.DeserializeObject<ESTimeEntryStatusList>(response.Content.ReadAsStringAsync ().Result);
						List<ESTimeEntryStatus> Status = new List<ESTimeEntryStatus>();

						for (int i=0;i<json.EntryStatusList.Count; i++) {
							Status.Add(new ESTimeEntryStatus{MappingDate = Convert.ToDateTime(json.EntryStatusList[i].MappingDate, System.Globalization.CultureInfo.InvariantCulture) ,MapValue=json.EntryStatusList[i].MapValue    });
						}
						return Status;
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
}
