// Stand-in for Xamarin.Essentials Permissions: every permission asked for is granted, and stays granted (kept in the app's data folder).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Status checks read the names that requests append to permissions.txt, and both hold a lock
    /// on Asked while doing so.
    /// </summary>
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().CheckStatusAsync();
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().RequestAsync();
        }

        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new()
        {
            // Always false here, whereas Xamarin.Essentials on Android asks the system.
            return false;
        }

        // Stand-in only: the permissions the app asked the user for, oldest first (the phone shows them).
        public static List<string> Asked { get; } = new List<string>();

        static string Granted => Path.Combine(FileSystem.AppDataDirectory, "permissions.txt");

        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync()
            {
                lock (Asked)
                {
                    return Task.FromResult(File.Exists(Granted) && File.ReadAllLines(Granted).Contains(GetType().Name) ? PermissionStatus.Granted : PermissionStatus.Unknown);
                }
            }

            public virtual Task<PermissionStatus> RequestAsync()
            {
                lock (Asked)
                {
                    Asked.Add(GetType().Name);
                    File.AppendAllLines(Granted, new[] { GetType().Name });
                }
                return Task.FromResult(PermissionStatus.Granted);
            }
        }

        public class Camera : BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }
    }
}
