using Xamarin.Forms;

namespace ESAnywhere.Controls
{
    /// <summary>
    /// An image drawn in a circle, such as the employee's photo.
    /// </summary>
    public class CircleImage : Image
    {
    }
}
