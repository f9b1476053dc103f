/*
 * Editor that adds a placeholder string and a bindable placeholder text color whose wrapper stores
 * its value in the bindable property system.
 */
using Xamarin.Forms;

namespace ESAnywhere.Controls
{
    public class CustomEditor : Editor
    {
        public static readonly BindableProperty PlaceholderTextColorProperty = BindableProperty.Create(propertyName: "PlaceholderTextColor",
                                                                                                returnType: typeof(Color),
                                                                                                declaringType: typeof(CustomPicker),
                                                                                                defaultValue: Color.Default);

		/// <summary>
		/// This is a plain auto-property with no BindableProperty behind it, so setting it raises
		/// no property-changed notification.
		/// </summary>
		public string placeholder  { get; set; }

		public Color PlaceholderTextColor
		{
			// Until something sets it, this returns Color.Default, the property's declared
			// default.
			get { return (Color)GetValue(PlaceholderTextColorProperty); }
			set { SetValue(PlaceholderTextColorProperty, value); }
		}

		public CustomEditor()
		{

		}
	}
}
