/*
 * Builds a page that shows one card for each leave request the shared leaves view model lists as
 * cancellable, and sends a cancellation when the user confirms. The page binds to that view model
 * and gives it this page's Navigation. The nested cell class has no page reference, so it uses
 * that Navigation to swap pages. Each card checks its own reason box, asks for confirmation,
 * checks connectivity, shows a loader and calls the model's cancel request. A result of "1"
 * replaces this page with the dashboard, and the toolbar icon and hardware back button do the
 * same.
 */
using ESAnywhere.Controls;
using ESAnywhere.Core.Device;
using ESAnywhere.Core.IOC;
using ESAnywhere.ESProperties;
using ESAnywhere.Models;
using Plugin.Connectivity;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin;
namespace ESAnywhere.Views
{
	public class CancelLeaveView : MasterPage
	{
		
		/// <summary>
		/// Read from the device display in the constructor and passed to each card, where Y scales
		/// the editor and button heights.
		/// </summary>
		private double X;
		private double Y;
		/// <summary>
		/// Guards the toolbar handler, so a tap made while an earlier tap is still awaiting its
		/// checks does nothing.
		/// </summary>
		private bool IsTapToolbar;
		Constant constants;
		public CancelLeaveView(IDevice device)
		{
			constants = new Constant();
			BindingContext = App.Locator.Leaves;
			// The cards navigate through App.Locator.Leaves.Navigation, so it must be set here
			// before any card can be tapped.
			App.Locator.Leaves.Navigation = Navigation;
			var d=new DeviceSpecificProperties (device.Display);
			X = d.OriginX;
			Y = d.OriginY;
			ILoadingService loadingService = DependencyService.Get<ILoadingService> (DependencyFetchTarget.GlobalInstance);
			INetworkConnection networkConnection= DependencyService.Get<INetworkConnection> (DependencyFetchTarget.GlobalInstance);
			Title="Cancel leave";
			IsTapToolbar = true;
			var menuItem=new ToolbarItem{Icon=new FileImageSource(){File="Dashboard.png" } };
			ToolbarItems.Add (menuItem);
			var cancelList = App.Locator.Leaves.leaveCancel;
			var CancelLeavelayout = new StackLayout(){
				Spacing=3,
				VerticalOptions=LayoutOptions.FillAndExpand,
				HorizontalOptions=LayoutOptions.FillAndExpand
			};
			// Adds one card per entry in list order; an empty list leaves the page blank.
			for(int i=0;i<cancelList.Count;i++){
				CancelLeavelayout.Children.Add (new CancelCell(cancelList[i],X,Y).View);
			}
			var layout = new StackLayout (){
				Padding=new Thickness(5,5,5,0),
				Children={
					CancelLeavelayout
				},
				VerticalOptions=LayoutOptions.Start,
			};
				Content=new ScrollView(){
					Content=layout
				};
			
			// Cleared on the first tap, so only one toolbar tap reaches the connectivity checks
			// and the page swap; set again if they fail.
			menuItem.Clicked += async (sender, e) => {
				if(IsTapToolbar)
				{
					IsTapToolbar =false;
					try {
						bool conn = App.Locator.Login.CheckConnection ();
						// Both checks finish before either result is examined; the reachability
						// probe waits up to 5000 milliseconds.
						bool remote =await CrossConnectivity.Current.IsRemoteReachable(Constant.remote,Constant.port,5000);

						if(!conn)
						{
							var _error = new ErrorPage("No connection!");
							// On failure the application's root page is replaced by an error page
							// instead of navigating within this stack.
							Application.Current.MainPage=_error;
							await Navigation.PopToRootAsync();
							return;
						}
						if(!remote)
						{
							var _error = new ErrorPage("Not reachable!");
							Application.Current.MainPage=_error;
							await Navigation.PopToRootAsync();
							return;
						}
						int actid=Convert.ToInt32(ESGlobalSettings.authentication.ResourceID);
						var appPage=new WelcomePageView(Resolver.Resolve<IDevice>(),ESGlobalSettings.authentication.ResourceName);
					 	// Putting the dashboard beneath this page and then popping leaves the
					 	// dashboard on top and removes this page from the stack.
					 	Navigation.InsertPageBefore(appPage,this);
						await this.Navigation.PopAsync();
						IsTapToolbar = false;
					} catch(Exception ex) {
						// Exceptions from the checks or navigation are reported to Insights and
						// not rethrown; the icon works again.
						Insights.Report (ex);
						IsTapToolbar = true;
					}
				}
			};
			// Counts prompts so the reason reminder is shown at most once for the life of this
			// page.
			int alert = 0;
			MessagingCenter.Subscribe<Application,CancelCell>(this, "Alert", (sender,arg) => {
				if(alert==0){
					DisplayAlert("Cancel Leave request", "Please enter the reason.", "OK");
					alert++;
				}
				
			}, Application.Current);
			// When this message arrives, arg[0] is parsed as the transaction id and arg[1] is sent
			// as the reason text.
			MessagingCenter.Subscribe<CancelCell,string[]>(this, "CancelLeave",async(sender,arg) => {
				bool response = await DisplayAlert("Cancel Leave request", "Are you sure you want to cancel the leave request?", "Yes", "No");
				if(response){
						// The request flag is 4 for indie users and 5 for everyone else.
						int flag=4;
						if(!ESGlobalSettings.authentication.isIndie){
							flag=5;
						}
						networkConnection.CheckNetworkConnection ();
						if (networkConnection.IsConnected) {
							loadingService.Show("Loading Please Wait");
							string res=await App.Locator.Leaves.CancelLeaveRequest(ESGlobalSettings.authentication.ResourceID,flag,Convert.ToInt32(arg[0]),arg[1]);	
							// Only a response of "1" counts as success; any other string shows the
							// failure alert.
							if(res=="1"){
								loadingService.ShomImage();
								await Task.Delay(600);
								var appPage=new WelcomePageView(Resolver.Resolve<IDevice>(),ESGlobalSettings.authentication.ResourceName);
								Navigation.InsertPageBefore(appPage,this);
								await Navigation.PopAsync();										
								loadingService.Hide();
							}else {
								await DisplayAlert("Cancel Leave request", "Failed to cancel the leave request", "OK");
							}
							// Runs after both branches, so on success Hide is called twice.
							loadingService.Hide();
						}
						else {
							loadingService.Hide();
							await DisplayAlert ("ES Anywhere", "Sorry, no Internet connectivity detected. Please reconnect and try again.", "OK");
						}	
					}
			});
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
			// Forces a garbage collection each time the page leaves the screen.
			GC.Collect ();
		}
		protected override bool OnBackButtonPressed ()
		{
			var appPage=new WelcomePageView(Resolver.Resolve<IDevice>(),ESGlobalSettings.authentication.ResourceName);
			Navigation.InsertPageBefore(appPage,this);
			Navigation.PopAsync();
			ESGlobalSettings.DashboardCall = true;
			// Returning true stops the platform's default back handling, so the dashboard swap
			// above is the only navigation.
			return true;
		}
		/// <summary>
		/// Builds one request card; the page places only its View in a StackLayout, not in a list
		/// view.
		/// </summary>
		public class CancelCell : ViewCell {
			public bool isShowing{get;set;}
			public CancelCell(Models.LeaveCancel cancel,double X,double Y) {
				var titleColor = Color.FromHex ("#d65c5c");
				// Only the text before the first space is shown: "A B" shows as "A", and a value
				// with no space is shown whole.
				var startDate=cancel.StartDate.Split(' ');
				var endDate=cancel.EndDate.Split(' ');
				var lblLeaveType = new Label(){
					BackgroundColor=Color.White,
					Text="Leave type : "+cancel.LeaveType,
					FontSize=16,
					TextColor=titleColor,
					HorizontalOptions=LayoutOptions.FillAndExpand,
					VerticalOptions=LayoutOptions.FillAndExpand,
					HorizontalTextAlignment=TextAlignment.Start,
					VerticalTextAlignment=TextAlignment.Center
				};
				var lblStartDate = new Label(){
					BackgroundColor=Color.White,
					Text="Start date : "+ startDate[0],
					FontSize=16,
					TextColor=titleColor,
					HorizontalOptions=LayoutOptions.FillAndExpand,
					VerticalOptions=LayoutOptions.FillAndExpand,
					HorizontalTextAlignment=TextAlignment.Start,
					VerticalTextAlignment=TextAlignment.Center
				};
				var lblEndDate = new Label(){
					BackgroundColor=Color.White,
					Text="End date : "+ endDate[0],
					FontSize=16,
					TextColor=titleColor,
					HorizontalOptions=LayoutOptions.FillAndExpand,
					VerticalOptions=LayoutOptions.FillAndExpand,
					HorizontalTextAlignment=TextAlignment.Start,
					VerticalTextAlignment=TextAlignment.Center
				};
				var lblDays = new Label(){
					BackgroundColor=Color.White,
					Text="Days : "+cancel.NoDays.ToString(),
					FontSize=16,
					TextColor=titleColor,
					HorizontalOptions=LayoutOptions.FillAndExpand,
					VerticalOptions=LayoutOptions.FillAndExpand,
					HorizontalTextAlignment=TextAlignment.Start,
					VerticalTextAlignment=TextAlignment.Center
				};
				var lblHours = new Label(){
					BackgroundColor=Color.White,
					Text="Hours : "+cancel.NoHours.ToString(),
					FontSize=16,
					TextColor=titleColor,
					HorizontalOptions=LayoutOptions.FillAndExpand,
					VerticalOptions=LayoutOptions.FillAndExpand,
					HorizontalTextAlignment=TextAlignment.Start,
					VerticalTextAlignment=TextAlignment.Center
				};
				var lblReason = new Label(){
					BackgroundColor=Color.White,
					Text="Please enter the reason for leave cancel",
					TextColor=titleColor,
					FontSize=12
				};
				// Heights scale with Y; for example, Y = 600 gives an editor height of 100.8 and a
				// button height of 35.4.
				var EdReason = new Editor () {
					HeightRequest=Y*0.168,
					BackgroundColor=Color.FromHex("#d9d9d9"),
					TextColor=Color.FromHex("#d65c5c"),
				};
				var Cancel = new Button (){
					BackgroundColor=titleColor,
					Text="CANCEL LEAVE",
					TextColor=Color.White,
					BorderRadius=0,
					HeightRequest=Y*0.059,
					WidthRequest=60,
					FontSize=12
				};
				StackLayout Band;
				// Indie users always see days; other users see hours when NoHours is above zero
				// and days otherwise.
				if (ESGlobalSettings.authentication.isIndie) {
					Band= new StackLayout (){
						Padding=10,
						Spacing=1,
						Children={
							lblLeaveType,
							lblStartDate,
							lblEndDate,							
							lblDays,
							lblReason,
							EdReason,
							Cancel
						},
						VerticalOptions=LayoutOptions.FillAndExpand,
						HorizontalOptions=LayoutOptions.FillAndExpand,
					};
				} else {		
					if (cancel.NoHours > 0) {
						Band= new StackLayout (){
							Padding=10,
							Spacing=1,
							Children={
								lblLeaveType,
								lblStartDate,
								lblEndDate,
								lblHours,
								lblReason,
								EdReason,
								Cancel
							},
							VerticalOptions=LayoutOptions.FillAndExpand,
							HorizontalOptions=LayoutOptions.FillAndExpand,
						};
					}else {
						Band = new StackLayout (){
							Padding=10,
							Spacing=1,
							Children={
								lblLeaveType,
								lblStartDate,
								lblEndDate,
								lblDays,
								lblReason,
								EdReason,
								Cancel
							},
							VerticalOptions=LayoutOptions.FillAndExpand,
							HorizontalOptions=LayoutOptions.FillAndExpand,
						};

					}
				}


				var viewText = new StackLayout (){
					Spacing=1,
					Children={
						Band
					},
					BackgroundColor=Color.White,
					Orientation=StackOrientation.Horizontal,
					VerticalOptions=LayoutOptions.FillAndExpand,
					HorizontalOptions=LayoutOptions.FillAndExpand,
				};

				View = viewText;

				Cancel.Clicked += async (object sender, EventArgs e) => {
					// A null reason and a blank or whitespace-only reason get the same prompt;
					// only text with a visible character goes on to confirmation.
					if (EdReason.Text != null) {
						if (string.IsNullOrWhiteSpace (EdReason.Text)) {
							await App.Locator.Leaves.dialogs.AlertAsync ("Please enter the reason for leave cancellation.", "Cancel Leave request", "OK");
						} else {
							bool response = await App.Locator.Leaves.dialogs.ConfirmAsync ("Are you sure you want to cancel the leave request?", "Cancel Leave request", "Yes", "No");
							if(response){
								int flag=4;
								if(!ESGlobalSettings.authentication.isIndie){
									flag=5;
								}
								// Uses the view model's own network, dialog and loading services,
								// because the cell cannot reach the page's locals.
								App.Locator.Leaves.network.CheckNetworkConnection ();
									if (App.Locator.Leaves.network.IsConnected) {
										App.Locator.Leaves.service.Show("Loading Please Wait");
										string res=await App.Locator.Leaves.CancelLeaveRequest(ESGlobalSettings.authentication.ResourceID,flag,cancel.TransactionID,EdReason.Text);	
										// "1" swaps to the dashboard and "0" shows the failure
										// alert; any other result shows nothing, but the loader is
										// still hidden below.
										switch (res) {
										case "1":
											App.Locator.Leaves.service.ShomImage();
											await Task.Delay(600);
											var appPage=new WelcomePageView(Resolver.Resolve<IDevice>(),ESGlobalSettings.authentication.ResourceName);
											// The top of the shared navigation stack is taken as
											// the page to replace; while a card is tapped, that is
											// this cancel page.
											App.Locator.Leaves.Navigation.InsertPageBefore(appPage,App.Locator.Leaves.Navigation.NavigationStack[App.Locator.Leaves.Navigation.NavigationStack.Count-1]);
											await App.Locator.Leaves.Navigation.PopAsync();									
											App.Locator.Leaves.service.Hide();
											break;
										case "0":
											await App.Locator.Leaves.dialogs.AlertAsync ("Failed to cancel the leave request", "Cancel Leave request", "OK");
											break;
										}
										App.Locator.Leaves.service.Hide();
									}
									else {
										App.Locator.Leaves.service.Hide();
										await App.Locator.Leaves.dialogs.AlertAsync ("Sorry, no Internet connectivity detected. Please reconnect and try again.", "Cancel Leave request", "OK");
									}	
							}
						}
					} else if (EdReason.Text == null) {
						await App.Locator.Leaves.dialogs.AlertAsync ("Please enter the reason for leave cancellation.", "Cancel Leave request", "OK");
					}
					return;
				};
			}
		}

	}
}
