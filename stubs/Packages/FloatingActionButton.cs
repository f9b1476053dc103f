// Stand-in for the FAB.Forms package: a round floating button built on Xamarin.Forms' ImageButton,
// whose click runs Command.
using Xamarin.Forms;

namespace FAB.Forms
{
    public class FloatingActionButton : ImageButton
    {
        public Color NormalColor
        {
            get { return BackgroundColor; }
            set { BackgroundColor = value; }
        }

        public Color PressedColor { get; set; }

        public Color DisabledColor { get; set; }
    }
}
