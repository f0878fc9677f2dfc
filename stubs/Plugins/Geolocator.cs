// Stand-in for Plugin.Geolocator and Plugin.Permissions: geolocation is enabled when the setting DALLATO_LOCATION is set.
using System;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new Locator();

        class Locator : IGeolocator
        {
            public bool IsGeolocationAvailable => true;
            public bool IsGeolocationEnabled => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DALLATO_LOCATION"));
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
    }
}

namespace Plugin.Permissions.Abstractions
{
    // Imported by one page, which asks nothing of it (permissions go through Xamarin.Essentials).
    public interface IPermissions
    {
    }
}
