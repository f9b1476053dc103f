/*
 * Fetches three things for the logged-in company from one web service: the customers a resource
 * can book on, freeze data for a year and month, and favourite tasks for a date. Each static
 * method builds its query from its arguments plus App.Locator.Login.CurrentComapnyID, picks the
 * HTTP handler by platform, sends a GET and deserializes the JSON body into one of the nested
 * wrapper classes. The methods share no state, and each creates and disposes its own client. Any
 * exception is reported to Xamarin.Insights and becomes a null result.
 */
namespace ESAnywhere.Consumer
{
    using System.Net.Http;
    using System.Threading.Tasks;

    using Newtonsoft.Json;

    using Plugin.Connectivity;

    using Xamarin.Forms;
    using System.Collections;
    using System.Collections.Generic;
    using System;
    using System.Threading;
    using ModernHttpClient;
    public class CustomerListRetrieve
    {          

        /// <summary>
        /// Newtonsoft maps the JSON key CustomerFreezeID onto this list, which shares its name with
        /// the field inside each item.
        /// </summary>
        public class CustomerListFreeze{

            public IList<CustomerFreeze> CustomerFreezeID { get; set; }
        
        }
    
        /// <summary>
        /// If the JSON has no Customers key, this list stays null rather than empty.
        /// </summary>
        public class CustomerList
        {

             public IList<Customer> Customers { get; set; }           
        }

        public class Customer
        {

            public string CustomerName { get; set; }

            public string CustomerID { get; set; }
        }

         /// <summary>
         /// Both values stay raw strings, so callers must parse or compare them themselves.
         /// </summary>
         public class CustomerFreeze
        {
            public string CustomerFreezeID { get; set; }

            public string CustomerFreezed { get; set; }
        }
        //Favorite Tasks
         public class FavoriteTaskList
         {
             public IList<Favorite> Favorites { get; set; }
         }

         /// <summary>
         /// One favourite task, with its customer, project and activity texts flattened into a
         /// single row and FreezedResult kept as an unparsed string.
         /// </summary>
         public class Favorite
         {

             public string TaskID { get; set; }
             public string CustomerID { get; set; }
             public string CustomerName { get; set; }
             public string ProjectDesc { get; set; }
             public string ActivityDesc { get; set; }
             public string TaskDesc { get; set; }
             public string FreezedResult { get; set; }
         }

        /// <summary>
        /// Returns the customers for resourceID in the current company, or null when the request,
        /// the read or the parse throws.
        /// </summary>
        public static async Task<CustomerListRetrieve.CustomerList> GetCustomerList(string resourceID)
        {

            try
            {
                // The branches differ only in handler: iOS uses HttpClient's default one, every
                // other platform goes through ModernHttpClient's NativeMessageHandler; URL,
                // timeout and parsing are the same.
                if (Device.OS == TargetPlatform.iOS)
                {

                    using (var client = new HttpClient())
                    {

                        // 200000 ms is 200 seconds, double HttpClient's 100-second default; past
                        // it GetAsync throws and the catch returns null.
                        client.Timeout = TimeSpan.FromMilliseconds(200000);
                        // The relative path in GetAsync replaces this base's last segment and
                        // query, e.g. base .../CustList.svc/GetCustomerList?ResourceID=7&CompID=2
                        // plus GetCustomerList?ResourceID=7&CompID=2 resolves to
                        // .../CustList.svc/GetCustomerList?ResourceID=7&CompID=2.
                        client.BaseAddress = new Uri("http://es.tellenex.example:8087/CustList.svc/GetCustomerList?ResourceID=" + resourceID + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        HttpResponseMessage response = await client.GetAsync("GetCustomerList?ResourceID=" + resourceID + "&CompID=" + App.Locator.Login.CurrentComapnyID);


                        // The body is parsed whatever the HTTP status; if parsing throws, the
                        // catch below makes the result null.
                        return JsonConvert.DeserializeObject<CustomerListRetrieve.CustomerList>(response.Content.ReadAsStringAsync().Result);
                    }
                }
                else
                {
                    using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                    {

                        client.Timeout = TimeSpan.FromMilliseconds(200000);
                        client.BaseAddress = new Uri("http://es.tellenex.example:8087/CustList.svc/GetCustomerList?ResourceID=" + resourceID + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        HttpResponseMessage response = await client.GetAsync("GetCustomerList?ResourceID=" + resourceID + "&CompID=" + App.Locator.Login.CurrentComapnyID);


                        return JsonConvert.DeserializeObject<CustomerListRetrieve.CustomerList>(response.Content.ReadAsStringAsync().Result);
                    }
                }
            }


            catch (Exception e)
            {

                // Timeouts, network errors and parse errors all end here, so callers see only null
                // and must check for it.
                Xamarin.Insights.Report(e);
                return null;
            }
        }


        /// <summary>
        /// Same flow as GetCustomerList, with the int arguments concatenated into the query as
        /// plain decimals, e.g. Month 3 is sent as Month=3; values are not range-checked before
        /// sending.
        /// </summary>
        public static async Task<CustomerListRetrieve.CustomerListFreeze> GetCustomerListFreeze(int Year,int Month,int ResourceID)
        {

            try
            {
                if (Device.OS == TargetPlatform.iOS)
                {

                    using (var client = new HttpClient())
                    {

                        client.Timeout = TimeSpan.FromMilliseconds(200000);
                        client.BaseAddress = new Uri("http://es.tellenex.example:8087/CustList.svc/GetCustomerListFreeze?Year=" + Year + "&Month=" + Month + "&ResourceID=" + ResourceID + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        HttpResponseMessage response = await client.GetAsync("GetCustomerListFreeze?Year=" + Year + "&Month=" + Month + "&ResourceID=" + ResourceID + "&CompID=" + App.Locator.Login.CurrentComapnyID);


                        return JsonConvert.DeserializeObject<CustomerListRetrieve.CustomerListFreeze>(response.Content.ReadAsStringAsync().Result);
                    }
                }
                else
                {
                    using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                    {

                        client.Timeout = TimeSpan.FromMilliseconds(200000);
                        client.BaseAddress = new Uri("http://es.tellenex.example:8087/CustList.svc/GetCustomerListFreeze?Year=" + Year + "&Month=" + Month + "&ResourceID=" + ResourceID + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        HttpResponseMessage response = await client.GetAsync("GetCustomerListFreeze?Year=" + Year + "&Month=" + Month + "&ResourceID=" + ResourceID + "&CompID=" + App.Locator.Login.CurrentComapnyID);


                        return JsonConvert.DeserializeObject<CustomerListRetrieve.CustomerListFreeze>(response.Content.ReadAsStringAsync().Result);
                    }
                }
            }


            catch (Exception e)
            {

                Xamarin.Insights.Report(e);
                return null;
            }
        }


        public static async Task<CustomerListRetrieve.FavoriteTaskList> GetFavoriteTasksList(string resourceID, DateTime selectedDate)
        {

            try
            {
                // ConvertDateTime sets the InputDate text, and because it runs inside the try, an
                // exception from it also yields null.
                string SelectedDate = App.Locator.Login.ConvertDateTime(selectedDate);
                if (Device.OS == TargetPlatform.iOS)
                {

                    using (var client = new HttpClient())
                    {

                        client.Timeout = TimeSpan.FromMilliseconds(200000);
                        client.BaseAddress = new Uri("http://es.tellenex.example:8087/CustList.svc/GetFavoriteTasks?ResourceID=" + resourceID + "&InputDate=" + SelectedDate + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        HttpResponseMessage response = await client.GetAsync("GetFavoriteTasks?ResourceID=" + resourceID + "&InputDate=" + SelectedDate + "&CompID=" + App.Locator.Login.CurrentComapnyID);


                        return JsonConvert.DeserializeObject<CustomerListRetrieve.FavoriteTaskList>(response.Content.ReadAsStringAsync().Result);
                    }
                }
                else
                {
                    using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                    {

                        client.Timeout = TimeSpan.FromMilliseconds(200000);
                        client.BaseAddress = new Uri("http://es.tellenex.example:8087/CustList.svc/GetFavoriteTasks?ResourceID=" + resourceID + "&InputDate=" + SelectedDate + "&CompID=" + App.Locator.Login.CurrentComapnyID);
                        HttpResponseMessage response = await client.GetAsync("GetFavoriteTasks?ResourceID=" + resourceID + "&InputDate=" + SelectedDate + "&CompID=" + App.Locator.Login.CurrentComapnyID);


                        return JsonConvert.DeserializeObject<CustomerListRetrieve.FavoriteTaskList>(response.Content.ReadAsStringAsync().Result);
                    }
                }
            }


            catch (Exception e)
            {

                Xamarin.Insights.Report(e);
                return null;
            }
        }
    
    }
}
