/*
 * A view model that loads details and feature flags for one bus route, rail station or mover
 * station and exposes them as bindable properties. The constructor stores the kind string, a
 * numeric id and an optional station id, then builds LoadInfoCommand. Executing that command runs
 * GetInfo, which chooses a data source by kind, fills the properties from the first matching
 * record and sets IsBusy around the work. Bus details come from ApiClient.GetRoutes, while rail
 * and mover details come from DataStore station lists filtered by routeid.
 */
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;
using DallaTo.Helpers;
using DallaTo.Models;
using DallaTo.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
    public class BusRouteInformationVM : BaseViewModel
    {
        /// <summary>
        /// Numeric key used only by the Bus lookup, passed to ApiClient.GetRoutes.
        /// </summary>
        public int id;

        bool airport;
        public bool Airport
        {
            get => airport;
            set => SetProperty(ref airport, value);
        }

        bool metrorail;
        public bool MetroRail
        {
            get => metrorail;
            set => SetProperty(ref metrorail, value);
        }

        bool sts;
        public bool STS
        {
            get => sts;
            set => SetProperty(ref sts, value);        
        }

        bool bike;
        public bool Bike
        {
            get => bike;
            set => SetProperty(ref bike, value);      
        }

        public string type;

        public string name;

        /// <summary>
        /// Compared with StationID in the Rail and Mover lookups; the Bus path ignores it.
        /// </summary>
        public string routeid;

        public string description;
        public string Description
        {
            get => description;
            set => SetProperty(ref description, value);
        }

        public string color;
        public string Color
        {
            get => color;
            set => SetProperty(ref color, value);
        }

        public string alias;
        public string Alias
        {
            get => alias;
            set => SetProperty(ref alias, value);
        }

        public string aliaslong;
        public string AliasLong
        {
            get => aliaslong;
            set => SetProperty(ref aliaslong, value);
        }

        public string pointsInterest;
        public string PointsOfInterest
        {
            get => pointsInterest;
            set => SetProperty(ref pointsInterest, value);
        }

        public string parking;
        public string Parking
        {
            get => parking;
            set => SetProperty(ref parking, value);
        }

        /// <summary>
        /// Wraps GetInfo in an async lambda, so the view starts loading by executing this command.
        /// </summary>
        public Command LoadInfoCommand;

        /// <summary>
        /// routeid may be omitted for Bus, since only Rail and Mover read it.
        /// </summary>
        public BusRouteInformationVM(string type, int id, string routeid = null)
        {
            this.routeid = routeid;
            this.type = type;
            this.id = id;
            LoadInfoCommand = new Command(async () => await GetInfo());
        }

        /// <summary>
        /// The kind checks are exact, case-sensitive string comparisons. An unrecognised kind sets
        /// no Title or details, but still sets and clears IsBusy.
        /// </summary>
        async Task GetInfo()
        {
            try
            {
                IsBusy = true;

                if (type == "Bus")
                {
                    Title = "ROUTEDETAILS".Translate();
                    // Task.Run moves the work off the calling thread; GetApiData is awaited first
                    // and its result becomes GetRoutes' second argument.
                    List<Route> result = await Task.Run(async () => await ApiClient.GetRoutes(id, await DataStore.GetApiData()));

                    if (result != null && result.Any())
                    {
                        // Only the first returned route is used; any others are ignored.
                        var item = result.FirstOrDefault();

                        // Route flags are strings: only "T" gives true, and any other value, null
                        // included, gives false.
                        Airport = item.Airport == "T" ? true : false;
                        MetroRail = item.Metrorail == "T" ? true : false;
                        STS = item.Wheelchair == "T" ? true : false;
                        Bike = item.Bike == "T" ? true : false;

                        Description = item.RouteDescription;
                        Color = item.RouteColor;
                        Alias = item.RouteAlias;
                        AliasLong = item.RouteAliasLong;
                    }
                }

                if (type == "Rail")
                {
                    Title = "STATIONDETAILS".Translate();

                    List<TrainStation> result = await Task.Run(async () => await DataStore.GetTrainStations());

                    if (result != null && result.Any())
                    {
                        var item = result.Where(a => a.StationID == routeid).FirstOrDefault();
                        if (item != null)
                        {
                            // Station flags are integers where 1 means true. Here STS comes from
                            // TriRail, and MetroRail and Bike stay unset.
                            Airport = item.Airport == 1 ? true : false;
                            STS = item.TriRail == 1 ? true : false;

                            // For example, address A, city C, state S and zip 12345 produce "A", a
                            // line break, then "C, S, 12345".
                            Description = item.Address + "\n" + item.City + ", " + item.State + ", " + item.Zip.ToString();
                            AliasLong = item.Station;
                            // The heading is added only when there is text, so an empty value
                            // leaves the property as it was.
                            if (!string.IsNullOrEmpty(item.PlacesOfInterest)) PointsOfInterest = "PLACESOFINTEREST".Translate() + "\n" + item.PlacesOfInterest;
                            if (!string.IsNullOrEmpty(item.Parking)) Parking = "PARKING:\n" + item.Parking;

                        }
                    }
                }

                if (type == "Mover")
                {
                    Title = "STATIONDETAILS".Translate();

                    List<MoverStation> result = await Task.Run(async () => await DataStore.GetMoverStations());

                    if (result != null && result.Any())
                    {
                        var item = result.Where(a => a.StationID == routeid).FirstOrDefault();
                        if (item != null)
                        {
                            // Mover stations set Color but none of the flags.
                            Color = item.Color;
                            Description = item.Address + "\n" + item.City + ", " + item.State + ", " + item.Zip.ToString();
                            AliasLong = item.Station;
                            if (!string.IsNullOrEmpty(item.PlacesOfInterest)) PointsOfInterest = "PLACESOFINTEREST".Translate() + "\n" + item.PlacesOfInterest;

                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // Runs after success or failure, so the busy state always clears. The empty catch
                // swallows errors and keeps any properties already set.
                IsBusy = false;
            }
        }
    }
}
