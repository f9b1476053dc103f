/*
 * A page that sets a platform-specific background image and hides the navigation back button when
 * it is built.
 */
using Xamarin.Forms;

namespace ESAnywhere.Views
{
    public class MasterPage : ContentPage
    {
        public MasterPage()
        {
            // iOS gets its own image; every other platform uses the else branch.
            if(Device.OS == TargetPlatform.iOS)
            {
                BackgroundImage = "Background6@2x.png";
            }
            else
            {
                BackgroundImage = "BackgroundCorrect.png";
            }

            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
