/*
 * Turns a string into a Xamarin.Forms ImageSource, choosing a remote or a local image by how the
 * string parses; any input other than null or a string throws.
 */
namespace ESAnywhere.Controls
{
    using System;
    using System.Globalization;

    using Xamarin.Forms;

    public class ImageSourceConverter : TypeConverter
    {
        public override bool CanConvertFrom(Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(CultureInfo culture, object value)
        {
            if (value == null)
            {
                return null;
            }

            var strValue = value as string;
            if (strValue != null)
            {
                Uri imageuri;
                if (Uri.TryCreate(strValue, UriKind.Absolute, out imageuri) && imageuri.Scheme != "file")
                {
                    return ImageSource.FromUri(imageuri);
                }
                else
                {
                    return ImageSource.FromFile(strValue);
                }
            }

            throw new InvalidOperationException(string.Format("Cannot convert \"{0}\" into {1}", value, typeof(ImageSource)));
        }
    }
}
