/*
 * Builds a full-screen error page with no navigation bar. It shows a connectivity or server
 * message, chosen from the error text, above Retry and Close buttons. Close asks the loading
 * service to close the app. Retry shows a loading overlay, checks the network and server
 * reachability, and restores the main page only when both checks pass.
 */
using System;
using Xamarin;
using Xamarin.Forms;
using ESAnywhere.Controls;
using Plugin.Connectivity;
using ESAnywhere.ESProperties;

namespace ESAnywhere.Views
{
	public class ErrorPage : ContentPage
	{
		public ErrorPage(string error)
		{
			this.BackgroundColor = Color.White;
			NavigationPage.SetHasNavigationBar(this, false);

			string message = "We are unable to detect internet connectivity. Please try again.";
			// The match ignores case, so an error such as "Host Not Reachable" gets the server
			// message and any other text keeps the connectivity message.
			if (error.ToLower().Contains("reachable"))
			{
				message = "We are currently experiencing trouble in connecting to our servers. Please try again. Thank you for your patience.";
			}

			Label lblInternet = new Label
			{
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.Black,
				FontSize = 16,
				Text = message,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center

			};


			Button btnRetry = new Button
			{
				BackgroundColor = Color.Gray,
				TextColor = Color.Black,
				FontSize = 20,
				Text = "Retry",
				WidthRequest = 100,
				HorizontalOptions = LayoutOptions.Center,
				BorderRadius = 0
			};

			Button btnClose = new Button
			{
				BackgroundColor = Color.Gray,
				TextColor = Color.Black,
				FontSize = 20,
				Text = "Close",
				WidthRequest = 100,
				HorizontalOptions = LayoutOptions.Center,
				BorderRadius = 0

			};

			var buttonLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Orientation = StackOrientation.Horizontal
			};
			buttonLayout.Children.Add(btnRetry);
			buttonLayout.Children.Add(btnClose);
			buttonLayout.Spacing = 10;

			var slContent = new StackLayout
			{
				Spacing = 50

			};
			slContent.Children.Add(lblInternet);
			slContent.Children.Add(buttonLayout);
			slContent.VerticalOptions = LayoutOptions.CenterAndExpand;
			slContent.HorizontalOptions = LayoutOptions.FillAndExpand;
			Content = slContent;


			btnClose.Clicked += delegate
			{
				DependencyService.Get<ILoadingService>().CloseApp();
			};

			btnRetry.Clicked += async delegate
			{
				ILoadingService loadingService = DependencyService.Get<ILoadingService>();
				try
				{
					loadingService.Show("Loading");

					bool isconnected = App.Locator.Login.CheckConnection();
					// Both checks must pass, and the 5000 ms timeout limits how long the overlay
					// waits on the server probe. If either check fails, the page stays and the
					// user can retry.
					bool isreachable = await CrossConnectivity.Current.IsRemoteReachable(Constant.remote, Constant.port, 5000);
					if (isconnected && isreachable)
					{
						// The main page is replaced first, then the welcome navigation stack is
						// popped to its root.
						Application.Current.MainPage = App.GetMainPage();
						await App.Locator.Welcome.Navigation.PopToRootAsync();
					}
					loadingService.Hide();
				}
				catch (Exception ex)
				{
					// Hiding the overlay here stops it staying up after a thrown check. The
					// exception is reported as a warning and the page remains.
					loadingService.Hide();
					Insights.Report(ex, Xamarin.Insights.Severity.Warning);
				}
			};

			this.Disappearing += delegate
			{
				// Forces a collection each time the page leaves the screen.
				GC.Collect();
			};
		}
	}
}
