// Stand-in data for the device geocoder (Xamarin.Essentials) and the ArcGIS World geocoder: a small list of made-up places, compiled into both stand-ins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace StandIns
{
    internal class Place
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public string Street { get; set; }
        public string Locality { get; set; }
        public string PostalCode { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        /// <summary>
        /// Every place reports Florida and the United States whatever its coordinates, unlike a
        /// real geocoder, which gives each place its own area and country.
        /// </summary>
        public string AdminArea => "Florida";
        public string CountryName => "United States";
        public string Label => $"{Name}, {Number} {Street}, {Locality}, FL {PostalCode}";
    }

    internal static class Places
    {
        static List<Place> all;

        public static List<Place> All
        {
            get
            {
                if (all == null)
                {
                    using (Stream s = typeof(Places).Assembly.GetManifestResourceStream("places.json"))
                    {
                        all = JsonSerializer.Deserialize<List<Place>>(s, new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip });
                    }
                }
                return all;
            }
        }

        // Degrees are enough to pick the nearest of a few places.
        public static Place Nearest(double lat, double lon)
        {
            return All.OrderBy(p => Math.Pow(p.Lat - lat, 2) + Math.Pow((p.Lon - lon) * Math.Cos(lat * Math.PI / 180), 2)).First();
        }

        // Best match first: the whole text in the name, then in the address, then the share of its words found.
        public static List<(Place Place, double Score)> Search(string text)
        {
            string t = (text ?? "").Trim().ToLowerInvariant();
            string[] words = t.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            var found = new List<(Place, double)>();
            if (words.Length == 0)
            {
                return found;
            }
            foreach (Place p in All)
            {
                string name = p.Name.ToLowerInvariant(), label = p.Label.ToLowerInvariant();
                double score = name == t || label == t ? 100 : name.StartsWith(t) ? 98 : label.Contains(t) ? 95 : 90.0 * words.Count(w => label.Contains(w)) / words.Length;
                if (score >= 45)
                {
                    found.Add((p, score));
                }
            }
            return found.OrderByDescending(f => f.Item2).ThenBy(f => f.Item1.Name).ToList();
        }
    }
}
