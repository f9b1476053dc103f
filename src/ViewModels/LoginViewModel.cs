/*
 * Runs the login screen. It checks whether the network and the remote host can be reached,
 * authenticates through LoginRetrieve, and on success stores the Authentication in
 * ESGlobalSettings and persists it. It also loads the welcome status and caches the profile photo
 * locally. Several methods block on async work with Task.Run(...).Wait(), so the calling thread is
 * held until the network call ends. Alert carries the failure message back to the view. The
 * remember/preference methods resolve ISharedPreference from the IOC container on every call.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Collections.Generic;
using ESAnywhere.UserDialogs;
using Plugin.Connectivity;
using ESAnywhere.Models;
using ESAnywhere.Controls;
using ESAnywhere.MVVM;
using Xamarin;
using Xamarin.Forms;
using ESAnywhere.Consumer;

namespace ESAnywhere.ViewModels
{
    public class LoginViewModel : ViewModel
    {
        private readonly IUserDialogService dialogs;
        /// <summary>
        /// GetAuthenticatedData writes this field directly, which bypasses SetProperty, so those
        /// writes raise no change notification through Alert.
        /// </summary>
        string alert = "";
        public bool isDashboard { get; set; }

        public bool isConnected { get; set; }

        public int LogicalVersion { get; set; }

        public DateTime appVersionCheck { get; set; }

        public string iOSUrl { get; set; }

        public string VersionNumber { get; set; }

        public int CurrentComapnyID { get; set; }
        public IList<CompanyDetails> companyDetails { get; set; }

        public Xamarin.Forms.INavigation Navigation { get; set; }

        public string Alert //for displaying alert message
        {
            get
            {
                return alert;
            }
            set
            {
                // Going through SetProperty with the name "Alert" lets bound views refresh when
                // the message is assigned through the property.
                SetProperty(ref alert, value, "Alert");
            }
        }
        public string[] companies { get; set; }

        public bool ImageExist { get; set; }


        public LoginViewModel(ESAnywhere.UserDialogs.IUserDialogService dialogs)
        {
            this.dialogs = dialogs;
        }

        public void GetVersionNumber()
        {

            // Running the awaited call inside Task.Run keeps its continuation off the caller's
            // context while Wait holds the calling thread until the lookup finishes.
            Task.Run(async () =>
            {
                return await LoginRetrieve.GetVersionNumber();

            }).Wait();
            return;
        }

        public void CheckConnectionStatus()
        {
            // The timeout is in milliseconds: 30 s by default, 15 s on iOS. IsRemoteReachable
            // probes the host and port from ESProperties.Constant, and the result lands in
            // isConnected before Wait returns.
            int timeout = 30000;
            if (Device.OS == TargetPlatform.iOS)
            {
                timeout = 15000;
            }
            Task.Run(async () => isConnected = await CrossConnectivity.Current.IsRemoteReachable(ESProperties.Constant.remote, ESProperties.Constant.port, timeout)).Wait();


        }
        public string GetLoginInformation(string username, string password, int compID)
        {
            string EmpName = "";
            // Blocks until authentication completes. Returns the employee name on success, or ""
            // on failure, in which case the alert field holds the message.
            Task.Run(async () =>
            {
                EmpName = await GetAuthenticatedData(username, password, compID);
            }).Wait();
            return EmpName;
        }


        public async Task<string> GetAuthenticatedData(string username, string pass, int compId)
        {
            // Clearing the previous session first means nothing from an earlier login survives a
            // failed attempt.
            ESGlobalSettings.authentication = null; // no previous login stack if present
            ESGlobalSettings.CustomerName = null;
            ESGlobalSettings.ActivityList = null;
            ESGlobalSettings.TimeSheetPanel = null;
            ESGlobalSettings.UpdateList = null;
            ESGlobalSettings.InputList = null;
            alert = "";
            ESGlobalSettings.Imagebool = false;

            // There are three outcomes: a null result or empty name/ID both end with the
            // invalid-credentials alert and "", and otherwise the resource name is returned.
            Authentication authentication = await LoginRetrieve.GetLogin(username, pass, compId);

            if (authentication != null)
            {
                if (authentication.ResourceName != "" && authentication.ResourceID != "")
                {
                    // This must be stored before the calls below, because they read
                    // ESGlobalSettings.authentication.ResourceID.
                    ESGlobalSettings.authentication = authentication;
                    alert = "";
                    SaveUserDataOnLogIn(authentication); // saving user credentials
                    var welcome = App.Locator.Welcome;
                    // Loads the time-entry status for today's date only, for the welcome view.
                    welcome.Status = await LoginRetrieve.GetTimeEnteredStatus(DateTime.Today.Date, ESGlobalSettings.authentication.ResourceID);
                    App.Locator.TimeBreakUp.isIndie = authentication.isIndie;

                    HttpClient httpClient = new HttpClient();
                    ICircleImage circleImageObj = DependencyService.Get<ICircleImage>();
                    byte[] imageArray = null;
                    try
                    {
                        // The photo is fetched only when EmpImageExists is set. CompID selects
                        // which of the two photo locations is used, and for any other CompID
                        // imageArray stays null.
                        if (authentication.EmpImageExists)
                        {
                            if (authentication.CompID == 1)
                            {
                                imageArray = await httpClient.GetByteArrayAsync("http://photos.example:8087/Profile_Photos/CompanyA/" + ESGlobalSettings.authentication.ResourceID + ".png");
                            }
                            else if (authentication.CompID == 2)
                            {
                                imageArray = await httpClient.GetByteArrayAsync("http://photos.example:8087/Profile_Photos/CompanyB/" + ESGlobalSettings.authentication.ResourceID + ".png");
                            }
                            string pPath = string.Empty;
                            // A local path is resolved only when bytes actually arrived.
                            if (imageArray != null && imageArray.Length != 0)
                            {
                                pPath = circleImageObj.GetResourcePath(ESGlobalSettings.authentication.ResourceID + ".png");
                            }
                            circleImageObj.WriteAllBytes(pPath, imageArray);
                            ESGlobalSettings.Imagebool = true;
                            ImageExist = true;
                        }
                        else
                        {
                            ESGlobalSettings.Imagebool = false;
                            ImageExist = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any download or write failure is reported as a warning and swallowed, so
                        // the login still succeeds and returns the name. Imagebool keeps the false
                        // set by the reset.
                        Insights.Report(ex, Insights.Severity.Warning);
                    }
                    return authentication.ResourceName;
                }
                else
                {
                    alert = "Please enter valid credentials";
                    return "";
                }
            }
            // Reached only when LoginRetrieve returned null.
            alert = "Please enter valid credentials";
            return "";


        }//end of getAuthenticatedData

        public void RememberUserName(string username)
        {
            Core.IOC.Resolver.Resolve<ISharedPreference>().SetUserName(username);
        }

        public string GetUserName()
        {
            return Core.IOC.Resolver.Resolve<ISharedPreference>().GetUserName();
        }

        /// <summary>
        /// Saves username, password, the remember flag and the company ID together. GetRemember
        /// reads them back as a string array in the order ISharedPreference defines.
        /// </summary>
        public void RememberME(string username, string password, string rememberMe, int compID)
        {
            Core.IOC.Resolver.Resolve<ISharedPreference>().SetPreference(username, password, rememberMe, compID);
        }

        public string[] GetRemember()
        {
            return Core.IOC.Resolver.Resolve<ISharedPreference>().GetPreference();
        }
        public void SaveUserDataOnLogIn(Authentication authentication)
        {
            Core.IOC.Resolver.Resolve<ISharedPreference>().SetLogInDetails(authentication);
            
        }
        public void DispAlert(string message, string title = "ES Anywhere")
        {
            dialogs.Alert(message, title, "OK");
        }
        public string ConvertDateTime(DateTime dt)
        {
            // Produces a zero-padded year-month-day string with no time part; for example, month 3
            // and day 5 become "03" and "05".
            return dt.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Checks only local connectivity, not remote reachability as CheckConnectionStatus does.
        /// An exception is reported and treated as offline.
        /// </summary>
        public bool CheckConnection()//Function to get network connection status
        {
            try
            {

                if (CrossConnectivity.Current.IsConnected)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Insights.Report(ex, Insights.Severity.Warning);
                return false;
            }
        }
    }
}
