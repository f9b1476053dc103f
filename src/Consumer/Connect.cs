/*
 * Sends a GET to a named web service method with user name, password and company id in the query.
 * It returns the response body as text, or an empty string after reporting any exception to
 * Insights.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using Xamarin.Forms;
using Newtonsoft.Json;
using ESAnywhere.Models;
using Xamarin;

namespace ESAnywhere.Consumer
{
	public class Connect
	{
		public static async Task<string> GetData(string URI,string methodname,string username,string password,int CompID)
		{
			try
			{
				if (Device.OS == TargetPlatform.iOS)
				{
					using (var client = new HttpClient () { Timeout = TimeSpan.FromMilliseconds (200000) })
					{
						// Values are concatenated as given, so callers URL-encode them first. URI
						// must end in '/' so the relative request below resolves to URI +
						// methodname + query.
						client.BaseAddress=new Uri(URI + methodname + "?username=" + username+ "&password="+ password+ "&CompID="+ CompID);
						HttpResponseMessage response = await client.GetAsync(methodname + "?username=" + username+ "&password="+ password+ "&CompID="+ CompID);
						return response.Content.ReadAsStringAsync ().Result;
					}
				}
				else
				{
					using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()) { Timeout = TimeSpan.FromMilliseconds(200000) })
					{
						client.BaseAddress=new Uri(URI + methodname + "?username=" + username+ "&password="+ password+ "&CompID="+ CompID);
								
						HttpResponseMessage response = await client.GetAsync(methodname + "?username=" + username+ "&password="+ password+ "&CompID="+ CompID);
						return response.Content.ReadAsStringAsync ().Result;
					}
				}
			}
			catch(Exception e)
			{
				Insights.Report (e);
				return "";
			}
		}
	}
}
