using Xamarin.Forms;

namespace ESAnywhere.Controls
{
    /// <summary>
    /// A picker with a border of its own colour.
    /// </summary>
    public class CustomPicker : Picker
    {
        public Color BorderColor { get; set; }
    }
}
