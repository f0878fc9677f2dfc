// Stand-in for Esri.ArcGISRuntime (licensing) and for the namespaces the app imports without using anything from them.
namespace Esri.ArcGISRuntime
{
    public enum LicenseStatus
    {
        Invalid
    }

    public class LicenseResult
    {
        internal LicenseResult(LicenseStatus status)
        {
            LicenseStatus = status;
        }

        public LicenseStatus LicenseStatus { get; }
    }

    /// <summary>
    /// The key is ignored here; the real SetLicense validates it.
    /// </summary>
    public static class ArcGISRuntimeEnvironment
    {
        // The licence check stays in force: no key is valid here.
        public static LicenseResult SetLicense(string licenseKey) => new LicenseResult(LicenseStatus.Invalid);
    }
}

namespace Esri.ArcGISRuntime.Data
{
    public abstract class FeatureTable
    {
    }
}

namespace Esri.ArcGISRuntime.Portal
{
    public class ArcGISPortal
    {
    }
}

namespace Esri.ArcGISRuntime.Security
{
    public static class AuthenticationManager
    {
    }
}

namespace Esri.ArcGISRuntime.Tasks.NetworkAnalysis
{
    public class RouteTask
    {
    }
}

namespace Esri.ArcGISRuntime.UI.Controls
{
    public class Callout
    {
    }
}
