// Stand-in for Esri.ArcGISRuntime.Tasks.Geocoding: the World geocoder answers from the stand-ins' place list, without the network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Geometry;
using StandIns;

namespace Esri.ArcGISRuntime.Tasks.Geocoding
{
    public class LocatorInfo
    {
        public bool SupportsSuggestions => true;
    }

    public class SuggestParameters
    {
        public int MaxResults { get; set; } = 5;
        public string CountryCode { get; set; }
    }

    public class SuggestResult
    {
        internal SuggestResult(string label)
        {
            Label = label;
        }

        public string Label { get; }
    }

    public class GeocodeResult
    {
        internal GeocodeResult(Place p, double score)
        {
            Score = score;
            DisplayLocation = new MapPoint(p.Lon, p.Lat, SpatialReferences.Wgs84);
        }

        public double Score { get; }
        public MapPoint DisplayLocation { get; }
    }

    public class LocatorTask
    {
        /// <summary>
        /// The service URI is ignored and nothing is fetched.
        /// </summary>
        public LocatorTask(Uri serviceUri)
        {
        }

        public LocatorInfo LocatorInfo { get; } = new LocatorInfo();

        /// <summary>
        /// Loading finishes at once.
        /// </summary>
        public Task LoadAsync() => Task.CompletedTask;

        public Task<IReadOnlyList<SuggestResult>> SuggestAsync(string searchText, SuggestParameters parameters)
        {
            // Suggestions come from Places.Search instead of the World geocoding service, and
            // CountryCode is never read.
            IReadOnlyList<SuggestResult> found = Places.Search(searchText).Take(parameters?.MaxResults ?? 5).Select(f => new SuggestResult(f.Place.Label)).ToList();
            return Task.FromResult(found);
        }

        public Task<IReadOnlyList<GeocodeResult>> GeocodeAsync(SuggestResult suggestResult)
        {
            IReadOnlyList<GeocodeResult> found = Places.Search(suggestResult.Label).Select(f => new GeocodeResult(f.Place, f.Score)).ToList();
            return Task.FromResult(found);
        }
    }
}
