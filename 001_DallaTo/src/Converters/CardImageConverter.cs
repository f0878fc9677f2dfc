using System;
using System.Globalization;
using Xamarin.Forms;

namespace DallaTo.Converters
{
    // A pass's or card's image (a URL or a bundled name) to an ImageSource; the plain EASY Card picture when it has none.
    public class CardImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string image = value as string;
            if (string.IsNullOrEmpty(image))
                return ImageSource.FromFile("easycard_s");
            return image.StartsWith("http") ? ImageSource.FromUri(new Uri(image)) : ImageSource.FromFile(image);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
