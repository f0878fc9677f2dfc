/*
 * Android IAppHandler registered with DependencyService: LaunchApp hands the URI to
 * Xamarin.Essentials' Launcher.TryOpenAsync, whose result is false when nothing can open it.
 */
using System.Threading.Tasks;
using DallaTo.Droid.DependencyServices;
using DallaTo.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(AppHandler))]
namespace DallaTo.Droid.DependencyServices
{
    public class AppHandler : IAppHandler
    {
        public Task<bool> LaunchApp(string uri)
        {
            return Launcher.TryOpenAsync(uri);
        }
    }
}
