/*
 * MasterPage subclass that adds nothing, behaving exactly as MasterPage.
 */
namespace ESAnywhere.Controls
{
    using ESAnywhere.Views;

    using Xamarin.Forms;

    public class RedirectStore : MasterPage
    {
     
    }
}
