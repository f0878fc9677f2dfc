using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace DallaTo.Converters
{
    // An image path ("images/icon_bus.png") to the bundled image's name ("icon_bus.png").
    public class ResizePath : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string path = value as string;
            return string.IsNullOrEmpty(path) ? null : ImageSource.FromFile(Path.GetFileName(path));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
