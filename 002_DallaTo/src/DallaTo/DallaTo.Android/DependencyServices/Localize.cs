/*
 * Android ILocalize registered with DependencyService; the preferred language is simply
 * CultureInfo.CurrentUICulture.
 */
using System.Globalization;
using DallaTo.Droid.DependencyServices;
using DallaTo.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(Localize))]
namespace DallaTo.Droid.DependencyServices
{
    public class Localize : ILocalize
    {
        public CultureInfo GetPreferredLanguage()
        {
            return CultureInfo.CurrentUICulture;
        }
    }
}
