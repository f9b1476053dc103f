// Stand-in for the FAB.Forms package: a round floating button built on Xamarin.Forms' ImageButton,
// whose click runs Command. It is drawn in NormalColor, in PressedColor while pressed and in
// DisabledColor while disabled.
using Xamarin.Forms;

namespace FAB.Forms
{
    public class FloatingActionButton : ImageButton
    {
        Color normalColor, disabledColor;

        public FloatingActionButton()
        {
            Pressed += (sender, e) => BackgroundColor = PressedColor;
            Released += (sender, e) => Paint();
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(IsEnabled))
                    Paint();
            };
        }

        public Color NormalColor
        {
            get { return normalColor; }
            set { normalColor = value; Paint(); }
        }

        public Color PressedColor { get; set; }

        public Color DisabledColor
        {
            get { return disabledColor; }
            set { disabledColor = value; Paint(); }
        }

        void Paint()
        {
            BackgroundColor = IsEnabled ? normalColor : disabledColor;
        }
    }
}
