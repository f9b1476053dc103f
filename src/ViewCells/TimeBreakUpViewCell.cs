/*
 * Builds one day row of a weekly time breakdown: a header with the day and date, the day's hours
 * to two decimals and an expand icon, above a panel holding one TimeBreakUpTaskCell per entry in
 * ResultList. The panel is built once in the constructor, and PanelShowing records whether the
 * panel is currently shown. Opening or closing the row attaches the panel to outLayout or detaches
 * it. Each tap on the header first checks the network. When connected, the tap toggles the row,
 * moves the global ESGlobalSettings.TimesheetBreakupValue count up or down, and sets
 * ESGlobalSettings.ExpandText by comparing that count with TotalChildCount.
 */
using ESAnywhere.Controls;
using ESAnywhere.Models;
using ESAnywhere.Pages;
using System;
using System.Collections.Generic;
using Xamarin.Forms;


namespace ESAnywhere.ViewCells
{
    public class TimeBreakUpViewCell : ViewCell
    {
         /// <summary>
         /// Copy of the global open-row count, refreshed after each connected tap and read only
         /// inside that same tap handler.
         /// </summary>
         int openRowCount;
        private bool _PanelShowing;
        private bool PanelShowing
        {
            get { return _PanelShowing; }
            set { _PanelShowing = value; }
        }

        /// <summary>
        /// IsExpanded sets the first drawing and PanelShowing, so the first tap on an expanded row
        /// closes it. TotalChildCount is the number of day rows that must be open for the label to
        /// read "Collapse All".
        /// </summary>
        public TimeBreakUpViewCell(ESAnywhere.Consumer.WeeksDataRetrieve.Result Weekresult, bool IsExpanded, int TotalChildCount)
        {
            // Two-decimal format: 7.5 hours shows as "7.50", and 8 shows as "8.00".
            string HourValue = String.Format("{0:0.00}", Weekresult.Hours);

            Label date = new Label
            {
                Text = Weekresult.Day.Trim() + ", " + Weekresult.Date.Trim(),
                FontSize = 14,
                TextColor = Color.FromHex("#dd7979"),
                HeightRequest = 20,
                WidthRequest = 370,
                VerticalTextAlignment = TextAlignment.Center
            };

            Label hours = new Label
            {
                Text = HourValue,
                TextColor = Color.FromHex("#dd7979"),
                FontSize = 14,
                HeightRequest = 20,
                WidthRequest = 60,
                HorizontalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.Center
               
            };

            Image expandImage = new Image {
                Source = "TimeBreakUpExpand.png",
                HeightRequest = 50,
                WidthRequest = 20
            };


            StackLayout perspectiveLayout = new StackLayout
            {
                Padding = new Thickness(15, 0, 0, 0),
                Children = { date, hours, expandImage },
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.FromHex("#f9f9f9"),
                HeightRequest=40
            };

            StackLayout outLayout = new StackLayout
            {
                Padding = new Thickness(0, 0.5, 0, 0.5),
                Spacing = 0,
                Children = { perspectiveLayout }
            };

            var gestureRecognizer = new TapGestureRecognizer();
            StackLayout innerLayout = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 0
            };

            // All task cells are created here, whether or not the row starts open, so later taps
            // only attach or detach this same panel.
            for (int j = 0; j < Weekresult.ResultList.Count; j++)
            {
                innerLayout.Children.Add(new TimeBreakUpTaskCell(Weekresult.ResultList[j]).View);
            }

           
            // The starting state sets colors, icon and panel membership directly and leaves
            // ESGlobalSettings.TimesheetBreakupValue unchanged; only taps move that count.
            if (IsExpanded)
            {
                date.TextColor = Color.FromHex("#6e3d3d");
                expandImage.Source = "Collapse.png";
                outLayout.Children.Add(innerLayout);
                innerLayout.IsVisible = true;
                PanelShowing = true;
            }
            else
            {
                date.TextColor = Color.FromHex("#dd7979");
                expandImage.Source = "TimeBreakUpExpand.png";
                // A layout that does not yet hold innerLayout has nothing to remove here, so a
                // collapsed row starts with only its header.
                outLayout.Children.Remove(innerLayout);
                innerLayout.IsVisible = false;
            }

            gestureRecognizer.Tapped += (s, ea) =>
            {
                // The connection is checked again on every tap; when offline, PanelShowing, the
                // layout and the global count all stay as they were.
                var networkService = DependencyService.Get<INetworkConnection>();
                networkService.CheckNetworkConnection();
                if (networkService.IsConnected)
                {
                    PanelShowing = !PanelShowing;
                    if (PanelShowing)
                    {
                        date.TextColor = Color.FromHex("#6e3d3d");
                        expandImage.Source = "Collapse.png";
                        outLayout.Children.Add(innerLayout);

                        // The visibility flag flips rather than being set true.
                        if (innerLayout.IsVisible == true)
                        {
                            innerLayout.IsVisible = false;
                        }
                        else
                        {
                            innerLayout.IsVisible = true;
                        }
                        // Opening adds one to the count read by all rows and closing subtracts
                        // one, so the value moves by the net opens minus closes made by taps.
                        ESGlobalSettings.TimesheetBreakupValue++;
                    }
                    else
                    {
                        date.TextColor = Color.FromHex("#dd7979");
                        expandImage.Source = "TimeBreakUpExpand.png";
                        outLayout.Children.Remove(innerLayout);
                        innerLayout.IsVisible = false;
                        ESGlobalSettings.TimesheetBreakupValue--;
                    }

                    openRowCount = ESGlobalSettings.TimesheetBreakupValue;
                    // Example: with TotalChildCount 5, the fifth open brings the count to 5 and
                    // the label to "Collapse All"; closing any row then makes it 4 and "Expand
                    // All".
                    if (openRowCount == TotalChildCount)
                    {
                        ESGlobalSettings.ExpandText = "Collapse All";
                    }
                    else
                    {
                        ESGlobalSettings.ExpandText = "Expand All";
                    }
                }
                else
                {
                    // Offline alerts differ by platform: Android shows the GeneralAlert directly,
                    // iOS posts it under "ShowAlert" through MessagingCenter with
                    // Application.Current as sender, and other platforms show no alert.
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
            
            // The recognizer is attached only to the header, so taps on the task panel do not
            // toggle the row.
            perspectiveLayout.GestureRecognizers.Add(gestureRecognizer);
            this.View = outLayout;
        }
    }
}
