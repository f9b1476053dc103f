/*
 * Builds a list row for a saved favorite: a header with the customer name and a freeze icon, then
 * an activity/project/task line. Tapping the row calls OpenTask, which checks the network and the
 * freeze flag before loading planning data for the task and pushing LogPlanView on the timesheet
 * navigation stack. OpenTask writes the customer ID into ESGlobalSettings and the planning data
 * into App.Locator.Planning2 before the view is built. GetLimitedString shortens the project and
 * task descriptions for the row text.
 */
using static ESAnywhere.Consumer.CustomerListRetrieve;
using ESAnywhere.Controls;
using ESAnywhere.Core.Device;
using ESAnywhere.Core.IOC;
using ESAnywhere.Models;
using ESAnywhere.Pages;
using ESAnywhere.ViewModels;
using ESAnywhere.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin;

namespace ESAnywhere.ViewCells
{
    public class FavoriteTaskCell : ViewCell
    {
        /// <summary>
        /// Set from the favorite in the constructor and read by the tap handler when the tap
        /// happens, so a later assignment changes what a tap does.
        /// </summary>
        public bool bFreeze { get; set; }
        public FavoriteTaskCell(Favorite task)
        {
            bFreeze = false;
            var lblCustomer = new Label
            {
                Text = task.CustomerName,
                FontSize = 12,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromHex("#6e3d3d"),
                BackgroundColor = Color.FromHex("#f1f0f0"),
                HeightRequest = 25,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            var image = new Image()
            {
                WidthRequest = 70,
                HeightRequest = 25,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center

            };
            // Only the exact string "Yes" marks the favorite as frozen. Otherwise the image has no
            // source but still requests 70 by 25 of the header row.
            if (task.FreezedResult == "Yes")
            {
                bFreeze = true;
                image.Source = "Freezed.png";
            }
            var stackCustomerAndLock = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Children = { lblCustomer, image },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#f1f0f0"),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Activity, project and task are joined with "/". Project and task descriptions over
            // 18 characters are cut by GetLimitedString.
            var lblTaskName = new Label()
            {
                Text = task.ActivityDesc + "/" + GetLimitedString(task.ProjectDesc, task.ProjectDesc.Length) + "/" + GetLimitedString(task.TaskDesc, task.TaskDesc.Length),
                FontSize = 12,
                TextColor = Color.FromHex("#6e3d3d"),
                BackgroundColor = Color.FromHex("#f1f0f0"),
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            var stackTaskName = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(4, 0, 0, 0),
                Orientation = StackOrientation.Vertical,
                Children = { stackCustomerAndLock, lblTaskName },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#f1f0f0"),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var stackTaskNameOuter = new StackLayout
            {
                Padding = 0,
                Spacing = 0,
                Children = { stackTaskName },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            View = stackTaskNameOuter;



            // The tap is attached to stackTaskName, not the outer stack, so its 4-unit left
            // padding is part of the tap area.
            var tapGestureRecognizerEdit = new TapGestureRecognizer();
            tapGestureRecognizerEdit.Tapped += async (s, ea) =>
             {
                 // Both IDs are passed as strings. OpenTask parses them back to integers.
                 await OpenTask(bFreeze, task.CustomerID.ToString(), task.TaskID.ToString(), task.TaskDesc);
             };
            stackTaskName.GestureRecognizers.Add(tapGestureRecognizerEdit);



        }
        /// <summary>
        /// Opens LogPlanView on the task's week, or tells why it can't: the customer is frozen for
        /// the month, or there is no network. Task rows of the customer path open it the same way.
        /// </summary>
        public static async Task OpenTask(bool frozen, string customerID, string taskID, string taskDesc)
        {
            ILoadingService loadingService = DependencyService.Get<ILoadingService>();
            INetworkConnection networkConnection = DependencyService.Get<INetworkConnection>();
            // Refreshes the connection state so that IsConnected reflects the moment of the tap.
            networkConnection.CheckNetworkConnection();
            try
            {
                if (networkConnection.IsConnected)
                {
                    if (!frozen)
                    {
                        loadingService.Show("Loading Please Wait");
                        var timsheetDate = ESGlobalSettings.SelectedDate;
                        var ResourceId = ESGlobalSettings.authentication.ResourceID;
                        // The customer ID is stored globally before it is parsed. A non-numeric
                        // value still replaces the stored ID, then throws and ends in the catch
                        // below.
                        ESGlobalSettings.CustomerID = customerID;
                        int parsedCustomerID = Int32.Parse(ESGlobalSettings.CustomerID);
                        // Planning data is fetched for the current resource, the globally selected
                        // date, this task and customer, and it is stored on Planning2 before
                        // LogPlanView is created.
                        var planningData = await App.Locator.Planning2.GetPlanningDataList(ResourceId, timsheetDate, taskID, parsedCustomerID);
                        App.Locator.Planning2.PlanningData = planningData;
                        // The Tasks object only carries the description and the numeric task ID.
                        var logPlanView = new LogPlanView(Resolver.Resolve<IDevice>(),
                        new Consumer.TimeSheetRetrieve.Tasks { TaskDesc = taskDesc, TaskID = Convert.ToInt32(taskID) });
                        NavigationPage.SetBackButtonTitle(logPlanView, "");
                        NavigationPage.SetHasBackButton(logPlanView, true);
                        await App.Locator.TimeSheet.Navigation.PushAsync(logPlanView);
                        // Hide runs only after a successful push; if loading or navigation
                        // throws, the catch reports the error and hides the loading indicator.
                        loadingService.Hide();
                    }
                    else
                    {
                        // Android shows the alert directly. iOS posts a "ShowAlert" message for a
                        // subscriber to display. On any other platform nothing is shown.
                        if (Device.OS == TargetPlatform.Android)
                        {
                            var objalert = new GeneralAlert();
                            objalert.AlertMsg("ES Anywhere", "Timesheet for the selected customer is freezed for the month.", "OK");
                        }
                        else
                          if (Device.OS == TargetPlatform.iOS)
                        {
                            var objalert = new GeneralAlert();
                            objalert.Message = "Timesheet for the selected customer is freezed for the month.";
                            objalert.Accept = "OK";
                            MessagingCenter.Send<Xamarin.Forms.Application, GeneralAlert>(Xamarin.Forms.Application.Current, "ShowAlert", objalert);
                        }
                    }
                }
                else
                {
                    // Same platform split as the frozen alert, with the offline text.
                    if (Device.OS == TargetPlatform.Android)
                    {
                        var objalert = new GeneralAlert();
                        objalert.AlertMsg("ES Anywhere", "Sorry, no Internet connectivity detected. Please reconnect and try again", "OK");
                    }
                    else
                     if (Device.OS == TargetPlatform.iOS)
                    {
                        var objalert = new GeneralAlert();
                        objalert.Message = "Sorry, no Internet connectivity detected. Please reconnect and try again";
                        objalert.Accept = "OK";
                        MessagingCenter.Send<Xamarin.Forms.Application, GeneralAlert>(Xamarin.Forms.Application.Current, "ShowAlert", objalert);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the tap handler is reported to Insights; the loading indicator
                // is hidden and the user gets the offline message.
                Insights.Report(ex);
                loadingService.Hide();
                new GeneralAlert().AlertMsg("ES Anywhere", "Sorry, no Internet connectivity detected. Please reconnect and try again", "OK");
            }
        }

        /// <summary>
        /// Strings of 18 characters or fewer come back unchanged. Longer ones are cut to their
        /// first 18 characters, trimmed and given "...". The ternary only keeps the whole string
        /// when it is shorter than maxLength, and the calls above pass the string's own length, so
        /// every string over 18 is cut. For example, a 25-character description becomes its first
        /// 18 characters plus "...".
        /// </summary>
        public static string GetLimitedString(string input, int maxLength)
        {
            if (input.Length > 18)
            {
                input = input.Length < maxLength ? input : input.Substring(0, 18);
                input = input.Trim() + "...";
            }
            return input;
        }

    }

}
