/*
 * Builds one day tile of the weekly timesheet strip, showing the day of month, the three-letter
 * weekday and the hours, colored by where the date falls relative to today. Tapping the tile
 * checks the network and shows a loading indicator, then works out the Saturday that ends that
 * date's week. It loads the breakdown and status for that week through App.Locator.TimeBreakUp and
 * resets ESGlobalSettings.ExpandText to "Expand All". It then pushes a TimeBreakUpPageView onto
 * the timesheet page's navigation stack. Any exception in the handler is reported through
 * Xamarin.Insights, hides the loader and shows the no-connectivity alert.
 */
using ESAnywhere.Controls;
using ESAnywhere.Core.IOC;
using ESAnywhere.Models;
using ESAnywhere.Pages;
using ESAnywhere.ViewModels;
using ESAnywhere.Views;
using Xamarin.Forms;

namespace ESAnywhere.ViewCells
{
    public class TimeSheetCell : ViewCell
    {

        public TimeSheetCell(Pages.GetCurrentWeekData.DateObject currentDateObj)
        {
            // Convert.ToDateTime parses CurrentDate with the current culture and throws on text it
            // cannot read; this runs in the constructor, outside the tap handler's try block.
            System.DateTime dtCurrentDate = System.Convert.ToDateTime(currentDateObj.CurrentDate);
            Color colortodatevalue = new Color();

            // The checks run in order and later matches overwrite earlier ones: a past weekday
            // gives #6e3d3d, a past Saturday ends up #cc8c73, today is white even on a weekend,
            // and any future date is #cc8c73.
            if (dtCurrentDate < System.DateTime.Today)
            {
                colortodatevalue = Color.FromHex("#6e3d3d");
            }
            // DayOfWeek.ToString gives the English enum name, so Substring(0, 3).ToUpper yields
            // "SAT", "SUN", "MON" and so on whatever the culture.
            if (dtCurrentDate.DayOfWeek.ToString().Substring(0, 3).ToUpper() == "SAT" || dtCurrentDate.DayOfWeek.ToString().Substring(0, 3).ToUpper() == "SUN")
            {
                colortodatevalue = Color.FromHex("#cc8c73");
            }
            // These comparisons include the time of day, so a parsed value on today's date with a
            // nonzero time counts as after today rather than equal to it.
            if (dtCurrentDate == System.DateTime.Today)
            {
                colortodatevalue = Color.White;
            }
            if (dtCurrentDate > System.DateTime.Today)
            {
                colortodatevalue = Color.FromHex("#cc8c73");
            }

            Label dayLabel = new Label
            {
                Text = (dtCurrentDate.Day).ToString(),
                TextColor = colortodatevalue,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            Label weekdayLabel = new Label
            {
                Text = dtCurrentDate.DayOfWeek.ToString().Substring(0, 3).ToUpper(),
                TextColor = colortodatevalue,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            Label hoursLabel = new Label
            {
                Text = (currentDateObj.hours).ToString(),
                TextColor = colortodatevalue,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var perspectiveLayout = new StackLayout
            {
                Padding = new Thickness(0, 20, 0, 20),
                Spacing = 0,
                Children = { dayLabel, weekdayLabel, hoursLabel },
                BackgroundColor = Color.FromHex("#f2ae94")
            };

            var gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += async (s, ea) =>
            {
                try
                {
                    var networkService = DependencyService.Get<INetworkConnection>();
                    networkService.CheckNetworkConnection();
                    var loadingService = DependencyService.Get<ILoadingService>();
                    if (networkService.IsConnected)
                    {
                        loadingService.Show("Loading Please Wait");
                        // DayOfWeek runs from Sunday = 0 to Saturday = 6, so this moves forward to
                        // the Saturday of the same week: a Wednesday (3) adds 3 days, a Sunday
                        // adds 6 and a Saturday adds 0.
                        System.DateTime weekEndDate = dtCurrentDate.AddDays(6 - (int)dtCurrentDate.DayOfWeek);
                        App.Locator.TimeBreakUp.refernecDate = weekEndDate;
                        // The two awaits run in sequence, and the status is stored on the
                        // TimeBreakUp view model before the page is created from the breakdown
                        // result.
                        var result = await App.Locator.TimeBreakUp.GetBreakUpFinalList(weekEndDate, ESGlobalSettings.authentication.ResourceID);
                        App.Locator.TimeBreakUp.status = await App.Locator.TimeBreakUp.TimesheetSatus(weekEndDate, ESGlobalSettings.authentication.ResourceID);
                        ESGlobalSettings.ExpandText = "Expand All";
                        var timeBreakUpPage = new TimeBreakUpPageView(Resolver.Resolve<ESAnywhere.Core.Device.IDevice>(), result);
                        NavigationPage.SetBackButtonTitle(timeBreakUpPage, "");
                        NavigationPage.SetHasBackButton(timeBreakUpPage, true);
                        await App.Locator.TimeSheet.Navigation.PushAsync(timeBreakUpPage);
                        // If a call above throws, this Hide is skipped and the catch hides the
                        // loading indicator instead.
                        loadingService.Hide();
                    }
                    else
                    {
                        if (Device.OS == TargetPlatform.Android)
                        {
                            GeneralAlert alert = new GeneralAlert();
                            alert.AlertMsg("ES Anywhere", "Sorry, no Internet connectivity detected. Please reconnect and try again", "OK");
                        }

                        else if (Device.OS == TargetPlatform.iOS)
                        {
                            GeneralAlert objAlert = new GeneralAlert();
                            objAlert.Message = "Sorry, no Internet connectivity detected. Please reconnect and try again";
                            objAlert.Accept = "OK";
                            MessagingCenter.Send<Application, GeneralAlert>(Application.Current, "ShowAlert", objAlert);
                        }
                    }

                }
                catch (System.Exception e)
                {
                    Xamarin.Insights.Report(e);
                    DependencyService.Get<ILoadingService>().Hide();
                    // Every exception caught here, whatever its source, ends with this same
                    // connectivity message.
                    new GeneralAlert().AlertMsg("ES Anywhere", "Sorry, no Internet connectivity detected. Please reconnect and try again", "OK");
                }
            };

            perspectiveLayout.GestureRecognizers.Add(gestureRecognizer);
            View = perspectiveLayout;
        }
    }
}
