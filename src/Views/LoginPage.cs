/*
 * Builds the login screen in code and binds it to the login view model shared through App.Locator.
 * The constructor reads the remembered credentials first: when the stored flag is "true" it fills
 * the fields and logs in at once through LoginWithRememberedDetails, and when the flag is "false"
 * or null it lays out the full form and wires its handlers. The login button checks connectivity
 * and server reachability, authenticates through the model, then stores or clears the remembered
 * details and pushes the welcome page. A failed remembered login clears the stored details and
 * pushes a fresh LoginPage. The back button asks before closing the app on Android.
 */
using Plugin.Connectivity;
using System;
using System.Linq;
using System.Text;
using Xamarin;
using Xamarin.Forms;
using ESAnywhere.ESProperties;

using ESAnywhere.Views;
using ESAnywhere.Pages;
using ESAnywhere.Controls;
using CheckBox = ESAnywhere.Controls.CheckBox;
using ESAnywhere.Core.Device;
using ESAnywhere.Core.IOC;
using ESAnywhere.ViewModels;
using ESAnywhere.Models;

namespace ESAnywhere.Views
{
    public class LoginPage : ContentPage
    {
        /// <summary>
        /// Supplies bg_color and fore_color; the button swaps the two so it stands out against the
        /// page.
        /// </summary>
        Constant constants = new Constant();
        /// <summary>
        /// Holds the result of GetAuthenticatedData; an empty string means authentication failed
        /// and any other value counts as success.
        /// </summary>
        public string EmployeeName = "";
        /// <summary>
        /// Starts true. It is set from the exit dialog, and a false value makes later back presses
        /// skip the dialog.
        /// </summary>
        bool bExit=true;
        /// <summary>
        /// Starts true and is flipped only by the tap on the remember-me layout. Login reads it on
        /// both platforms.
        /// </summary>
        private bool _RememberMe = true;
        /// <summary>
        /// Tracks whether the password is masked; the eye tap flips it together with
        /// password.IsPassword.
        /// </summary>
        bool PasswordHidden = true;
        private bool RememberMe
        {
            get
            {
                return _RememberMe;
            }
            set { _RememberMe = value; }
        }
        public LoginPage(IDevice device,string UserName)
        {
            var model = App.Locator.Login;
            this.BindingContext = model;
            model.Navigation = this.Navigation;

            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = constants.bg_color;

            // Get loading service instance
            var loadingService = DependencyService.Get<ILoadingService>();

            // Retrieves the data from the user name and password previously stored.
            string[] retrive = model.GetRemember();

            // Replaces the UserName argument with the name the model has stored.
            // LoginWithRememberedDetails stores the capitalized name before it builds a new page,
            // so that name arrives here.
            UserName = model.GetUserName();

            //Get device specfic geometry proportions
            var deviceProp = new DeviceSpecificProperties(device.Display);

            // Every size below is a fraction of X or Y. For example, with Y = 800 the first row is
            // 60 units tall and the logo row is 160.
            var X = deviceProp.OriginX;
            var Y = deviceProp.OriginY;
            // Zero spacing makes each row exactly its computed height, so the layout depends only
            // on the fractions below.
            Grid mainGrid = new Grid {RowSpacing=0,ColumnSpacing=0};
            mainGrid.Padding = 0;

            // Sixteen fixed rows whose fractions add up to 0.944 of Y. Content goes in rows 1, 3,
            // 5, 7, 9, 11, 13 and 15, and the rows between them are spacers. Adding or removing a
            // row shifts every row index used in the Children.Add calls.
            mainGrid.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(Y*0.075, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(Y*0.2, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(Y*0.075, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(Y*0.075, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(Y*0.01, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(Y*0.075, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(Y*0.01, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(Y*0.075, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(Y*0.01, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(Y*0.056, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(Y*0.02, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(Y*0.075, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(Y*0.02, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(Y*0.056, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(Y*0.056, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(Y*0.056, GridUnitType.Absolute) }
            };

            // Column 0 is a 20-unit left margin, column 1 holds the icons, columns 2 and 3 share
            // the remaining width equally, and column 4 is a 20-unit right margin.
            mainGrid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(20, GridUnitType.Absolute)},
                new ColumnDefinition { Width = new GridLength(20, GridUnitType.Absolute) },
                 new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                 new ColumnDefinition { Width = new GridLength(20, GridUnitType.Absolute) }
            };

            //set image for login page
            var img = new Image { Source = "LoginScreenlogo.png" };
            // Matches the Y*0.2 height of grid row 1, where the logo is placed.
            img.HeightRequest = Y * 0.2;
            img.WidthRequest = X*0.5;

            //user name
            var userNameIcon = new Image { Source = "Username.png" };
            userNameIcon.HeightRequest = Y * 0.027;
            userNameIcon.WidthRequest = Y * 0.027;
            // Pre-filled with the stored user name so a returning user only needs to type the
            // password.
            var userName = new Entry
            {
                BackgroundColor = constants.bg_color,
                TextColor = constants.fore_color,
                Placeholder = "Username",
                Text = UserName
            };

            //password
            var passwordIcon = new Image { Source = "Password.png" };
            passwordIcon.HeightRequest = Y * 0.027;
            passwordIcon.WidthRequest = Y * 0.027;
            // Starts masked; the eye gesture switches IsPassword on and off.
            var password = new NormalEntry
            {
                IsPassword = true,
                BackgroundColor = constants.bg_color,
                TextColor = constants.fore_color,
                Placeholder = "Password"
            };

            //set login button
            var button = new Button
            {
                Text = "LOGIN",
                BackgroundColor = constants.fore_color,
                TextColor = constants.bg_color,
                BorderRadius = 0,
                WidthRequest = X*0.5
            };

            // Has no source until a failed login sets AlertIcon.png, so the alert row shows
            // nothing at first.
            var alert = new Image { HeightRequest = Y * 0.023, WidthRequest = Y * 0.024 };
            var alertmsg = new Label { BackgroundColor = constants.bg_color, TextColor = constants.fore_color, FontSize = 16, VerticalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.FillAndExpand };
            // The remember-me image used on iOS; the tap handler swaps it between the checked and
            // unchecked pictures.
            var remember = new Image { Source = "CheckboxLogin.png", HeightRequest = Y * 0.027, WidthRequest = Y * 0.027 };
            //set remember me lable
            var lblRemember = new Label { BackgroundColor = constants.bg_color, TextColor = constants.fore_color, Text = "Remember me", FontSize = 16, VerticalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.FillAndExpand };

            //set remember me check box and layout
            var chk = new CheckBox { Checked = true, DefaultText = "Remember me", FontSize = 20 };
            // Its text is set further down from the build number that the loading service returns.
            var versionLabel = new Label { BackgroundColor = constants.bg_color, TextColor = constants.fore_color, FontSize = 16, HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Center };
            // Placeholder that each platform branch replaces; on any other platform it stays an
            // empty layout.
            StackLayout rememberme = new StackLayout();
            

            // iOS shows an image and a label instead of the CheckBox. chk is unchecked and not
            // shown here, so the iOS login path reads only RememberMe.
            if(Device.OS == TargetPlatform.iOS)
            {
                rememberme = new StackLayout
                {
                    WidthRequest = X * 0.5,
                    Spacing = 5,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { remember,lblRemember }
                };

                chk.Checked = false;
            }
            else if (Device.OS == TargetPlatform.Android)
            {
                // Android shows only the CheckBox. Its login path stores details only when both
                // RememberMe and chk.Checked are true.
                rememberme = new StackLayout
                {
                    Padding = new Thickness(0, 5, 0, 10),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { chk }
                };
                chk.Checked = true;
            }

            //set company icon
            var companiesIcon = new Image { Source = "companies.png" };
            companiesIcon.HeightRequest = Y * 0.027;
            companiesIcon.WidthRequest = Y*0.027;
            // Lists the company names; its selected index maps straight back into the companies
            // list.
            var companyPicker = new CustomPicker
            {
                Title = "Company",
                VerticalOptions = LayoutOptions.Start,
                HeightRequest=50,
                BackgroundColor=Color.Transparent,
                BorderColor=Color.Transparent
            };
            // load company names into the picker
            var companies = model.companies;
            // Items are added in the order of model.companies, so picker index i is companies[i].
            foreach (var item in companies)
            {
                companyPicker.Items.Add(item);
            }

            // set first item as select
            companyPicker.SelectedIndex = 0;
            // Attached after SelectedIndex is set to 0, so the initial selection does not set
            // CurrentComapnyID. The login button looks the ID up again for that reason.
            companyPicker.SelectedIndexChanged += (sender, e) =>
            {
                // Single throws unless exactly one entry in companyDetails has the selected name,
                // so company names must be unique.
                var company = model.companyDetails.Single(p => p.CompanyName == companies[companyPicker.SelectedIndex]);

                App.Locator.Login.CurrentComapnyID = company.CompanyID;
            };

            // set image for show password
            var ShowPassword = new Image { Source = "CloseEye" };
            ShowPassword.WidthRequest = X * 0.1;
            ShowPassword.HeightRequest = Y * 0.078;

            // for password eye symbol
            var absLayout = new RelativeLayout();
            // The password entry fills the whole relative layout, and the eye image is placed on
            // top of it.
            absLayout.Children.Add(password,
       Constraint.Constant(0),
     Constraint.Constant(0),
     Constraint.RelativeToParent((parent) =>
     {
         return parent.Width;
     }),
     Constraint.RelativeToParent((parent) =>
     {
         return parent.Height;
     })
);
            // Positions the eye from the right edge. With X = 400 its left edge is at Width - 48
            // and it is 40 wide, which leaves 8 units to the edge. Its top is at Height - Y*0.0828
            // and its height is Y*0.078.
            absLayout.Children.Add(ShowPassword,
     Constraint.RelativeToView(password,
   (parent, view) =>
   {
       return parent.Width - (X * 0.12);
   }),
    Constraint.RelativeToView(password,
   (parent, view) =>
   {
       return (parent.Height - (Y * 0.0828));
   }),
    Constraint.Constant(X * 0.1),
    Constraint.Constant(Y * 0.078)
    );

            //get current build number
            var build_no = loadingService.GetBuildNumber();
            //build number on the bottom of the screen
            versionLabel.Text = "Version No : " + build_no;

            // retrive holds the user name, password, the "true"/"false" flag and the company ID as
            // text, at indexes 0 to 3. In this branch the grid is never assigned to Content.
            if (retrive[2] == "true")
            {
                userName.Text = retrive[0];
                password.Text = retrive[1];
                // Convert.ToInt16 throws a FormatException if the stored company ID is not numeric
                // text.
                App.Locator.Login.CurrentComapnyID = Convert.ToInt16(retrive[3]);
                ESGlobalSettings.Password = retrive[1];
                LoginWithRememberedDetails(userName.Text, password.Text, App.Locator.Login.CurrentComapnyID);
            }
            else if (retrive[2] == "false" || retrive[2] == null)
            {
                // The arguments are left, right, top and bottom, and right and bottom are
                // exclusive. The logo at 1, 4, 1, 2 spans columns 1 to 3 in row 1.
                mainGrid.Children.Add(img, 1, 4, 1, 2);
                mainGrid.Children.Add(companiesIcon, 1, 2, 3, 4);
                mainGrid.Children.Add(companyPicker, 2, 4, 3,4);
                mainGrid.Children.Add(userNameIcon, 1, 2, 5, 6);
                mainGrid.Children.Add(userName, 2, 4, 5, 6);
                mainGrid.Children.Add(passwordIcon, 1, 2, 7, 8);
                mainGrid.Children.Add(absLayout, 2, 4, 7, 8);
                mainGrid.Children.Add(rememberme, 1, 4, 9, 10);
                mainGrid.Children.Add(button, 1, 4, 11, 12);
                mainGrid.Children.Add(alert, 1, 2, 13, 14);
                mainGrid.Children.Add(alertmsg, 2, 4, 13, 14);
                mainGrid.Children.Add(versionLabel, 1, 4, 15, 16);

                //remeber me gesture recoginzer
                var tappedGestureRecognizer = new TapGestureRecognizer();
                // The toggle handler for this recognizer is attached after the button's Clicked
                // handler.
                rememberme.GestureRecognizers.Add(tappedGestureRecognizer);
                //show password eye button recoginzer
                var tappedEyeGesture = new TapGestureRecognizer();
                ShowPassword.GestureRecognizers.Add(tappedEyeGesture);


                // Wraps the grid. It has a single child, so its Spacing has no visible effect.
                var master = new StackLayout { Spacing = Y * 0.084 };
                master.Padding = 0;
                master.Orientation = StackOrientation.Vertical;
                master.Children.Add(mainGrid);

                Content = master;

                //add click event for login button
                button.Clicked += async (sender, e) =>
                {
                    //get selected company id
                    var comp = model.companyDetails.Single(p => p.CompanyName == companies[companyPicker.SelectedIndex]);
                    // Reads the ID again at click time so it always matches the picker, even if
                    // SelectedIndexChanged never fired.
                    App.Locator.Login.CurrentComapnyID = comp.CompanyID;

                    password.Unfocus();
                    // Blocks edits while the login runs. The failed and successful authentication
                    // branches re-enable the entry; the two error-page branches do not.
                    password.IsEnabled = false;
                    loadingService.Show("Loading Please Wait");
                    // check connection, if none load no connection error page.
                    var connection = App.Locator.Login.CheckConnection();
                    // Waits up to 5000 ms for Constant.remote on Constant.port. This runs even
                    // when the device reports no connection.
                    var IsReachable = await CrossConnectivity.Current.IsRemoteReachable(Constant.remote, Constant.port, 5000);
                    // Both failure branches replace MainPage with an ErrorPage and then pop this
                    // page's stack to its root.
                    if (!connection)
                    {
                        ErrorPage error = new ErrorPage("No connection!");
                        Application.Current.MainPage = error;
                        await Navigation.PopToRootAsync();
                    }
                    // check connetion with the database server if not then throw server error page.
                    else if (!IsReachable)
                    {
                        ErrorPage error = new ErrorPage("Not reachable!");
                        Application.Current.MainPage = error;
                        await Navigation.PopToRootAsync();
                    }
                    else
                    {
                        //check authentication in the server, show error on failure.
                        EmployeeName = await model.GetAuthenticatedData(userName.Text,password.Text, App.Locator.Login.CurrentComapnyID);

                        // model.Alert holds the failure text. It is shown in the inline alert row
                        // and also in a dialog.
                        if (EmployeeName == "")
                        {
                            alert.IsVisible = true;
                            alertmsg.IsVisible = true;
                            alert.Source = "AlertIcon.png";
                            alertmsg.Text = model.Alert;
                            model.DispAlert(alertmsg.Text, "ES Anywhere");
                            password.IsEnabled = true;
                        }
                        else if (EmployeeName != "")
                        {
                            alert.IsVisible = false;
                            alertmsg.IsVisible = false;
                            password.IsEnabled = true;
                            // Covers storing the details and navigation. Any exception is reported
                            // to Insights and its message is shown in a dialog.
                            try
                            {
                                //load app level settings and save authentication details 
                                if (Device.OS == TargetPlatform.Android)
                                {
                                    //if remember me checked store user data 
                                    if (RememberMe && chk.Checked)
                                    {
                                        // Storing the flag "true" makes the next constructor take
                                        // the automatic login branch.
                                        model.RememberME(userName.Text, password.Text, "true", App.Locator.Login.CurrentComapnyID);
                                    }
                                    else
                                    {
                                        // Clearing stores the flag "false" and company 0, so the
                                        // next start shows the full form.
                                        model.RememberME("", "", "false", 0);
                                    }

                                    // The user name is stored whether or not remember-me is on, so
                                    // the username field is pre-filled next time.
                                    model.RememberUserName(userName.Text);

                                    // Keeps the password in ESGlobalSettings.Password, as the
                                    // remembered-login path also does.
                                    ESGlobalSettings.Password = password.Text;
                                    var welcomepage = new WelcomePageView(ESAnywhere.Core.IOC.Resolver.Resolve<IDevice>(), EmployeeName);
                                    await Navigation.PushAsync(welcomepage);
                                }
                                else if (Device.OS == TargetPlatform.iOS)
                                {
                                    //if remember me checked store user datas
                                    if (RememberMe)
                                    {
                                        model.RememberME(userName.Text, password.Text, "true", App.Locator.Login.CurrentComapnyID);
                                    }
                                    else
                                    {
                                        model.RememberME("", "", "false", 0);
                                    }
                                    model.RememberUserName(userName.Text);

                                    ESGlobalSettings.Password = password.Text;
                                    var welcomepage = new WelcomePageView(ESAnywhere.Core.IOC.Resolver.Resolve<IDevice>(), EmployeeName);
                                    await Navigation.PushAsync(welcomepage);
                                }
                            }
                            catch (Exception ex)
                            {
                                Insights.Report(ex);
                                GeneralAlert alertMessage = new GeneralAlert();
                                alertMessage.AlertMsg("ES Anywhere", ex.Message, "OK");
                            }
                        }

                    }
                    // Runs after the no-connection, unreachable and authentication branches alike.
                    loadingService.Hide();
                };
                // toggle remember me
                tappedGestureRecognizer.Tapped += (object sender, EventArgs e) =>
                {
                    // Flips the flag and then shows the matching checkbox picture. The assignments
                    // inside the branches keep the value it already has.
                    RememberMe = !RememberMe;
                    if (!RememberMe)
                    {
                        remember.Source = "CheckboxLoginUnchecked.png";
                        RememberMe = false;
                    }
                    else
                    {
                        remember.Source = "CheckboxLogin.png";
                        RememberMe = true;
                    }
                };

                tappedEyeGesture.Tapped += (object sender, EventArgs e) =>
                {
                    // Unmasks the password with the open-eye picture, or masks it again with the
                    // closed-eye picture.
                    PasswordHidden = !PasswordHidden;
                    if (!PasswordHidden)
                    {
                        password.IsPassword = false;
                        ShowPassword.Source = "OpenEye";
                    }
                    else
                    {
                        password.IsPassword = true;
                        ShowPassword.Source = "CloseEye";
                    }
                };



            }
        }

        /// <summary>
        /// async void, so the constructor starts it without waiting and cannot observe its result.
        /// It shows a loading indicator, authenticates, and either pushes the welcome page or falls
        /// back to a fresh login form.
        /// </summary>
        public async void LoginWithRememberedDetails(string username, string password,int compID)
        {
            var loadingService = DependencyService.Get<ILoadingService>();
            loadingService.Show("Loading");
            var model = App.Locator.Login;

            // Stores the name before authenticating, so it is kept even when the login fails.
            model.RememberUserName(username);
            EmployeeName = await model.GetAuthenticatedData(username,password, compID);
            if (EmployeeName != "")
            {
                var welcomepage = new WelcomePageView(ESAnywhere.Core.IOC.Resolver.Resolve<IDevice>(), EmployeeName);
                await Navigation.PushAsync(welcomepage);
            }
            else
            {
                // Clears the stored details so the page pushed below shows the full form instead
                // of retrying the automatic login.
                model.RememberME("", "", "false", 0);

                // Capitalizes the first character and the character after the first space, so
                // "john smith" becomes "John Smith".
                StringBuilder nameBuilder = new StringBuilder(username);
                if (username.Length > 0)
                    nameBuilder[0] = nameBuilder.ToString().ToUpper()[0];
                // With no space, IndexOf returns -1 and the index becomes 0, which is already
                // capitalized. An empty name or a trailing space fails the length check and is
                // skipped.
                if (username.IndexOf(' ') + 1 < username.Length)
                    nameBuilder[username.IndexOf(' ') + 1] = nameBuilder.ToString().ToUpper()[username.IndexOf(' ') + 1];
                username = nameBuilder.ToString();

                model.RememberUserName(username);
                // The new page reads the capitalized name back through model.GetUserName and is
                // pushed on top of this one.
                var login = new LoginPage(ESAnywhere.Core.IOC.Resolver.Resolve<IDevice>(), username);
                await Navigation.PushAsync(login);
            }
            loadingService.Hide();
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();

            // After the user has chosen to exit, bExit is false, so later presses return false and
            // skip the dialog.
            if(!bExit)
            {
                return false; 
            }

            // The dialog runs later on the main thread, so the return below uses bExit before the
            // answer arrives. On the first press that value is true, so the press is consumed.
            Device.BeginInvokeOnMainThread(async () =>
            {
            // "No" is the accept button and returns true, while "Yes" returns false, so a false
            // bExit means the user chose to exit.
            bExit = await DisplayAlert("", "Do you want to exit the application?", "No", "Yes");

            if (!bExit)
            {
                // The app is closed only on Android. On iOS the answer only sets bExit.
                if (Device.OS == TargetPlatform.Android)
                {
                    var loadingService = DependencyService.Get<ILoadingService>();
                    loadingService.CloseApp();
                }
            }
            });

            return bExit;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Forces a full garbage collection each time the page leaves the screen.
            GC.Collect();
        }
    }
}
