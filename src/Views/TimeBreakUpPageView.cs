/*
 * Shows one week's time breakup as a list of rows, with a bar that expands or collapses every row
 * and three floating buttons for submit, recall and history. The constructor builds the rows from
 * the given week list and wires the expand tap, the "Edit" message sent by task cells and the
 * dashboard toolbar item. An empty list instead shows an alert and leaves the page. Edits,
 * deletes, resubmit comments and the approval trail all open in popups built by CreatePopUp. After
 * a successful update or delete, the page refetches the week ending on that entry's Saturday and
 * rebuilds the rows. Each server action first checks connectivity and reachability and, if either
 * fails, replaces the app's main page with an error page. The status code from GetButtonStatus
 * decides which buttons are enabled and whether Submit asks for resubmit comments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESAnywhere.Core.Device;
using Xamarin.Forms;
using ESAnywhere.Core.IOC;
using System.Net.Http;
using ESAnywhere.Controls;
using ESAnywhere.Consumer;
using System.Threading.Tasks;
using ESAnywhere.Models;
using ESAnywhere.ESProperties;
using ESAnywhere.Pages;
using static ESAnywhere.Consumer.WeeksDataRetrieve;
using static ESAnywhere.Consumer.TimeSheetPanelRetrieve;
using FAB.Forms;
using Xamarin;
using Plugin.Connectivity;
using ESAnywhere.ViewModels;


namespace ESAnywhere.Views
{	
	public class TimeBreakUpPageView : MasterPage
	{
		/// <summary>
		/// Week rows currently shown; the expand tap reads it to rebuild the rows, and a successful
		/// update or delete replaces it with the refetched list.
		/// </summary>
		private IList<Result> weekdata;
		/// <summary>
		/// Holds the popup most recently added by CreatePopUp; the close tap and a finished update
		/// or delete remove whatever this holds, so only the latest popup can be removed through
		/// it.
		/// </summary>
		StackLayout Stack;
		/// <summary>
		/// userComment and hrs belong to the current edit popup; they are reassigned on every Edit
		/// message and also unfocused by any popup's close tap once set.
		/// </summary>
		ExtendedEditor userComment;
		ExtendedEntry hrs;
		ESProperties.Constant constants;
		bool IsTapToolbar ;
		public Label ExapandAll;
		bool _PanelShowing;
		RelativeLayout layout;
		Color fabColor;
		Color pressedColor;
		/// <summary>
		/// X and Y come from the device display and serve as the reference width and height for
		/// sizes and positions on this page, for example popup width X*0.85 or button offset
		/// Y*0.13.
		/// </summary>
		double X;
		double Y;
		/// <summary>
		/// Android uses Buttons and other platforms use iOSButtons; AddButtons fills both in the
		/// order submit, recall, history, and its status switch disables them by that index.
		/// </summary>
		FAB.Forms.FloatingActionButton[] Buttons;
		Controls.RoundedButton[] iOSButtons;
		/// <summary>
		/// Comment editor of the resubmit popup, assigned only when Submit runs in a resubmit
		/// status.
		/// </summary>
		ExtendedEditor user_comments;
		bool PanelShowing
		{
			get { return _PanelShowing; }
			set {
				_PanelShowing = value;
			}
		}
		public TimeBreakUpPageView (IDevice device,IList<Result> weekList)
		{
			constants = new ESProperties.Constant ();
			layout = new RelativeLayout ();

			// Binds the page to the shared view model and hands that view model this page's
			// navigation.
			this.BindingContext = App.Locator.TimeBreakUp;

			App.Locator.TimeBreakUp.Navigation = Navigation;

			var deviceProperties = new DeviceSpecificProperties(device.Display);
			X = deviceProperties.OriginX;
			Y = deviceProperties.OriginY;
			IsTapToolbar = true;
			// expand is captured by every handler below, so rows rebuilt after an update or delete
			// keep the state last chosen with the expand bar.
			bool expand = false;
			fabColor = Color.FromHex ("#d65c5c");
			pressedColor = Color.FromHex ("#e59a9a");
			Title = "";
			// Only Android gets a visible title; other platforms keep it empty.
			if (Xamarin.Forms.Device.OS == Xamarin.Forms.TargetPlatform.Android) {
				Title = "TIME BREAKUP";
			}

			ToolbarItem dashboardItem = new ToolbarItem{
				
				Icon = "Dashboard.png",

			};
			ToolbarItems.Add (dashboardItem);
			
			ExapandAll = new Label {

				Text = ESGlobalSettings.ExpandText,
				BackgroundColor = constants.expand_bg,
				TextColor = constants.expand_txt,
				HeightRequest = 60,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
			};

			var ExpandLayout = new StackLayout {
				Children={ ExapandAll },
				Spacing = 0, 
				Padding = new Thickness(0, 0, 0, 0),
				HeightRequest=45,
				BackgroundColor = constants.expand_bg,
			};

			
			var rowsLayout = new StackLayout {
				
				Padding = new Thickness (0, 0, 0, 0),
				Spacing = 0,
			};

			weekdata = weekList;
			// With at least one week row, the list is also stored globally and the expand bar is
			// shown; otherwise the bar stays hidden and no action buttons are added further down.
			if (weekdata != null && weekdata.Count > 0) {
				ESGlobalSettings.WeekList = weekList;
				ExpandLayout.IsVisible = true;
				for (int i = 0; i < weekdata.Count; i++) {
					rowsLayout.Children.Add (new ViewCells.TimeBreakUpViewCell(weekdata[i],expand,weekdata.Count).View);
				}
			} else {
				ExpandLayout.IsVisible = false;
				// The constructor cannot await, so the alert and the pop are queued on the main
				// thread; the page pops itself as soon as the user dismisses the alert.
				Xamarin.Forms.Device.BeginInvokeOnMainThread (async () => { 

					await DisplayAlert("ES Anywhere","No records found","OK");

					await Navigation.PopAsync();
					

				});
			}

			var expandTap = new TapGestureRecognizer ();
			// The same recognizer is attached to the bar and to its label, so tapping either one
			// toggles the rows.
			ExpandLayout.GestureRecognizers.Add (expandTap);
			ExapandAll.GestureRecognizers.Add (expandTap);

			expandTap.Tapped += async delegate {

				DependencyService.Get<INetworkConnection> ();
				bool conn = App.Locator.Login.CheckConnection ();
				var remote = await CrossConnectivity.Current.IsRemoteReachable (Constant.remote, Constant.port);

				// A missing connection is checked before reachability; either failure swaps the
				// main page for an error page, pops to root and skips the toggle.
				if (conn == false) {
					ErrorPage ep = new ErrorPage ("No connection!");
					Application.Current.MainPage = ep;
					await Navigation.PopToRootAsync ();
					return;
				} else if (remote == false) {
					ErrorPage ep = new ErrorPage ("Not reachable!");
					Application.Current.MainPage = ep;
					await Navigation.PopToRootAsync ();
					return;
				}

				ILoadingService loadingService = DependencyService.Get<ILoadingService>();
				loadingService.Show("Loading");
				PanelShowing = !PanelShowing;

				// The branch is chosen by the label's current text, and the label starts with
				// ESGlobalSettings.ExpandText, so the first tap expands only if that text is
				// exactly "Expand All". Each branch clears the rows and recreates every cell with
				// the new flag.
				if (ExapandAll.Text == "Expand All") {
					ExapandAll.Text = "Collapse All";
					// Expanding resets the shared TimesheetBreakupValue to 0; collapsing leaves it
					// unchanged.
					ESGlobalSettings.TimesheetBreakupValue = 0;
					expand = true;
					if (weekdata!= null) {
						rowsLayout.Children.Clear ();
						for (int i = 0; i < weekdata.Count; i++) {
							rowsLayout.Children.Add (new ViewCells.TimeBreakUpViewCell(weekdata[i],expand,weekdata.Count).View);
						}
					}
				} else {
					ExapandAll.Text = "Expand All";
					expand = false;
					if (weekdata!= null) {
						rowsLayout.Children.Clear ();
						for (int i = 0; i < weekdata.Count; i++) {
							rowsLayout.Children.Add (new ViewCells.TimeBreakUpViewCell(weekdata[i],expand,weekdata.Count).View);
						}
					}
				}
				loadingService.Hide ();
			};

			var scrollContent = new StackLayout{ Spacing = 0 };
			scrollContent.Children.Add (ExpandLayout);
			scrollContent.Children.Add (rowsLayout);
			// Empty block of height Y*0.084 that pads the end of the scrolled content below the
			// last row.
			scrollContent.Children.Add (new StackLayout  { HeightRequest = Y * 0.084, WidthRequest = 50});

			// The scroll view fills the whole relative layout. The buttons and popups added later
			// go into the same layout at fixed positions, so they sit on top of the list.
			layout.Children.Add (new ScrollView { Content = scrollContent }, Constraint.Constant (0), Constraint.Constant (0), Constraint.RelativeToParent((parent) => {
				return parent.Width;
			}), Constraint.RelativeToParent((parent) => {
				return parent.Height;
			}));
			// Buttons are added only when there were rows, matching the visibility chosen above.
			if (ExpandLayout.IsVisible)
				AddButtons ();
			Content = new ScrollView { Content = layout };
		
			// Alerts are accepted only when Application.Current sends them.
			MessagingCenter.Subscribe<Application, GeneralAlert>(this,"ShowAlert",async (sender, message) =>
				{					
					await DisplayAlert("ES Anywhere",message.Message,message.Accept);
				},Application.Current);

			// A null source accepts Edit messages from any TimeBreakUpTaskCell; each message
			// carries the tapped entry and opens an edit popup for it.
			MessagingCenter.Subscribe<ViewCells.TimeBreakUpTaskCell, ResultDetails>(this, "Edit", (sender, arg) => 
				{
					int btn_status = App.Locator.TimeBreakUp.GetButtonStatus();
					// Button statuses 5, 2 and 6 stop the edit popup from opening. In AddButtons
					// these are also the states where Submit is disabled, so entries can only be
					// edited while the sheet can still be submitted or resubmitted.
					if (btn_status == 5 || btn_status == 2 || btn_status == 6) {
						return;
					}
					Label app_cmts = new Label { Text ="Approver Comments : "+arg.ApproverComments, TextColor = fabColor, FontSize = 12, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Start };

					Label upd_cmts = new Label {  Text = "Update Comments : ", TextColor = fabColor, FontSize = 12, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Start };
					Label upd_hrs = new Label { Text = "Update hours : ", TextColor = fabColor, FontSize = 12, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Start };

					// The hours box is prefilled with TaskHours.ToString(), and its sizes scale
					// with Y; for example Y = 1000 gives an entry height of 67.5 and a font size
					// of 27.
					hrs = new ExtendedEntry {BackgroundColor = Color.Gray.MultiplyAlpha(0.3),Text = arg.TaskHours.ToString(),TextColor = fabColor,HeightRequest = Y * 0.0675,XAlign = TextAlignment.Start, HasBorder = false, FontSize = Convert.ToInt16(Y * 0.027),Keyboard = Keyboard.Numeric }; 

					userComment = new ExtendedEditor {BackgroundColor1 = Color.Gray.MultiplyAlpha(0.3),Text = arg.UserComments,TextColor = fabColor,HeightRequest = Y * 0.18, FontSize = Convert.ToInt16(Y * 0.027)}; 

					Button update = new Button {BackgroundColor = fabColor,Text = "UPDATE",TextColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand };

					Button delete = new Button {BackgroundColor = fabColor,Text = "DELETE",TextColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand };

					var buttonlayout = new StackLayout { HeightRequest = Y * 67 / 1000, Children = { update, delete }, Orientation = StackOrientation.Horizontal , Spacing = 20,HorizontalOptions = LayoutOptions.FillAndExpand};

					StackLayout Editentry = new StackLayout {
						VerticalOptions = LayoutOptions.CenterAndExpand, 
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						Padding = 10,
						BackgroundColor=Color.White,
						Spacing=10,
						WidthRequest=X*0.85,
						
					};

					// The approver comments line appears only when there is at least one character
					// of approver comment.
					if(arg.ApproverComments.Length > 0)
					{
					Editentry.Children.Add (app_cmts);
					}
					Editentry.Children.Add(upd_hrs);
					Editentry.Children.Add(hrs);
					Editentry.Children.Add (upd_cmts);
					Editentry.Children.Add (userComment);
					Editentry.Children.Add (buttonlayout);
	
					// With layID 4 the form goes into the popup directly without a scroll view,
					// and the popup is pinned to the top.
					CreatePopUp (Editentry, 4, "EDIT " + arg.TaskName);

					update.Clicked += async (sen, eve) =>{
						bool conn = App.Locator.Login.CheckConnection ();
						var remote = await CrossConnectivity.Current.IsRemoteReachable (Constant.remote, Constant.port);

						if (conn == false) {
							ErrorPage ep = new ErrorPage ("No connection!");
							Application.Current.MainPage = ep;
							await Navigation.PopToRootAsync ();
							return;
						} else if (remote == false) {
							ErrorPage ep = new ErrorPage ("Not reachable!");
							Application.Current.MainPage = ep;
							await Navigation.PopToRootAsync ();
							return;
						}

						// The check compares text forms: an entry of 8 hours with "8" still typed
						// and an unchanged comment stops here, while typing "8.0" counts as a
						// change and goes on.
						if (arg.TaskHours.ToString() == hrs.Text && arg.UserComments == userComment.Text) {
							await App.Locator.Leaves.dialogs.AlertAsync ("No changes done.","Edit entry","OK");
							return;
						}
						 

						// Commas become points before validation, so "7,5" is checked and parsed
						// as "7.5".
						string text = hrs.Text.Replace (",",".");
						// Validation returns "ok" or a message, and any message is shown to the
						// user as it is.
						string valid = App.Locator.TimeBreakUp.Validation (text);

						if (valid == "ok") {
							// An empty hours box is sent as zero hours.
							if (text == "" || text == null)
								text = "0";
							double result = 0; 
							// Parsing uses the invariant culture and allows only a decimal point,
							// so a sign or a thousands separator fails and gives the "valid
							// number" alert; "7.5" becomes 7.5. The same text is parsed again for
							// the call.
							if (Double.TryParse (text.Replace (ESGlobalSettings.gStrDecimal_Seperator, "."), global::System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out result)) {
								// arg.Date must be in yyyy-MM-dd form, or ParseExact throws before
								// anything is sent.
								bool set = await App.Locator.TimeBreakUp.UpdateEntry (DateTime.ParseExact (arg.Date, "yyyy-MM-dd", null), ESGlobalSettings.authentication.ResourceID, arg.TaskID, userComment.Text, Double.Parse (text.Replace (ESGlobalSettings.gStrDecimal_Seperator, "."), global::System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture));
								if (set) {

									ILoadingService loadingService = DependencyService.Get<ILoadingService>();
									// Once the server accepts the change, the loading image stays
									// up while today's entry status is refreshed for the welcome
									// page.
									loadingService.ShomImage();

									App.Locator.Welcome.Status = await LoginRetrieve.GetTimeEnteredStatus (DateTime.Today.Date, ESGlobalSettings.authentication.ResourceID);
									// A fixed 500 ms wait comes before the popup is unfocused and
									// removed.
									await Task.Delay(500);
									userComment.Unfocus ();
									hrs.Unfocus ();
									userComment.TriggerFocus = false;

									layout.Children.Remove (Stack);



									var entryDate = DateTime.ParseExact (arg.Date, "yyyy-MM-dd", null).Date;

									// DayOfWeek counts Sunday as 0, so this moves to the Saturday
									// closing the entry's week; a Wednesday (3) entry gives 3 more
									// days, and a Saturday entry gives itself.
									DateTime finalDate = entryDate.AddDays(6-(int)entryDate.DayOfWeek);
									// Refetches the rows of that week and today's time sheet
									// panel, which is kept globally.
									IList<Result> breakUpList = await App.Locator.TimeBreakUp.GetBreakUpFinalList(finalDate,ESGlobalSettings.authentication.ResourceID);

									ESGlobalSettings.TimeSheetPanel = await App.Locator.TimeSheet.GetTimeSheetPanelFinalList(DateTime.Today.Date,ESGlobalSettings.authentication.ResourceID);
									weekdata = breakUpList;
									// If the refetched week is empty, the rows are cleared, the
									// loader is hidden, an alert is shown and the page pops.
									if (weekdata != null && weekdata.Count > 0) {
										rowsLayout.Children.Clear ();
										// Stores the freshly fetched list.
										ESGlobalSettings.WeekList = weekdata;
										ExpandLayout.IsVisible = true;

										for (int i = 0; i < weekdata.Count; i++) {
											rowsLayout.Children.Add (new ViewCells.TimeBreakUpViewCell(weekdata[i],expand,weekdata.Count).View);
										}

									} else {
										rowsLayout.Children.Clear ();

										// The loader is hidden before the alert so it doesn't
										// cover it; the later Hide call runs again after the pop.
										loadingService.Hide();
										await DisplayAlert("ES Anywhere","No records found","OK");


										await Navigation.PopAsync();
									}
									loadingService.Hide();

								} else {
									// A failed update leaves the popup open with the typed values.
									await App.Locator.Leaves.dialogs.AlertAsync ("Sorry,Update entry failed!","Message","OK");
								}

							} else {
								await App.Locator.Leaves.dialogs.AlertAsync ("Please enter valid number only.","Message","OK");
							}
						} else {
							await App.Locator.Leaves.dialogs.AlertAsync (valid,"Message","OK");
						}

					};

					// Delete runs the same connectivity checks, asks for confirmation, and on
					// success refreshes exactly like update.
					delete.Clicked += async (sen, eve) =>{
						bool conn = App.Locator.Login.CheckConnection ();
						var remote = await CrossConnectivity.Current.IsRemoteReachable (Constant.remote, Constant.port);

						if (conn == false) {
							ErrorPage ep = new ErrorPage ("No connection!");
							Application.Current.MainPage = ep;
							await Navigation.PopToRootAsync ();
							return;
						} else if (remote == false) {
							ErrorPage ep = new ErrorPage ("Not reachable!");
							Application.Current.MainPage = ep;
							await Navigation.PopToRootAsync ();
							return;
						}

						// Answering No does nothing, and the popup stays open.
						bool acceptdelete = await App.Locator.Leaves.dialogs.ConfirmAsync ("Are you sure, you want to delete?","Delete entry","Yes", "No");

						if (acceptdelete) {
							bool set = await App.Locator.TimeBreakUp.DeleteEntry (DateTime.ParseExact (arg.Date, "yyyy-MM-dd", null), ESGlobalSettings.authentication.ResourceID, arg.TaskID);
							if (set) {

								ILoadingService loadingService = DependencyService.Get<ILoadingService>();
								loadingService.ShomImage();

								App.Locator.Welcome.Status = await LoginRetrieve.GetTimeEnteredStatus (DateTime.Today.Date, ESGlobalSettings.authentication.ResourceID);
								await Task.Delay(500);

								userComment.Unfocus ();
								hrs.Unfocus ();
								userComment.TriggerFocus = false;

								layout.Children.Remove (Stack);



								var entryDate = DateTime.ParseExact (arg.Date, "yyyy-MM-dd", null).Date;

								DateTime finalDate = entryDate.AddDays(6-(int)entryDate.DayOfWeek);

								IList<Result> result = await App.Locator.TimeBreakUp.GetBreakUpFinalList(finalDate,ESGlobalSettings.authentication.ResourceID);
								ESGlobalSettings.TimeSheetPanel = await App.Locator.TimeSheet.GetTimeSheetPanelFinalList(DateTime.Today.Date,ESGlobalSettings.authentication.ResourceID);
								weekdata = result;

								if (weekdata != null && weekdata.Count > 0) {

									rowsLayout.Children.Clear ();
									ESGlobalSettings.WeekList = weekdata;
									ExpandLayout.IsVisible = true;
									for (int i = 0; i < weekdata.Count; i++) {
										rowsLayout.Children.Add (new ViewCells.TimeBreakUpViewCell(weekdata[i],expand,weekdata.Count).View);
									}

								} else {
									rowsLayout.Children.Clear ();

									loadingService.Hide();
									await DisplayAlert("ES Anywhere","No records found","OK");
									await Navigation.PopAsync();
								}
								loadingService.Hide();
							} else {
								await App.Locator.Leaves.dialogs.AlertAsync ("Sorry,Delete entry failed!","Message","OK");
							}
						}

					};

					// count is created once for each edit popup, so the length alert shows at most
					// once for that popup.
					int count = 0;
					userComment.TextChanged += delegate(object s, TextChangedEventArgs ea) {
						var editor = s as ExtendedEditor;
						var val = editor.Text;

						// Once the text goes past 99 characters it is cut to its first 100; a 120
						// character paste becomes 100, and at exactly 100 the text is reassigned
						// unchanged. The editor loses focus each time.
						if (val.Length > 99) {
							val = val.Substring (0, 100);
							editor.Text = val;

							if (count == 0)
							{
								// The alert is not awaited, so the handler finishes at once.
								App.Locator.Leaves.dialogs.AlertAsync("Please enter character less than 100","Message","OK");

								count = count + 1;
							}

							userComment.Unfocus();
						}
					};
				}, null);

			// IsTapToolbar is set back to true only when the navigation throws, so the dashboard
			// item navigates at most once for each page instance.
			ToolbarItems [0].Clicked += async delegate(object sender, EventArgs e) {

				if (IsTapToolbar) {
					IsTapToolbar = false;

					try {
						// The converted value is discarded; a ResourceID that is not a whole
						// number throws into the catch, which skips navigation and resets the
						// flag.
						Convert.ToInt32 (ESGlobalSettings.authentication.ResourceID);

						var welcomePage=new WelcomePageView(Resolver.Resolve<IDevice> (),ESGlobalSettings.authentication.ResourceName);
						// The welcome page is inserted under this page and this page is popped, so
						// the welcome page takes this page's place on the stack.
						this.Navigation.InsertPageBefore(welcomePage, this);
						await this.Navigation.PopAsync();
					}
					catch (Exception ex) {
						Insights.Report (ex);
						IsTapToolbar = true;
					}
				}
			};
		}

		/// <summary>
		/// Builds a popup from a coloured header, a close image and the given inner layout,
		/// overlays it on the page at the origin and stores it in Stack. layID chooses the width,
		/// whether the inner layout scrolls, and the height: 1 for the trail, 2 for resubmit
		/// comments, 4 for editing.
		/// </summary>
		public void CreatePopUp(StackLayout inner,int layID,string head)
		{
			double width=0;
			// Only layID 0 on Android gets the narrower width X/1.5; every other case uses X*0.85.
			if (layID == 0 && Xamarin.Forms.Device.OS == Xamarin.Forms.TargetPlatform.Android) {
				width = X / 1.5;
			} else {
				width = X * 0.85;
			}

			var textHead = new Label { HeightRequest = Y * 0.084, Text = head, TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center, BackgroundColor = fabColor , FontSize=X * 0.04};
			var headCont = new StackLayout { WidthRequest = width - 5, BackgroundColor = fabColor,Children = {textHead}, VerticalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness (5, 0, 0, 0)};
			var clear = new Image { Source = "Clear.png",HeightRequest= Y * 0.095,WidthRequest= Y * 0.095};

			var cont = new RelativeLayout ();

			cont.Children.Add (headCont, Constraint.RelativeToParent((parent) => {
				return 0;
			}), Constraint.RelativeToParent((parent) => {
				return 0;
			}));
			// The close image sits 0.13*X from the right edge of the header container and is
			// raised by 0.01*Y.
			cont.Children.Add (clear, Constraint.RelativeToParent((parent) => {
				return parent.Width- 0.13 * X; 
			}), Constraint.RelativeToParent((parent) => {
				return -Y*0.01;
			}));

			// The scroll view is used only for layIDs other than 2 and 4, which add the inner
			// layout directly.
			var scrollcont = new ScrollView{WidthRequest = width, Content = inner, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions=LayoutOptions.CenterAndExpand};





			var miscon = new StackLayout{ Spacing = 0, WidthRequest = width,  Children = { cont },VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions=LayoutOptions.CenterAndExpand};
			if (layID == 4) {
				miscon.Children.Add (inner);
			} else if (layID == 2) {
								miscon.Children.Add (inner);
						} else {
				miscon.Children.Add (scrollcont);
			}
			// A full-width backdrop that is half-transparent black and 0.86*Y high, with 20 units
			// of top padding, surrounds the popup.
			var frame = new StackLayout { 
				Padding=new Thickness (0, 20, 0, 0),
				Spacing=0,
				WidthRequest=X,
				BackgroundColor=new Color(0,0,0,0.5),
				Children = { miscon }, 
				VerticalOptions=LayoutOptions.CenterAndExpand, 
				HorizontalOptions=LayoutOptions.CenterAndExpand , 
				HeightRequest=Y * 0.86
			};

			this.Stack=frame;
			// Heights by layID: 2 is pinned to the top at Y/2.5, 1 grows to 0.8*Y only with more
			// than 10 rows, 4 copies the inner layout's requested height, and any other value uses
			// Y/2.2.
			if (layID == 2) {
				Stack.VerticalOptions = LayoutOptions.Start;
				miscon.VerticalOptions = LayoutOptions.Start;
				miscon.HeightRequest = Y / 2.5;
			} else if (layID == 1) {
				if (inner.Children.Count>10) {
					miscon.HeightRequest = Y * 0.8;
				}
			} else if (layID == 4) {

				Stack.VerticalOptions = LayoutOptions.Start;
				miscon.VerticalOptions = LayoutOptions.Start;
				miscon.HeightRequest = inner.HeightRequest;
			}

			else {

				miscon.HeightRequest = Y/2.2;


			}

			// The header is made taller on iOS.
			if (Xamarin.Forms.Device.OS == Xamarin.Forms.TargetPlatform.iOS) {
				textHead.HeightRequest = Y*0.09;
			}
			// Added last, so the popup is drawn above the list and the buttons.
			layout.Children.Add (Stack,Constraint.RelativeToParent((parent) => {
				return 0;
			}), Constraint.RelativeToParent((parent) => {
				return 0;
			}));

			var tapForPopUp = new TapGestureRecognizer ();
			clear.GestureRecognizers.Add (tapForPopUp);

			tapForPopUp.Tapped += delegate {
				// user_comments exists only after the resubmit popup has been built, which is the
				// only popup with layID 2.
				if(layID==2){
					user_comments.Unfocus();
					user_comments.TriggerFocus = false;
				}
				// After any edit popup, these fields stay set, so closing any later popup also
				// unfocuses them.
				if(userComment!=null && hrs!=null){
					userComment.Unfocus();
					hrs.Unfocus();
					userComment.TriggerFocus = false;
				}
				layout.Children.Remove (Stack);
			};
		}

		/// <summary>
		/// Adds the submit, recall and history buttons at the bottom of the page and disables them
		/// according to the view model's status code. Android uses floating action buttons, and
		/// other platforms use rounded buttons.
		/// </summary>
		public void AddButtons()
		{
			
			// Both arrays are built on every call whatever the platform, and each Command getter
			// returns a new Command object.
			Buttons = new FAB.Forms.FloatingActionButton[] {
				new FAB.Forms.FloatingActionButton { NormalColor = fabColor , Source = "Submit.png", Command = TimeSheetSubmit, DisabledColor = pressedColor, PressedColor = pressedColor},
				new FAB.Forms.FloatingActionButton { NormalColor = fabColor ,Source = "Recall.png", Command = TimeSheetRecall,DisabledColor = pressedColor, PressedColor = pressedColor},
				new FAB.Forms.FloatingActionButton { NormalColor = fabColor ,Source = "History.png", Command = TimeSheetHistory, DisabledColor = pressedColor, PressedColor = pressedColor},
			};

			iOSButtons = new Controls.RoundedButton[]
				{
					new Controls.RoundedButton{ BackgroundColor = fabColor , Image = "Submit.png", Command = TimeSheetSubmit, HeightRequest = X*0.156,WidthRequest=X*0.156,BorderRadius= Convert.ToInt16(X*0.156*0.5)},
					new Controls.RoundedButton{ BackgroundColor = fabColor ,Image = "Recall.png", Command = TimeSheetRecall,HeightRequest = X*0.156,WidthRequest = X*0.156,BorderRadius=Convert.ToInt16(X*0.156*0.5)},
					new Controls.RoundedButton{ BackgroundColor = fabColor ,Image = "History.png", Command = TimeSheetHistory,HeightRequest = X*0.156,WidthRequest = X*0.156,BorderRadius=Convert.ToInt16(X*0.156*0.5)}
				};

			if (Xamarin.Forms.Device.OS == Xamarin.Forms.TargetPlatform.Android) {
				// Left edges are at 13.8%, 41.6% and 69.4% of the width, 0.13*Y above the bottom;
				// a width of 360 gives about 49.7, 149.8 and 249.8.
				layout.Children.Add (Buttons [0], Constraint.RelativeToParent((parent) => {
					return parent.Width * 0.138;
				}), Constraint.RelativeToParent((parent) => {
					return parent.Height - Y*0.13;
				}));
				layout.Children.Add (Buttons [1], Constraint.RelativeToParent((parent) => {
					return parent.Width * 0.416;
				}), Constraint.RelativeToParent((parent) => {
					return parent.Height - Y*0.13;
				}));
				layout.Children.Add (Buttons [2], Constraint.RelativeToParent((parent) => {
					return parent.Width * 0.694;
				}), Constraint.RelativeToParent((parent) => {
					return parent.Height - Y*0.13;
				}));

				// Status map: 1 disables recall and history, 2 disables submit, 3, 4 and 7 disable
				// recall, and 5 and 6 disable submit and recall; any other code leaves all three
				// enabled.
				int btn_status = App.Locator.TimeBreakUp.GetButtonStatus();

				switch (btn_status) {

				case 1:	
					Buttons [1].IsEnabled = false;
					Buttons [2].IsEnabled = false;
					break;

				case 2:	
					Buttons [0].IsEnabled = false;
					break;


				case 3:	
					Buttons [1].IsEnabled = false;
					break;
					
				case 4:	
					Buttons [1].IsEnabled = false;
					break;
				case 5:	
					Buttons [0].IsEnabled = false;
					Buttons [1].IsEnabled = false;
					break;
				case 6:	
					Buttons [0].IsEnabled = false;
					Buttons [1].IsEnabled = false;
					break;
				case 7:
					Buttons [1].IsEnabled = false;
					break;


				}
				// Returning here keeps the rounded buttons off the page on Android.
				return;
			}

			layout.Children.Add (iOSButtons [0], Constraint.RelativeToParent((parent) => {
				return parent.Width * 0.138;
			}), Constraint.RelativeToParent((parent) => {
				// The rounded buttons use the same columns as on Android but sit 0.118*Y above the
				// bottom.
				return parent.Height - Y*118/1000;
			}));
			layout.Children.Add (iOSButtons [1], Constraint.RelativeToParent((parent) => {
				return parent.Width * 0.416;
			}), Constraint.RelativeToParent((parent) => {
				return parent.Height - Y*0.118;
			}));
			layout.Children.Add (iOSButtons [2], Constraint.RelativeToParent((parent) => {
				return parent.Width * 0.694;
			}), Constraint.RelativeToParent((parent) => {
				return parent.Height - Y*0.118;
			}));
			// Same status map as on Android; each disabled rounded button also gets pressedColor
			// as its background to show that it is off.
			int status = App.Locator.TimeBreakUp.GetButtonStatus();
			switch (status) {

			case 1:	
				iOSButtons [1].IsEnabled = false;
				iOSButtons [2].IsEnabled = false;
				iOSButtons [1].BackgroundColor = pressedColor;
				iOSButtons [2].BackgroundColor = pressedColor;
				break;

			case 2:	
				iOSButtons [0].IsEnabled = false;
				iOSButtons [0].BackgroundColor = pressedColor;
				break;

			case 3:	
				iOSButtons [1].IsEnabled = false;
				iOSButtons [1].BackgroundColor = pressedColor;
				break;
				
			case 4:	
				iOSButtons [1].IsEnabled = false;
				iOSButtons [1].BackgroundColor = pressedColor;
				break;

			case 5:	
				iOSButtons [0].IsEnabled = false;
				iOSButtons [1].IsEnabled = false;
				iOSButtons [0].BackgroundColor = pressedColor;
				iOSButtons [1].BackgroundColor = pressedColor;
				break;

			case 6:	
				iOSButtons [0].IsEnabled = false;
				iOSButtons [1].IsEnabled = false;
				iOSButtons [0].BackgroundColor = pressedColor;
				iOSButtons [1].BackgroundColor = pressedColor;
				break;

			case 7:
				iOSButtons [1].IsEnabled = false;
				iOSButtons [1].BackgroundColor = pressedColor;
				break;


			}

		}


		/// <summary>
		/// Submit command. Statuses 3, 4 and 7 open a popup asking for a resubmit reason; any other
		/// status submits straight away with an empty comment.
		/// </summary>
		public Command TimeSheetSubmit {
			get {
				return new Command (async () => {

					ILoadingService loadingService = DependencyService.Get<ILoadingService>();
					DependencyService.Get<INetworkConnection> ();
					bool conn = App.Locator.Login.CheckConnection ();
					var remote = await CrossConnectivity.Current.IsRemoteReachable (Constant.remote, Constant.port);

					if (conn == false) {
						ErrorPage ep = new ErrorPage ("No connection!");
						Application.Current.MainPage = ep;
						await Navigation.PopToRootAsync ();
					} else if (remote == false) {
						ErrorPage ep = new ErrorPage ("Not reachable!");
						Application.Current.MainPage = ep;
						await Navigation.PopToRootAsync ();
					} else {
						bool isResubmit = false;


						// GetButtonStatus can be called up to three times here, once for each
						// status tested.
						if (App.Locator.TimeBreakUp.GetButtonStatus () == 3 || App.Locator.TimeBreakUp.GetButtonStatus () == 4 || App.Locator.TimeBreakUp.GetButtonStatus () == 7) {
							isResubmit = true;
						}

						if (isResubmit) {

							user_comments = new ExtendedEditor {FontSize = 15,BackgroundColor1 = Color.FromHex("#faebeb") ,TextColor = fabColor,HeightRequest = Y*0.25,WidthRequest = X/1.5 };

							var done = new Button { BackgroundColor = fabColor, Text = "DONE", TextColor = Color.White, BorderRadius = 0, WidthRequest=X/1.5 };

							var buttons = new StackLayout{ Children = { user_comments, done },Spacing=0 };   

							// layID 2 puts the comment popup at the top with height Y/2.5.
							CreatePopUp (buttons, 2, "ENTER COMMENTS");

							user_comments.IsMainPopUp = true;

							user_comments.Focus ();

							user_comments.TriggerFocus = true;

							// Done needs text that is not only whitespace; null or blank text
							// shows the same reminder and nothing is sent.
							done.Clicked += async delegate(object sender, EventArgs e) {
								if (user_comments.Text !=null) {
									if(!String.IsNullOrWhiteSpace(user_comments.Text)){
										user_comments.Unfocus ();
										user_comments.TriggerFocus = false;

										loadingService.Show("Loading");
										// Submits the week at the view model's refernecDate with
										// the resubmit flag and the typed reason.
										bool set = await App.Locator.TimeBreakUp.ApproveSubmit (App.Locator.TimeBreakUp.refernecDate, ESGlobalSettings.authentication.ResourceID, isResubmit ,user_comments.Text);
										if (set) {
										    
											
											loadingService.ShomImage();

											await Task.Delay(500);
											loadingService.Hide();
											// A successful submit shows the image for 500 ms and
											// then leaves this page.
											await Navigation.PopAsync ();

										} else {
											loadingService.Hide();
											await DisplayAlert ("Message", "Sorry, Timesheet submit failed!", "OK");
										}

									}else{

										await DisplayAlert ("Message", "Please enter the reason for re-submitting the time sheet." , "OK");

									}
								}else{
									await DisplayAlert ("Message", "Please enter the reason for re-submitting the time sheet." , "OK");
								}
							};

							user_comments.TextChanged += delegate(object sender, TextChangedEventArgs e) {

								var editor = sender as ExtendedEditor;
								var val = editor.Text;
								// Text over 100 characters is cut back to 100 at once, so a paste
								// well past the limit gives one alert. The Text assignment triggers
								// the event again, which then passes the check.
								if (val.Length > 100) {
									val = val.Remove (100);
									editor.Text = val;
									// The alert is not awaited, so trimming does not wait for the
									// user.
									DisplayAlert("Message","Please enter character less than 100","OK");
								}


							};

						} else {
							// Plain submit sends an empty comment.
							loadingService.Show("Loading");
							bool set = await App.Locator.TimeBreakUp.ApproveSubmit (App.Locator.TimeBreakUp.refernecDate, ESGlobalSettings.authentication.ResourceID, isResubmit ,"");
							if (set) {
								loadingService.ShomImage();

								await Task.Delay(500);
								loadingService.Hide();
							  	await Navigation.PopAsync ();

							} else {
								loadingService.Hide();
								await DisplayAlert ("Message", "Sorry, Timesheet submit failed!", "OK");
							}
						}


					}
				});
			}
		}

		/// <summary>
		/// Recall command: after the connectivity checks, it asks the server to recall the week at
		/// refernecDate and reports the outcome.
		/// </summary>
		public Command TimeSheetRecall {

			get {
				return new Command (async () => {
					ILoadingService loadingService = DependencyService.Get<ILoadingService>();

					DependencyService.Get<INetworkConnection> ();
					bool conn = App.Locator.Login.CheckConnection ();
					var remote = await CrossConnectivity.Current.IsRemoteReachable (Constant.remote, Constant.port);

					if (conn == false) {
						ErrorPage ep = new ErrorPage ("No connection!");
						Application.Current.MainPage = ep;
						await Navigation.PopToRootAsync ();
					} else if (remote == false) {
						ErrorPage ep = new ErrorPage ("Not reachable!");
						Application.Current.MainPage = ep;
						await Navigation.PopToRootAsync ();
					} else {


						loadingService.Show("Loading");
						int res = await App.Locator.TimeBreakUp.OnRecall (App.Locator.TimeBreakUp.refernecDate, ESGlobalSettings.authentication.ResourceID);

						loadingService.Hide();
						// 0 means recalled, 1 approved and 2 rejected; any other code shows no
						// message.
						if (res == 0) {
							await DisplayAlert ("Recall", "Your timesheet has been recalled,you can edit and resubmit for approval", "OK");
						} else if (res == 1) {
							await DisplayAlert ("Recall", "Your timesheet has been approved.Please request your manager to unfreeze.", "OK");
						} else if (res == 2) {
							await DisplayAlert ("Recall", "Your timesheet has been rejected.", "OK");
						}

						// The page pops after a recall attempt whatever the result code.
						await Navigation.PopAsync ();
					}

				});
			}
		}

		/// <summary>
		/// History command: it fetches the approval trail for refernecDate and shows one cell for
		/// each trail entry in a popup.
		/// </summary>
		public Command TimeSheetHistory {

			get {
				return new Command (async () => {
					ILoadingService loadingService = DependencyService.Get<ILoadingService>();
					DependencyService.Get<INetworkConnection> ();
					bool conn = App.Locator.Login.CheckConnection ();
					var remote = await CrossConnectivity.Current.IsRemoteReachable (Constant.remote, Constant.port);

					if (conn == false) {
						ErrorPage ep = new ErrorPage ("No connection!");
						Application.Current.MainPage = ep;
						await Navigation.PopToRootAsync ();
					} else if (remote == false) {
						ErrorPage ep = new ErrorPage ("Not reachable!");
						Application.Current.MainPage = ep;
						await Navigation.PopToRootAsync ();
					} else {

						loadingService.Show("Loading");
						var list = await App.Locator.TimeBreakUp.GetTrail (App.Locator.TimeBreakUp.refernecDate, ESGlobalSettings.authentication.ResourceID);
						loadingService.Hide();




						var approvallayout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, Spacing = 1 };

						// A null trail shows nothing more once the loader is hidden.
						if (list != null) {
							for (int i = 0; i < list.ApprovalTaskListDetails.Count; i++) {

								approvallayout.Children.Add (new ViewCells.ApprovalTrailCell (list.ApprovalTaskListDetails [i]).View);
							}

							// layID 1 lets the trail scroll and grows the popup to 0.8*Y when
							// there are more than 10 entries.
							CreatePopUp (approvallayout, 1, "APPROVAL TRAIL");
						}
					}
				});
			}
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
			// Forces a garbage collection each time the page disappears.
			GC.Collect();

		}

		protected override void OnParentSet ()
		{
			base.OnParentSet ();
			// A page taken off the navigation stack is left for good, so it stops receiving the
			// messages meant for the pages shown after it.
			if (Parent == null) {
				MessagingCenter.Unsubscribe<Application, GeneralAlert> (this, "ShowAlert");
				MessagingCenter.Unsubscribe<ViewCells.TimeBreakUpTaskCell, ResultDetails> (this, "Edit");
			}
		}


	}

}
