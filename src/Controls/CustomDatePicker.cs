/*
 * Date picker that adds a bindable text color defaulting to Color.Default and otherwise keeps the
 * base DatePicker behaviour.
 */
using Xamarin.Forms;

namespace ESAnywhere.Controls
{
    public class CustomDatePicker:DatePicker
    {
        /// <summary>
        /// No wrapper property is declared here, so the value is read and written through GetValue
        /// and SetValue with this key.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(propertyName: "TextColor",
                                                                                       returnType: typeof(Color),
                                                                                       declaringType: typeof(DatePicker),
                                                                                       defaultValue: Color.Default);
        public CustomDatePicker()
        {
        }
    }
}
