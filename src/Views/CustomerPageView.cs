/*
 * Shows the employee's customers as a list and handles a tap on one. The tap first checks the
 * network and the server. For a customer that is not frozen, it then loads the activities and the
 * timesheet panel into the shared ESGlobalSettings and pushes a timesheet page for the week of
 * SelectedDate. A frozen customer gets an alert instead. The back button builds the same timesheet
 * page and slides it in beneath this page, then pops.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using ESAnywhere.Models;
using ESAnywhere.ViewCells;
using ESAnywhere.Controls;

using ESAnywhere.Core.Device;
using ESAnywhere.Core.IOC;
using ESAnywhere.Pages;
using Xamarin;
using Plugin.Connectivity;
using ESAnywhere.ESProperties;
using static ESAnywhere.Consumer.TimeSheetRetrieve;
using static ESAnywhere.Consumer.TimeSheetPanelRetrieve;


namespace ESAnywhere.Views
{
	public class CustomerPageView : MasterPage
	{
		public CustomerPageView (IDevice device, string resourceID, List<CustomerItem> customerList)
		{
			BindingContext = App.Locator.CustomerModel;
			// The shared customer model is given this page's navigation stack.
			App.Locator.CustomerModel.Navigation = this.Navigation;

			var properties = new DeviceSpecificProperties (device.Display);
			var y = properties.OriginY;
			Title = "CUSTOMERS";
			var customerListView = new ListView ();
			customerListView.HeightRequest = y;
			customerListView.ItemsSource = customerList;
			customerListView.ItemTemplate = new DataTemplate (typeof(CustomerViewCell));
			// Each row is given 50 units of height, so 6 customers request 300.
			customerListView.HeightRequest = customerList.Count * 50;

			var loadingService = DependencyService.Get<ILoadingService>();

			customerListView.ItemTapped += async (object sender, ItemTappedEventArgs e) => 
			{
				try
				{
					var conn = App.Locator.Login.CheckConnection();

					// Both checks run before either result is tested.
					var remote = await CrossConnectivity.Current.IsRemoteReachable(Constant.remote, Constant.port);

					// With no connection or an unreachable server, the app's main page is replaced
					// by an error page and the tap goes no further.
					if(conn == false ) {
                        ErrorPage error = new ErrorPage("No connection!");
                        Application.Current.MainPage = error;
                        await Navigation.PopToRootAsync();
                        return;
                    }

					if(remote == false) {
                        ErrorPage error = new ErrorPage("Not reachable!");
                        Application.Current.MainPage = error;
                        await Navigation.PopToRootAsync();
                        return;
                    }

					var customer = (CustomerItem)e.Item;
					// Disabling the list blocks more taps while loading. Only the frozen branch
					// and a failure turn it back on, because the other branch leaves the page.
					customerListView.IsEnabled = false;					
					customer.radioDisabled = "SelectionButton.png";

					// Only the exact value "Yes" counts as frozen.
					if (customer.freezedcustomer != "Yes")
					{
						loadingService.Show("Loading Please Wait");
										
						// The customer is looked up again by iIndex, which must match the item's
						// position in customerList.
						ESGlobalSettings.ActivityList = await App.Locator.TimeSheet.GetActivityFinalList(customerList[customer.iIndex].customerID,resourceID,ESGlobalSettings.SelectedDate);
						ESGlobalSettings.CustomerName = customerList[customer.iIndex].customerName;
						ESGlobalSettings.CustomerID = customerList[customer.iIndex].customerID;
						//Get TimeSheetPanel List here
						var timeSheetPanelList = await App.Locator.TimeSheet.GetTimeSheetPanelFinalList(DateTime.Today.Date, ESGlobalSettings.authentication.ResourceID);
						// Results are kept in ESGlobalSettings so they outlive this page.
						ESGlobalSettings.TimeSheetPanel = timeSheetPanelList;
						ESGlobalSettings.DashboardCall = false;
						ESGlobalSettings.FavouriteTaskCall = false;

						// The week dates and month name both come from the text form of
						// SelectedDate.
						var dateList = GetCurrentWeekData.GetWeekData(ESGlobalSettings.SelectedDate.ToString());
						var monthName = App.Locator.TimeSheet.MonthName(ESGlobalSettings.SelectedDate.ToString());

						customerList[customer.iIndex].radioDisabled = "SelectionButton.png";
						var timeSheetPageView = new TimeSheetPageView(Resolver.Resolve<IDevice>(),dateList, monthName);
						await Navigation.PushAsync(timeSheetPageView);
						// The loading overlay stays up until the push finishes.
						loadingService.Hide();
						ESGlobalSettings.tapbool = true;
					}
					else
					{
						customerListView.IsEnabled = true;
						await DisplayAlert("ES Anywhere", "Timesheet for the selected customer is freezed for the month.", "OK");
						loadingService.Hide();
						ESGlobalSettings.tapbool = true;
					}
				} 
				catch (Exception ex) 
				{
					Insights.Report (ex);
					customerListView.IsEnabled = true;
					loadingService.Hide();
				}
			};

			var customerListContainer = new StackLayout
			{
				Children = 
				{
					customerListView,
				}
			};

			var layout = new StackLayout
			{
				Children = 
				{
					customerListContainer
				}
			};
			Content = layout;
		}
		#region Override Method

		/// <summary>
		/// The new timesheet page is inserted below this one before the pop, so back always lands
		/// on a freshly built timesheet. Returning true stops the default back handling.
		/// </summary>
		protected override bool OnBackButtonPressed ()
		{
			IList<GetCurrentWeekData.DateObject> dateList = GetCurrentWeekData.GetWeekData(ESGlobalSettings.SelectedDate.ToString());
			var monthName = App.Locator.TimeSheet.MonthName(ESGlobalSettings.SelectedDate.ToString());

			TimeSheetPageView timeSheetPageView = new TimeSheetPageView(Resolver.Resolve<IDevice>(),dateList, monthName);
			Navigation.InsertPageBefore (timeSheetPageView, this);
			Navigation.PopAsync ();

			return true;
		}
		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
			// A full garbage collection is forced each time the page leaves view.
			GC.Collect ();
		}
		#endregion
	}
}
