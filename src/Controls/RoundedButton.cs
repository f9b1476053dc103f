/*
 * Button subclass with no members, so it keeps all Button behaviour.
 */
namespace ESAnywhere.Controls
{
    using Xamarin.Forms;

    public class RoundedButton : Button
    {
    }
}
