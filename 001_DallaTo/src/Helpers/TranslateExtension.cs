/*
 * Resolves localized text from the embedded resource set, for XAML markup and for code.
 * ProvideValue looks up Text in the culture reported by the platform localization service. The
 * static Translate upper-cases its key first and returns an empty string on any exception. Both
 * paths share one lazily created ResourceManager.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using DallaTo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Helpers
{
    [ContentProperty("Text")]
    public class TranslateExtension:IMarkupExtension
    {
        readonly CultureInfo _culture;
        private const string ResourceId = "DallaTo.AppResources";

        private static readonly Lazy<ResourceManager> _resources = new Lazy<ResourceManager>(
        () => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        public TranslateExtension()
        {
           
            if (Device.RuntimePlatform == Device.iOS|| Device.RuntimePlatform == Device.Android)
            {
                // On other platforms _culture stays null, and GetString then uses the current UI
                // culture.
                _culture = DependencyService.Get<ILocalize>().GetPreferredLanguage();
            }
        }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";

            string translation = _resources.Value.GetString(Text, _culture);
            if (translation == null)
            {
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
            }
            return translation;
        }
               
        
        public string Text { get; set; }
        public static string Translate(string t)
        {
            try
            {
                CultureInfo _cult = DependencyService.Get<ILocalize>().GetPreferredLanguage();
                // The key is upper-cased, so only upper-case resource names match on this path,
                // unlike ProvideValue.
                return _resources.Value.GetString(t.ToUpper(), _cult);
            } catch
            {
                return "";
            }
           
        }
    
    }
    
}
