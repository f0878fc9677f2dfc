/*
 * Resolves the stored location to an address placemark through Xamarin.Essentials geocoding. Also
 * gives rounded mile distances between two coordinates.
 */
using DallaTo.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DallaTo.Models
{
    public static class LocationModel
    {

        public static async Task<Placemark> RequestPlaceMarkAsync()
        {
            // Delegates to placeMarkHelper, so callers get null rather than an exception when
            // lookup fails.
            return await placeMarkHelper();
        }

        private static async Task<Placemark> placeMarkHelper()
        {
            try
            {
                var locationItem = await DataStore.GetLocation();

                IEnumerable<Placemark> placemarks = await Geocoding.GetPlacemarksAsync(locationItem.Latitude, locationItem.Longitude);

                if (placemarks != null)
                {
                    // FirstOrDefault yields null when geocoding finds no placemarks.
                    return placemarks?.FirstOrDefault();
                }

            }
            catch
            {
            }
            // Reached on any caught exception or a null placemark list; every failure collapses to
            // null.
            return null;

        }



        /// <summary>
        /// x and y are the start latitude and longitude; the miles are rounded to one decimal, e.g.
        /// 2.46 becomes 2.5.
        /// </summary>
        public static double DistanceTo(double x, double y, double tolat, double tolon)
        {
            return System.Math.Round(Location.CalculateDistance(x, y, tolat, tolon, DistanceUnits.Miles), 1);
        }



    }
}
