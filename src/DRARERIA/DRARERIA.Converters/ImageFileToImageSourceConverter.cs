/*
 * Turns a file path bound from the view model into an ImageSource; any value that is not a
 * non-empty string yields null, and ConvertBack is unsupported.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace DRARERIA.Converters
{
    public class ImageFileToImageSourceConverter : IValueConverter
    {


        public object Convert(object value, Type targetType, object parameter,
                            CultureInfo culture)
        {
            byte[] imageBytes = new byte[0];
            ImageSource imageSource = null;
            if (value is string)
            {
                if (!string.IsNullOrEmpty((string)value))
                {
                    // The whole file is read during conversion, and the stream factory wraps those
                    // same bytes in a fresh MemoryStream each time the image loads.
                    imageBytes = File.ReadAllBytes((string)value);
                    imageSource = ImageSource.FromStream(() => new MemoryStream(imageBytes));
                }
            }

            return imageSource;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
