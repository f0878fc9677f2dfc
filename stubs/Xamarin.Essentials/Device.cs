// Stand-in for Xamarin.Essentials DeviceInfo and Connectivity: an Android phone, online unless DALLATO_OFFLINE=1.
using System;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform p && Equals(p);
        public override int GetHashCode() => name == null ? 0 : name.GetHashCode();
        public override string ToString() => name ?? "";
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// These are fixed values here, not read from the device.
        /// </summary>
        public static string Model => "Pixel 7";
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static string VersionString => "13";
    }

    /// <summary>
    /// Only None and Internet exist here. Xamarin.Essentials also has Unknown, Local and
    /// ConstrainedInternet.
    /// </summary>
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => Environment.GetEnvironmentVariable("DALLATO_OFFLINE") == "1" ? NetworkAccess.None : NetworkAccess.Internet;
    }
}
