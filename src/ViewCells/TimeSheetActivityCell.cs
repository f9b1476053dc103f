/*
 * Builds an activity row for the timesheet: a header label with the activity name and, beneath it
 * on demand, a panel holding one TimeSheetProjectCell per project in activity.ProjectsList. The
 * project cells are created once in the constructor. A tap on the header checks the network and,
 * when connected, flips PanelShowing and attaches or detaches that panel. The row starts
 * collapsed, because the panel is not added until the first connected tap. Offline taps leave the
 * row unchanged and raise a platform-specific alert.
 */
using static ESAnywhere.Consumer.TimeSheetRetrieve;
using ESAnywhere.Core.Device;
using ESAnywhere.Core.IOC;
using ESAnywhere.Controls;
using ESAnywhere.Pages;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ESAnywhere.ViewCells
{
    public class TimeSheetActivityCell : ViewCell
    {
        private ScrollView act_proj_Lst = new ScrollView { HorizontalOptions = LayoutOptions.Fill, Orientation = ScrollOrientation.Vertical };
        private bool _PanelShowing;
        private bool PanelShowing
        {
            get { return _PanelShowing; }
            set { _PanelShowing = value; }
        }

        public TimeSheetActivityCell(Core.Device.IDevice device, Activity activity)
        {
            Label label = new Label
            {
                Text = activity.ActivityName,
                FontSize = 16,
                TextColor = Color.FromHex("#6e3d3d"),
                BackgroundColor = Color.FromHex("#f1f0f0"),
                HeightRequest=49,
                VerticalOptions=LayoutOptions.FillAndExpand,
                HorizontalOptions=LayoutOptions.FillAndExpand,
                VerticalTextAlignment=TextAlignment.Center
            };

            var deviceProperties = new DeviceSpecificProperties(device.Display);
            var origin_X = deviceProperties.OriginX;
            var origin_Y = deviceProperties.OriginY;
           

            // Header strip; its gesture recognizer is the only tap target that opens or closes the
            // project panel.
            StackLayout perspectiveLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(20, 0, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children = { label },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#f1f0f0"),
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // Outer container whose first child is the header; while the row is open, the project
            // panel is its second child.
            StackLayout ActivityLayout = new StackLayout
            {
                Padding = (0),
                Spacing = 0,
                Children = { perspectiveLayout },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var gestureRecognizer = new TapGestureRecognizer();

            // ProjectList is read once here, so projects added to activity.ProjectsList after
            // construction get no cells.
            IList<Project> ProjectList = activity.ProjectsList;
            StackLayout innerLayout = new StackLayout
            {
                Padding = (0),
                Spacing = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Each project cell builds its own task panel and expand icon, so project rows open
            // and close independently of this activity row.
            for (int j = 0; j < ProjectList.Count; j++)
            {
                innerLayout.Children.Add(new TimeSheetProjectCell(ProjectList[j]).View);
            }
            
            gestureRecognizer.Tapped += (s, ea) =>
            {
                // PanelShowing changes only inside the connected branch, so an offline tap leaves
                // the flag and the panel's membership in ActivityLayout in step.
                var networkService = DependencyService.Get<INetworkConnection>();
                networkService.CheckNetworkConnection();
                if (networkService.IsConnected)
                {

                    PanelShowing = !PanelShowing;
                    if (PanelShowing)
                    {
                        // The panel is added to the end of ActivityLayout, below the header, and
                        // removed on the next tap; the open state lives only in PanelShowing.
                        ActivityLayout.Children.Add(innerLayout);
                        innerLayout.IsVisible = true;
                        innerLayout.Focus();
                    }
                    else
                    {   
                        ActivityLayout.Children.Remove(innerLayout);
                        innerLayout.IsVisible = false;
                    }  
                   
                }
                else
                {
                    // Android shows the alert directly, iOS sends it through MessagingCenter under
                    // "ShowAlert" with Application.Current as sender, and any other platform shows
                    // nothing.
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

            };
            
            perspectiveLayout.GestureRecognizers.Add(gestureRecognizer);
            View = ActivityLayout;
        }
    }
}
