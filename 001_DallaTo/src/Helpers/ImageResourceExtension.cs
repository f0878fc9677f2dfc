using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo
{
    // {local:ImageResourceExtension DallaTo.Images.X.png}: an image embedded in the app.
    [ContentProperty("Key")]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Key { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Key == null ? null : ImageSource.FromResource(Key, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
