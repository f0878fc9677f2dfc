using System.Threading.Tasks;

namespace DallaTo.Services
{
    /// <summary>
    /// Opens another app by its URL scheme (DependencyService; implemented by the platform head).
    /// </summary>
    public interface IAppHandler
    {
        /// <summary>
        /// The bool result is the platform's answer on whether the app opened.
        /// </summary>
        Task<bool> LaunchApp(string uri);
    }
}
