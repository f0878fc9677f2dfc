using System.Globalization;

namespace DallaTo.Services
{
    /// <summary>
    /// The device language (DependencyService; implemented by the platform head).
    /// </summary>
    public interface ILocalize
    {
        /// <summary>
        /// The culture the device prefers, used to choose app resources.
        /// </summary>
        CultureInfo GetPreferredLanguage();
    }
}
