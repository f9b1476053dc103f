/*
 * Declares a platform service that resolves resource file paths and reads or writes whole files as
 * byte arrays.
 */
using ESAnywhere.ESProperties;
using Xamarin.Forms;

namespace ESAnywhere.Controls
{
    public interface ICircleImage
    {
        string GetResourcePath(string fileName);

        void WriteAllBytes(string path, byte[] bytes);

        byte[] ReadAllBytes(string path);
    }
}
