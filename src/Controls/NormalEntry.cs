/*
 * Entry subclass with no members, so it keeps all Entry behaviour unchanged.
 */
namespace ESAnywhere.Controls
{
    using Xamarin.Forms;

    public class NormalEntry : Entry
    {
    }
}
