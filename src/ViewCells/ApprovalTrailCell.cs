/*
 * Builds one list row for an approval trail entry, all in the constructor. The row has a shaded
 * left block with the entry's day of month, short weekday and 24-hour time. The right column holds
 * the upper-cased status and, when the entry has comments, a white comment box. Font size is taken
 * from X and the left column width from Y, both read from DeviceSpecificProperties for the
 * display. The cell sets no bindings, so it shows the entry as it was at construction.
 */
using static ESAnywhere.Consumer.WeeksDataRetrieve;
using ESAnywhere.Core.Device;
using ESAnywhere.Core.IOC;
using System;
using Xamarin.Forms;

namespace ESAnywhere.ViewCells
{
    public class ApprovalTrailCell : ViewCell
    {
        private double X;
        private double Y;

        private Grid internalGrid;
        Label date, day, time;
        Label status, comment;
        /// <summary>
        /// Resolved from the IOC container when the cell is created, before the constructor body
        /// runs; its Display is what DeviceSpecificProperties measures.
        /// </summary>
        IDevice _device = Resolver.Resolve<IDevice>();
        public ApprovalTrailCell(ApprovalTrackDetails trail)
        {
            DeviceSpecificProperties device = new DeviceSpecificProperties(_device.Display);
            X = device.OriginX;
            Y = device.OriginY;
            // Font size scales linearly with X; for example, an X of 720 gives 23.76. Every label
            // in the cell uses this size.
            double fontSize = (X * 0.033);

            date = new Label
            {
                FontSize = fontSize,             
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.FromHex("#d65c5c"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            day = new Label
            {
                FontSize = fontSize,             
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.FromHex("#d65c5c"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            time = new Label
            {
                FontSize = fontSize,              
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.FromHex("#d65c5c"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            comment = new Label
            {
                BackgroundColor = Color.White,
                FontSize = fontSize,             
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };


            StackLayout inner = new StackLayout
            {
                Children =
                {
                    comment
                },
                Padding = 3,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Reads trail.Status directly, so the status text is set whatever DateTIme holds.
            status = new Label
            {
                BackgroundColor = Color.White,
                Text = trail.Status.ToUpper(),
                FontSize = fontSize,              
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor= Color.FromHex("#d65c5c"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center


            };

            // A non-empty date string is parsed with the current culture; a string
            // Convert.ToDateTime cannot read throws FormatException here, and the cell is not
            // built.
            if (trail.DateTIme != "")
            {
                DateTime dt = System.Convert.ToDateTime(trail.DateTIme);

                date.Text = dt.Date.ToString("dd");
                // Takes the first three letters of the English enum name, so a Wednesday gives
                // WED.
                day.Text = dt.DayOfWeek.ToString().Substring(0, 3).ToUpper();
                // Uses a 24-hour clock with leading zeros, such as 14:05 or 09:30.
                time.Text = dt.ToString("HH:mm");

                // Collapses each run of whitespace, line breaks included, into one space and
                // writes the result back to the entry, so the caller's object then holds the
                // flattened text.
                trail.Comments = System.Text.RegularExpressions.Regex.Replace(trail.Comments, @"\s+", " ");

                trail.Comments = System.Text.RegularExpressions.Regex.Replace(trail.Comments, @"\n+", " ");

                comment.Text = trail.Comments;

            }
            else if (trail.Status == "" || trail.DateTIme == "")
            {
                date.Text = "";
                day.Text = "";
                time.Text = "";
                comment.Text = "";
            }

            StackLayout outer = new StackLayout
            {
                Children =
                {
                    status
                },
                Spacing = 1,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Left block: a 2x2 grid of equal cells, with date and day sharing the top row.
            internalGrid = new Grid { BackgroundColor = Color.FromHex("#faebeb"), ColumnSpacing = 0, RowSpacing = 0, Padding = new Thickness(0, 0, 0, 0), VerticalOptions = LayoutOptions.FillAndExpand };
            internalGrid.RowDefinitions = new RowDefinitionCollection()
                   {
                      new RowDefinition { Height = new GridLength(1, GridUnitType.Star)},
                      new RowDefinition { Height = new GridLength(1, GridUnitType.Star)}
                   };


            internalGrid.ColumnDefinitions = new ColumnDefinitionCollection()
                  {
                      new ColumnDefinition { Width = new GridLength(1,GridUnitType.Star)},
                      new ColumnDefinition { Width = new GridLength(1,GridUnitType.Star)}
                  };

            // Positions are given as left, right, top and bottom edges, so (0, 2, 1, 2) puts time
            // across both columns of the second row.
            internalGrid.Children.Add(date, 0, 1, 0, 1);
            internalGrid.Children.Add(day, 1, 2, 0, 1);
            internalGrid.Children.Add(time, 0, 2, 1, 2);


            // The 1-unit column gap and the 0.5 top padding let this grid's red background show
            // through as a divider between the two blocks and a line above the row.
            Grid finalgrid = new Grid { ColumnSpacing = 1, RowSpacing = 0, Padding = new Thickness(0, 0.5, 0, 0), BackgroundColor = Color.FromHex("#d65c5c") };

            // Tests the entry's Comments rather than the label text, so after an empty DateTIme a
            // non-empty Comments still adds the white box, with a blank label inside it.
            if (trail.Comments != string.Empty)
            {
                outer.Children.Add(inner);

            }

            // A single auto-height row, so the row grows to fit whichever is taller: the date
            // block or the status and comment column.
            finalgrid.RowDefinitions = new RowDefinitionCollection()
           {
               new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)}
           };


            // The left column has a fixed width taken from Y, so a Y of 1280 gives 115.2; the
            // right column takes the remaining width.
            finalgrid.ColumnDefinitions = new ColumnDefinitionCollection()
                  {
                      new ColumnDefinition { Width = new GridLength(Y*0.09)},
                      new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)}
                  };


            finalgrid.Children.Add(internalGrid, 0, 0);
            finalgrid.Children.Add(outer, 1, 0);
           
            View = finalgrid;
        }
    }
}
