/*
 * Turns a route's "#RRGGBB" string into a Color for bindings; a null, empty or non-string value
 * gives Transparent, and converting back throws NotImplementedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DallaTo.Converters
{
    // "#RRGGBB" (a route's colour) to a Color.
    public class HexToColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string hex = value as string;
            return string.IsNullOrEmpty(hex) ? Color.Transparent : Color.FromHex(hex);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
