/*
 * Builds a project row: the project name with an expand icon, plus a panel of one
 * TimeSheetTaskCell per entry in projectItem.TaskList that opens and closes beneath it. Task cells
 * are created once in the constructor. Each tap on the header flips PanelShowing, attaches or
 * detaches the panel from ProjectLayout, and swaps the icon between the expand and collapse
 * images. Unlike the activity and day rows, this toggle does not check the network and touches no
 * global state.
 */
using static ESAnywhere.Consumer.TimeSheetRetrieve;
using ESAnywhere.Pages;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ESAnywhere.ViewCells
{
    public class TimeSheetProjectCell : ViewCell
    {
        private bool _PanelShowing;
        private bool PanelShowing
        {
            get { return _PanelShowing; }
            set { _PanelShowing = value; }
        }

        public TimeSheetProjectCell(Project projectItem)
        {
            Label label = new Label
            {
                Text = projectItem.ProjectName,
                 HeightRequest=49,
                FontSize = 16,
                TextColor = Color.FromHex("#6f6f6f"),
                BackgroundColor = Color.FromHex("#f1f0f0"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                WidthRequest=250
            };

            Image ExpandIcon = new Image
            {
                HeightRequest = 50,
                WidthRequest = 20,
                BackgroundColor = Color.FromHex("#f1f0f0"),
                Source = "TimeBreakUpExpand.png"
            };

            // Spacing 50 keeps the icon apart from the 250-wide name label within the header.
            StackLayout perspectiveLayout = new StackLayout
            {
                Padding = new Thickness(20, 0, 0, 0),
                Spacing = 50,
                Orientation = StackOrientation.Horizontal,
                Children = { label, ExpandIcon },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#f1f0f0"),
            };

            StackLayout ProjectLayout = new StackLayout
            {
                Padding = (0),
                Spacing = 0,
                Children = { perspectiveLayout },
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            var gestureRecognizer = new TapGestureRecognizer();

            IList<Tasks> TaskList = projectItem.TaskList;
            StackLayout innerLayout = new StackLayout
            {
                Padding = (0),
                Spacing = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // TaskList is read once here, so later changes to it are not reflected in the panel.
            for (int j = 0; j < TaskList.Count; j++)
            {
                innerLayout.Children.Add(new TimeSheetTaskCell(TaskList[j]).View);
            }



            // The row starts collapsed with PanelShowing false, so the first tap opens it; two
            // taps restore the starting layout and icon.
            gestureRecognizer.Tapped += (s, ea) =>
            {

                PanelShowing = !PanelShowing;
                if (PanelShowing)
                {
                    ProjectLayout.Children.Add(innerLayout);
                    innerLayout.IsVisible = true;
                    ExpandIcon.Source = "Collapse.png";
                }
                else
                {

                    ProjectLayout.Children.Remove(innerLayout);
                    innerLayout.IsVisible = false;
                    ExpandIcon.Source = "TimeBreakUpExpand.png";
                }

              

            };

            perspectiveLayout.GestureRecognizers.Add(gestureRecognizer);
            View = ProjectLayout;
        }
    }
}
