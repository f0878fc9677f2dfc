// Stand-in for Xamarin.Essentials Geolocation, Location and Geocoding: the position is the setting DALLATO_LOCATION ("lat,lon").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using StandIns;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only Miles exists here. Xamarin.Essentials also has Kilometers.
    /// </summary>
    public enum DistanceUnits
    {
        Miles
    }

    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public double? Accuracy { get; set; }

        // Great circle (haversine) on a sphere of 6371 km.
        public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units)
        {
            double r = Math.PI / 180, dLat = (latitudeEnd - latitudeStart) * r, dLon = (longitudeEnd - longitudeStart) * r;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Pow(Math.Sin(dLon / 2), 2) * Math.Cos(latitudeStart * r) * Math.Cos(latitudeEnd * r);
            double km = 6371.0 * 2 * Math.Asin(Math.Sqrt(a));
            return units == DistanceUnits.Miles ? km / 1.609344 : km;
        }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync()
        {
            return Task.FromResult(Current());
        }

        internal static Location Current()
        {
            string[] v = (Environment.GetEnvironmentVariable("DALLATO_LOCATION") ?? "").Split(',');
            if (v.Length == 2 && double.TryParse(v[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                && double.TryParse(v[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
            {
                // Accuracy is fixed at 5 here, whereas the real value comes from the device.
                return new Location(lat, lon) { Accuracy = 5 };
            }
            return null;
        }
    }

    public class Placemark
    {
        public string Locality { get; set; }
        public string AdminArea { get; set; }
        public string PostalCode { get; set; }
        public string CountryName { get; set; }
    }

    public static class Geocoding
    {
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            // This always returns one placemark, taken from the nearest entry in Places. The real
            // geocoder may return several or none.
            Place p = Places.Nearest(latitude, longitude);
            var mark = new Placemark
            {
                Locality = p.Locality,
                AdminArea = p.AdminArea,
                PostalCode = p.PostalCode,
                CountryName = p.CountryName
            };
            return Task.FromResult<IEnumerable<Placemark>>(new[] { mark });
        }
    }
}
