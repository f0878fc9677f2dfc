using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Helpers
{
    // {tr:FontValue Value=22}: a font size.
    [ContentProperty("Value")]
    public class FontValue : IMarkupExtension
    {
        public double Value { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Value;
        }
    }
}
