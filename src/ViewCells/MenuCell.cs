/*
 * Displays one navigation menu entry: a light-grey label bound to the row's PageName, on a
 * near-black background with 30 units of left padding.
 */
using Xamarin.Forms;

namespace ESAnywhere.ViewCells
{
    public class MenuCell : ViewCell
    {
        public MenuCell()
        {
            var pageNameLabel = new Label
            {
                FontSize = 16,
                TextColor = Color.FromHex("#e6e6e6"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            // The text comes from the PageName property of the cell's binding context, so it
            // updates with that item.
            pageNameLabel.SetBinding(Label.TextProperty, "PageName");
            var stackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                Children =
					{
						pageNameLabel
					},
                BackgroundColor = Color.Black.MultiplyAlpha(0.9),
                Spacing = 0,
                Padding = new Thickness(30, 0, 5, 0)
            };
            View = stackLayout;
        }
    }
}
