/*
 * Shows one customer as a row in a list: the customer name plus a radio image whose file path is
 * bound from the item, with rows for frozen customers disabled. The override stores the new
 * CustomerItem before calling the base. The base then raises BindingContextChanged, so the handler
 * added in the constructor sees the new item and sets the image height and the enabled state.
 * StringToImageConverter turns the bound path into an ImageSource.
 */
using System;
using ESAnywhere.Models;

using Xamarin.Forms;

namespace ESAnywhere.ViewCells
{
    public class CustomerViewCell : ViewCell
    {
        CustomerItem customerItem;
        /// <summary>
        /// Bound to freezedcustomer, and also set explicitly to Yes or No on each binding context
        /// change.
        /// </summary>
        public Label custfreezed;

        protected override void OnBindingContextChanged()
        {
            // A direct cast, so a binding context of another type throws InvalidCastException;
            // null passes the cast and leads to the early return.
            customerItem = (CustomerItem)BindingContext;

            // Must come after customerItem is set: the base raises BindingContextChanged, and the
            // handler added in the constructor reads that field.
            base.OnBindingContextChanged();
            if (customerItem == null)
            {
                return;
            }
            // An exact, case-sensitive match; any other value, null included, counts as not
            // frozen.
            if (customerItem.freezedcustomer == "Yes")
            {
                custfreezed.Text = "Yes";
                View.IsEnabled = false;
            }
            else
            {
                custfreezed.Text = "No";
                View.IsEnabled = true;
            }

        }
        public CustomerViewCell()
        {
            {
                var Radio_Button = new Image { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };

                // The image path comes from radioDisabled on the item; ConvertBack throws, so the
                // binding is one way.
                Radio_Button.SetBinding(Image.SourceProperty, new Binding("radioDisabled", BindingMode.OneWay, converter: new StringToImageConverter()));

                custfreezed = new Label
                {
                    TextColor = Color.FromHex("#dd7979"),
                    FontSize = 16
                };

                custfreezed.SetBinding(Label.TextProperty, new Binding("freezedcustomer"));

                var customerNameLabel = new Label
                {
                    WidthRequest = 350,
                    TextColor = Color.FromHex("#dd7979"),
                    FontSize = 16, HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                customerNameLabel.SetBinding(Label.TextProperty, "customerName");

                var customerLayout = new StackLayout
                {
                    Padding = new Thickness(20, 0, 40, 0),
                    Spacing = 20,
                    HorizontalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.White,
                    HeightRequest = 50,
                    Children = { customerNameLabel, Radio_Button }
                };

                View = customerLayout;

                // Runs on every binding context change, after customerItem has been updated. A
                // frozen customer gets a 150-high radio image and a disabled row; any other
                // customer gets a 14-high image and an enabled row.
                this.BindingContextChanged += (object sender, EventArgs e) =>
                {
                    if (customerItem != null)
                    {
                        if (customerItem.freezedcustomer == "Yes")
                        {
                            Radio_Button.HeightRequest = 150;
                            customerLayout.IsEnabled = false;
                            View = customerLayout;
                            View.IsEnabled = false;

                        }
                        else
                        {
                            Radio_Button.HeightRequest = 14;
                            customerLayout.IsEnabled = true;
                            View = customerLayout;
                            View.IsEnabled = true;
                        }
                    }
                };
            }
        }
    }

    public class StringToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a string or null; any other type throws InvalidCastException
            // at the cast.
            return ImageSource.FromFile((string)value);

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
