/*
 * Finds transit options near a point and exposes them as bus, rail or mover result lists, plus a
 * header and pixel heights for the view. One constructor takes a geocoding suggestion and resolves
 * it through the ArcGIS World geocoder. The other uses the device location, or, when a stop id is
 * given, looks up arrival estimates for that stop. Both call init, which records the search type
 * and builds SearchCommand. Running the command fills x and y, calls the ApiClient method matching
 * the type, and writes the result count into Header and a derived height.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using DallaTo.Models;
using DallaTo.Helpers;
using System.Collections.ObjectModel;
using DallaTo.Services;
using Xamarin.Essentials;
using Esri.ArcGISRuntime.Tasks.Geocoding;

namespace DallaTo.ViewModels
{
    public class SearchResultsViewModel : BaseViewModel
    {

        /// <summary>
        /// Heights the view can give each result list; each is the row count times a fixed row
        /// size, 115 for station lists and 80 for bus-time rows.
        /// </summary>
        int bush, railh, moverh, timesheight;
        public int BusHeight
        {
            get { return bush; }
            set { SetProperty(ref bush, value); }
        }

        public int MoverHeight
        {
            get { return moverh; }
            set { SetProperty(ref moverh, value); }
        }

        public int RailHeight
        {
            get { return railh; }
            set { SetProperty(ref railh, value); }
        }

        public int TimesHeight
        {
            get { return timesheight; }
            set { SetProperty(ref timesheight, value); }
        }

        SuggestResult suggestion;

        ObservableCollection<HomeNearBy> results;

        public ObservableCollection<HomeNearBy> Results
        {
            get { return results; }
            set { SetProperty(ref results, value); }
        }

        ObservableCollection<TrainStation> railresults;

        public ObservableCollection<TrainStation> RailResults
        {
            get { return railresults; }
            set { SetProperty(ref railresults, value); }
        }

        ObservableCollection<MoverStation> moverresults;

        public ObservableCollection<MoverStation> MoverResults
        {
            get { return moverresults; }
            set { SetProperty(ref moverresults, value); }
        }

        ObservableCollection<BusTracker> bustimes;

        public ObservableCollection<BusTracker> BusTimes
        {
            get { return bustimes; }
            set { SetProperty(ref bustimes, value); }
        }

        public string stopId;
        /// <summary>
        /// x holds latitude and y longitude, whichever way the point was obtained.
        /// </summary>
        double x, y;
        /// <summary>
        /// True for the location and stop-id constructor, which makes ExecuteSearchCommand read the
        /// device location instead of geocoding Suggestion.
        /// </summary>
        bool useLocation;

        LocatorTask _geocoder;

        public SuggestResult Suggestion
        {
            get { return suggestion; }
            set { SetProperty(ref suggestion, value); }
        }

        string header;
        public string Header
        {
            get { return header; }
            set { SetProperty(ref header, value); }
        }

        string address;
        public string Address
        {
            get { return address; }
            set { SetProperty(ref address, value); }
        }

        string type;
        public string SearchType
        {
            get { return type; }
            set { SetProperty(ref type, value); }
        }
        public Command SearchCommand;

        public SearchResultsViewModel(SuggestResult s, string type)
        {
            Address = s.Label;
            _geocoder = new LocatorTask(new Uri("https://geocode.arcgis.com/arcgis/rest/services/World/GeocodeServer"));
            // Loading starts without being awaited; the geocoder is used only later, when
            // GetAddressLocation runs.
            _ = _geocoder.LoadAsync();
        	
            Suggestion = s;
            init(type);
        }

        public SearchResultsViewModel(string type, string stopid = null)
        {
            RailHeight = 0;
            MoverHeight = 0;
            BusHeight = 0;

            stopId = stopid;

            Header = "searching";

            // The address line shows a translated label rather than a real address: STOPNUMBER
            // when searching by stop, MYLOCATION otherwise.
            Address =  stopid != null ? TranslateExtension.Translate("STOPNUMBER") : TranslateExtension.Translate("MYLOCATION");
            useLocation = true;
            init(type);
        }

        void init(string t)
        {
            // SearchType writes the type field, which ExecuteSearchCommand compares against Bus,
            // Mover and Rail.
            SearchType = t;
            Header = "searching";
            Results = new ObservableCollection<HomeNearBy>();
            SearchCommand = new Command(async () => await ExecuteSearchCommand());
        }



        public async Task GetAddressLocation()
        {

            

            if (suggestion != null)
            {
                // The highest-scoring candidate wins; when there is none or it has no
                // DisplayLocation, x and y keep their earlier values, which are zero for a fresh
                // instance.
                var v = await _geocoder.GeocodeAsync(suggestion);

                var address = v.OrderByDescending(a => a.Score).FirstOrDefault();

                if (address == null || address.DisplayLocation == null)
                {
                    return;
                }
                // Map X is the longitude and Y the latitude, so they are swapped here to match the
                // x = latitude, y = longitude convention used with the device location.
                y = address.DisplayLocation.X;
                x = address.DisplayLocation.Y;
            }
        }



        async Task ExecuteSearchCommand()
        {
            try
            {

               
                // A stop id takes priority over the type: only arrival estimates are fetched and
                // the nearby-station branches never run.
                if (!string.IsNullOrEmpty(stopId))
                {
                    var result = await Task.Run(async () => await ApiClient.GetBusStopEstimates(stopId, null, await DataStore.GetApiData()));
                    if (result != null)
                    {
                        BusTimes = new ObservableCollection<BusTracker>(result);
                        Header = $"({result.Count}) {TranslateExtension.Translate("SEARCHRESULTS")}";
                        // Each estimate row is given 80 units, so 3 estimates give a TimesHeight
                        // of 240.
                        TimesHeight = result.Count * 80;
                        return;
                    }
                }
                else
                {
                    if (useLocation)
                    {
                        var location = await DataStore.GetLocation();
                        x = location.Latitude;
                        y = location.Longitude;
                    }
                    else
                    {
                        await GetAddressLocation();
                    }

                    if (type == "Bus")
                    {
                        var result = await Task.Run(async () => await ApiClient.GetNearByHome(x, y, type, await DataStore.GetApiData()));
                        if (result != null)
                        {
                            Results = new ObservableCollection<HomeNearBy>(result);
                            Header = $"({result.Count}) {TranslateExtension.Translate("SEARCHRESULTS")}";
                            // Bus results keep the API order; 4 results give a BusHeight of 460.
                            BusHeight = result.Count * 115;

                            return;
                        }
                    }
                    else if (type == "Mover")
                    {
                        var result = await Task.Run(async () => await ApiClient.GetMoverStations(x, y, null, await DataStore.GetApiData()));
                        if (result != null)
                        {
                            // Mover and rail stations are sorted by ascending Distance before
                            // display.
                            MoverResults = new ObservableCollection<MoverStation>(result.OrderBy(a => a.Distance));
                            Header = $"({result.Count}) {TranslateExtension.Translate("SEARCHRESULTS")}";
                            MoverHeight = result.Count * 115;

                            return;
                        }
                    }
                    else if (type == "Rail")
                    {
                        var result = await Task.Run(async () => await ApiClient.GetRailStations(x, y, null, await DataStore.GetApiData()));
                        if (result != null)
                        {
                            RailResults = new ObservableCollection<TrainStation>(result.OrderBy(a => a.Distance));
                            Header = $"({result.Count}) {TranslateExtension.Translate("SEARCHRESULTS")}";
                            RailHeight = result.Count * 115;
                        }
                    }
                }
                

            }
            catch (Exception e)
            {
                // Any exception during the search, whether from location lookup, geocoding or the
                // API call, replaces the header with the translated error text.
                Header = TranslateExtension.Translate("ERROR");
            }
            finally
            {
                IsBusy = false;
            }

        }

    }
}
