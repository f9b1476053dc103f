/*
 * Builds a side menu from the Welcome view model's items and runs a logout, apply-leave or
 * cancel-leave flow when an item is tapped. Each flow that opens a page inserts it just below the
 * top of the Welcome navigation stack and then pops, so the new page replaces the current top
 * page. The two leave flows first check the connection and whether the server answers. If either
 * check fails, they replace the application's main page with an error page. The flows share state
 * through App.Locator view models and ESGlobalSettings.authentication, which the Android logout
 * and both leave flows read. A "Clear" message from WelcomePageView and the Appearing event reset
 * the selection so the same item can be tapped again.
 */
using System;
using Xamarin;
using Xamarin.Forms;
using ESAnywhere.Consumer;
using ESAnywhere.ViewModels;
using System.Net.Http;
using ESAnywhere.Models;
using Plugin.Connectivity;

using ESAnywhere.ViewCells;
using FAB.Forms;
using ESAnywhere.Controls;
using ESAnywhere.Core.Device;
using ESAnywhere.Core.IOC;

namespace ESAnywhere.Views
{
    public class MenuPage : ContentPage
    {
        /// <summary>
        /// This one list instance is placed in the layout and also stored in
        /// App.Locator.Welcome.MenuList, so the view model and this page point at the same control.
        /// </summary>
        ListView MenuList;
        public MenuPage(double X, double Y)
        {
            
            // Resolved once and captured by the handlers below. The loader is shown while leave
            // data is fetched and hidden before any alert.
            ILoadingService loadingService = DependencyService.Get<ILoadingService>(); ;
            INetworkConnection networkConnection = DependencyService.Get<INetworkConnection>();
           
            bool Islogout = true;
            MenuList = new ListView();
            // Each item is a MenuItems whose PageName decides which branch of the ItemSelected
            // handler runs.
            MenuList.ItemsSource = App.Locator.Welcome.GetMenuItems();
            MenuList.ItemTemplate = new DataTemplate(typeof(MenuCell));
            MenuList.RowHeight = 50;
            MenuList.SeparatorColor = Color.White;
            MenuList.SeparatorVisibility = SeparatorVisibility.Default;
            // Giving the view model this reference lets the Appearing handler clear the selection
            // through it.
            App.Locator.Welcome.MenuList = MenuList;
           
            StackLayout stkMain = new StackLayout
            {
                Spacing = 0,
                Children = {
                MenuList
            }
            };
           
        

            // The subscription is keyed on this page. Only a true argument deselects, and that
            // deselection raises ItemSelected again with a null item.
            MessagingCenter.Subscribe<WelcomePageView, bool>(this, "Clear", (sender, arg) =>
            {
                if (arg==true)
                {
                    MenuList.SelectedItem = null;
                }
            });
            // The handler is an async lambda with no caller to observe its task, so every path
            // ends inside the outer try.
            MenuList.ItemSelected += async (sender, e) =>
            {

                try
                {
                    // Setting SelectedItem to null elsewhere raises this event with no item. This
                    // early return keeps that reset from starting a flow a second time.
                    if (((ListView)sender).SelectedItem == null)
                        return;
                    var selItem = ((MenuItems)e.SelectedItem);
                 
                    // The names are compared exactly. An item whose PageName matches none of the
                    // three branches does nothing and stays selected.
                    if (selItem.PageName == "Logout")
                    {
                        
                            // On iOS the logout is not done here. A "Logout" message carrying true
                            // goes to subscribers of MenuPage, and the selection is left as it is.
                            if (Device.OS == TargetPlatform.iOS)
                            {
                                MessagingCenter.Send<MenuPage, bool>(this, "Logout", true);
                                
                            }
                            else
                            {
                                 
                                // The confirmation returns true for the accept button, which here
                                // is "No", so a false result means the user chose "Yes" and the
                                // logout goes ahead. This page is never shown (only its Content
                                // is), so the question goes to the page on top.
                                Islogout = await App.Locator.Leaves.dialogs.ConfirmAsync("Are you sure you want to logout?", "", "No", "Yes");
                                if (!Islogout)
                                {
                                    App.Locator.Login.ImageExist = false;
                                    // The user name is read before authentication is set to null
                                    // on the next line. RememberUserName and the new LoginPage
                                    // both need it, and reading it afterwards would dereference
                                    // null.
                                    var username = ESGlobalSettings.authentication.ResourceName.ToString();
                                    ESGlobalSettings.authentication = null;

                                    var login = App.Locator.Login;
                                    // Stored login values are reset with empty strings, "false"
                                    // and 0. The user name is then saved on its own so the login
                                    // page can show it.
                                    login.RememberME("", "", "false", 0);
                                    login.RememberUserName(username);
                                    var page = new LoginPage(Resolver.Resolve<IDevice>(),username);
                                    // The page is inserted below the current top entry (index
                                    // Count - 1) and the top is then popped. For example, a stack
                                    // [A, B] becomes [A, Login, B] and then [A, Login], so the
                                    // login page appears without a push.
                                    App.Locator.Welcome.Navigation.InsertPageBefore(page, App.Locator.Welcome.Navigation.NavigationStack[App.Locator.Welcome.Navigation.NavigationStack.Count - 1]);
                                    // iOS pops without animation and other platforms animate. The
                                    // same split recurs after each insert below.
                                    if (Device.OS == TargetPlatform.iOS)
                                        await App.Locator.Welcome.Navigation.PopAsync(false);
                                    else
                                        await App.Locator.Welcome.Navigation.PopAsync();
                                }
                                else {
                                    ((ListView)sender).SelectedItem = null;
                                }
                        }
                        
                    }
                    else if (selItem.PageName == "Apply leave")
                    {
                    // Both checks finish before either result is tested, so the reachability probe
                    // (5000 ms timeout) also runs when there is no connection.
                    bool conn = App.Locator.Login.CheckConnection();
                    bool reachable = await CrossConnectivity.Current.IsRemoteReachable(ESProperties.Constant.remote, ESProperties.Constant.port, 5000);

                    if (!conn)
                        {
                           
                            var errpage = new ErrorPage("No connection!");
                            // The error page becomes the application's root. The pop then acts on
                            // this page's own Navigation.
                            Xamarin.Forms.Application.Current.MainPage = errpage;
                            await Navigation.PopToRootAsync();
                        }
                    else if (!reachable)
                    {
                       
                            var errorpage = new ErrorPage("Not reachable!");
                            Xamarin.Forms.Application.Current.MainPage = errorpage;
                            await Navigation.PopToRootAsync();
                        }
                        else
                        {
                            loadingService.Show("Loading Please Wait");
                        
                            // The partial-leave check picks between the partial and the full leave
                            // view. The partial list for today is fetched either way, with today
                            // as both the start and the end date.
                            LeaveTypesWithCheck leaveCheck = await App.Locator.Leaves.CheckPartialLeave();

                            PartialLeaveList Partial =await App.Locator.Leaves.GetPartialLeave(App.Locator.Login.ConvertDateTime(DateTime.Today.Date),App.Locator.Login.ConvertDateTime(DateTime.Today.Date));
                            if (leaveCheck != null)
                            {
                                // In the partial case the leave types come from the check result.
                                // A fresh Guid string is stored in
                                // ESGlobalSettings.MessagingCenterPartialLeaveAlert each time,
                                // before the partial view is built with today's list and the
                                // returned balance.
                                if (leaveCheck.isPartial)
                                {
                                    App.Locator.Leaves.leaves = leaveCheck.leaveTypes.leaveTypes;

                                    ESGlobalSettings.MessagingCenterPartialLeaveAlert = Guid.NewGuid().ToString();
                                    var page = new ApplyPartialLeaveView(Resolver.Resolve<IDevice>(), Partial, leaveCheck.leaveBalance);
                                    App.Locator.Welcome.Navigation.InsertPageBefore(page, App.Locator.Welcome.Navigation.NavigationStack[App.Locator.Welcome.Navigation.NavigationStack.Count - 1]);
                                    if (Device.OS == TargetPlatform.iOS)
                                        await App.Locator.Welcome.Navigation.PopAsync(false);
                                    else
                                        await App.Locator.Welcome.Navigation.PopAsync();
                                }
                                else
                                {
                                    // mod is 4 for indie accounts and 5 otherwise, and it is
                                    // passed unchanged to every leave query in this flow. Only
                                    // non-indie users reload leave types here.
                                    int mod = 4;
                                    if (!ESGlobalSettings.authentication.isIndie)
                                        mod = 5;
                                    App.Locator.Leaves.leaveBalance = await App.Locator.Leaves.GetOverallLeaves(ESGlobalSettings.authentication.ResourceID, mod,DateTime.Now);
                                    if (!ESGlobalSettings.authentication.isIndie)
                                    {
                                        App.Locator.Leaves.leaves = await App.Locator.Leaves.GetLeaves(ESGlobalSettings.authentication.ResourceID, mod);
                                    
                                    }
                                // An empty balance list ends in the "not assigned" alert.
                                // Otherwise, if the first entry has LeaveId 0, the balance is
                                // fetched once more with the same arguments before ApplyLeaveView
                                // opens.
                                if (App.Locator.Leaves.leaveBalance.Count != 0)
                                    {
                                        if (App.Locator.Leaves.leaveBalance[0].LeaveId == 0)
                                        App.Locator.Leaves.leaveBalance = await App.Locator.Leaves.GetOverallLeaves(ESGlobalSettings.authentication.ResourceID, mod, DateTime.Now);


                                        var page = new ApplyLeaveView(Resolver.Resolve<IDevice>(), ESGlobalSettings.authentication.ResourceID);
                                        App.Locator.Welcome.Navigation.InsertPageBefore(page, App.Locator.Welcome.Navigation.NavigationStack[App.Locator.Welcome.Navigation.NavigationStack.Count - 1]);
                                        if (Device.OS == TargetPlatform.iOS)
                                            await App.Locator.Welcome.Navigation.PopAsync(false);
                                        else
                                            await App.Locator.Welcome.Navigation.PopAsync();

                                    }
                                    else
                                    {
                                        loadingService.Hide();
                                        await App.Locator.Leaves.dialogs.AlertAsync("The leaves have not been assigned to you.Please contact admin.", "Apply Leave", "OK");
                                        ((ListView)sender).SelectedItem = null;
                                    }

                                }
                            }
                            else
                            {
                                loadingService.Hide();
                                await App.Locator.Leaves.dialogs.AlertAsync("The leaves have not been assigned to you.Please contact admin.", "Apply Leave", "OK");
                                ((ListView)sender).SelectedItem = null;
                            }
                            leaveCheck = null;
                        }
                        // This runs after every path of the reachable branch, including after
                        // navigation. It also runs after alerts that already hid the loader, so
                        // Hide is called twice there.
                        loadingService.Hide();


                    }
                    else if (selItem.PageName == "Cancel leave")
                    {
                        try
                        {
                            bool conn = App.Locator.Login.CheckConnection();
                            bool reachable = await CrossConnectivity.Current.IsRemoteReachable(ESProperties.Constant.remote, ESProperties.Constant.port, 5000);

                            if (!conn)
                            {

                                var errpage = new ErrorPage("No connection!");
                                Xamarin.Forms.Application.Current.MainPage = errpage;
                                await Navigation.PopToRootAsync();
                            }
                            else if (!reachable)
                            {

                                var errorpage = new ErrorPage("Not reachable!");
                                Xamarin.Forms.Application.Current.MainPage = errorpage;
                                await Navigation.PopToRootAsync();
                            }
                            else
                            {
                                loadingService.Show("Loading Please Wait");
                                // The mod rule matches the apply flow: 4 for indie accounts, 5
                                // otherwise.
                                int mod = 4;
                                if (!ESGlobalSettings.authentication.isIndie)
                                {
                                    mod = 5;
                                }
                                // The pending requests are kept on the Leaves view model before
                                // CancelLeaveView is created. Their count decides between opening
                                // that view and showing an alert.
                                App.Locator.Leaves.leaveCancel = await App.Locator.Leaves.GetPendingRequests(ESGlobalSettings.authentication.ResourceID, mod);

                                if (App.Locator.Leaves.leaveCancel.Count != 0)
                                {
                                    
                                    var page = new CancelLeaveView(Resolver.Resolve<IDevice>());
                                    App.Locator.Welcome.Navigation.InsertPageBefore(page, App.Locator.Welcome.Navigation.NavigationStack[App.Locator.Welcome.Navigation.NavigationStack.Count - 1]);
                                    if (Device.OS == TargetPlatform.iOS)
                                        await App.Locator.Welcome.Navigation.PopAsync(false);
                                    else
                                        await App.Locator.Welcome.Navigation.PopAsync();
                                    loadingService.Hide();
                                }
                                else
                                {
                                    loadingService.Hide();
                                    await App.Locator.Leaves.dialogs.AlertAsync("There are no pending leaves to cancel", "Cancel Leave request", "OK");
                                    ((ListView)sender).SelectedItem = null;
                                }
                                loadingService.Hide();
                            }
                        }
                        catch (Exception ex)
                        {
                             // Failures in the cancel branch are reported here and go no further,
                             // so the outer handler never sees them. The loader is hidden and the
                             // selection cleared, so the item can be tapped again.
                             Insights.Report(ex);
                             loadingService.Hide();
                             ((ListView)sender).SelectedItem = null;
                        }


                    }

                }
                catch (Exception ex)
                {
                    // An exception from any menu action is reported and swallowed, so the async
                    // event handler never rethrows into the UI thread. As in the cancel branch, the
                    // loader is hidden and the selection cleared.
                    Insights.Report(ex);
                    loadingService.Hide();
                    ((ListView)sender).SelectedItem = null;

                }
        };
            // Black with alpha 180 out of 255, so the content behind the menu shows through dimly.
            BackgroundColor = Color.FromRgba(0, 0, 0, 180);
            Content = stkMain;
            // Each time the page appears, the selection is cleared and the items are reloaded from
            // GetMenuItems. The menu can change between appearances.
            this.Appearing += (sender, e) =>
            {
                // This clears the selection through the view model's reference, which points at
                // MenuList. The resulting null selection event is ignored by the guard in
                // ItemSelected.
                App.Locator.Welcome.MenuList.SelectedItem = null;

                // The shown list is refreshed in place: a new list here would never be shown.
                MenuList.ItemsSource = App.Locator.Welcome.GetMenuItems();
                MenuList.ItemTemplate = new DataTemplate(typeof(MenuCell));
                MenuList.RowHeight = 50;
                MenuList.SeparatorColor = Color.White;
                MenuList.SeparatorVisibility = SeparatorVisibility.Default;
                App.Locator.Welcome.MenuList = MenuList;
            };
        }

        /// <summary>
        /// After the base handling, a full garbage collection is forced each time the page
        /// disappears.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect();
        }

    }

}
