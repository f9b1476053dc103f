using Xamarin.Forms;

namespace ESAnywhere.Controls
{
    /// <summary>
    /// An entry that can go without its border and aligns its text by XAlign.
    /// </summary>
    public class ExtendedEntry : Entry
    {
        public bool HasBorder { get; set; } = true;

        public TextAlignment XAlign
        {
            get { return HorizontalTextAlignment; }
            set { HorizontalTextAlignment = value; }
        }
    }
}
