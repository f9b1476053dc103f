using Xamarin.Forms;

namespace ESAnywhere.Controls
{
    /// <summary>
    /// An editor that can be made read-only (Enable), coloured (BackgroundColor1), marked as the
    /// editor of a pop-up, and asked to take the focus (TriggerFocus).
    /// </summary>
    public class ExtendedEditor : Editor
    {
        public bool Enable
        {
            get { return !IsReadOnly; }
            set { IsReadOnly = !value; }
        }

        public Color BackgroundColor1
        {
            get { return BackgroundColor; }
            set { BackgroundColor = value; }
        }

        public bool IsMainPopUp { get; set; }

        public bool TriggerFocus { get; set; }
    }
}
