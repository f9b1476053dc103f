/*
 * Shows the mark "[x]" or "[ ]" in one label beside a text label. A tap anywhere on the view flips
 * Checked, and the setter rewrites the mark. No event is raised when it changes.
 */
using Xamarin.Forms;

namespace ESAnywhere.Controls
{
    /// <summary>
    /// A check box with its text beside it; a tap flips Checked.
    /// </summary>
    public class CheckBox : ContentView
    {
        readonly Label box = new Label();
        readonly Label text = new Label();
        bool isChecked;

        public CheckBox()
        {
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { box, text } };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => Checked = !Checked;
            GestureRecognizers.Add(tap);
            // Sets the box label to "[ ]"; otherwise it would stay empty until the first tap.
            Checked = false;
        }

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                box.Text = value ? "[x]" : "[ ]";
            }
        }

        public string DefaultText
        {
            get { return text.Text; }
            set { text.Text = value; }
        }

        public double FontSize
        {
            get { return text.FontSize; }
            // Both labels take the same size, while the getter reads only the text label.
            set { box.FontSize = text.FontSize = value; }
        }
    }
}
