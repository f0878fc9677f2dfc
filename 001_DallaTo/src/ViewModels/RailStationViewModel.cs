/*
 * Backs a rail-station screen that shows upcoming tracks split into two directions, station
 * details, parking and facility alerts, and whether the station is a favorite. The load command
 * first runs refresh, which fetches the tracks, groups them by direction and sizes each list, and
 * then runs LoadStation on a worker thread to build the alert text, find the station record and
 * read the favorite state. Commands built in the constructor are the entry points, and every
 * failure inside them is swallowed, so properties keep their previous values when a call fails.
 */
using DallaTo.Helpers;
using DallaTo.Models;
using DallaTo.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
    public class RailStationViewModel : BaseViewModel
    {
        private bool asc;
        private bool isfavorite;
        private string stationid;
        private string time;
        private string direction1;
        private string direction2;
        /// <summary>
        /// Pixel heights for the two track lists, set to 65 per row by refresh.
        /// </summary>
        private int listHeight;
        private int listHeight2;
        private TrainStation s;
        private ObservableCollection<HomeNearBy> stationTracks;
        private ObservableCollection<HomeNearBy> stationTracks2;

        public int ListHeight
        {
            get { return listHeight; }

            set
            {
                SetProperty(ref listHeight, value);
            }
        }

        public int ListHeight2
        {
            get { return listHeight2; }

            set
            {
                SetProperty(ref listHeight2, value);
            }
        }

        public TrainStation Station
        {
            get { return s; }
            set
            {
                SetProperty(ref s, value);
            }
        }

        public string TimeUpdated
        {
            get { return time; }

            set
            {
                SetProperty(ref time, value);
            }
        }

        public ObservableCollection<HomeNearBy> StationTracks
        {
            get { return stationTracks; }

            set
            {
                SetProperty(ref stationTracks, value);
            }
        }

        public ObservableCollection<HomeNearBy> StationTracks2
        {
            get { return stationTracks2; }

            set
            {
                SetProperty(ref stationTracks2, value);
            }
        }

        public string Direction1
        {
            get { return direction1; }

            set
            {
                SetProperty(ref direction1, value);
            }
        }

        public string Direction2
        {
            get { return direction2; }

            set
            {
                SetProperty(ref direction2, value);
            }
        }

        public string StationID
        {
            get { return stationid; }

            set
            {
                SetProperty(ref stationid, value);
            }
        }

        public bool IsFavorite
        {
            get { return isfavorite; }

            set
            {
                SetProperty(ref isfavorite, value);
            }
        }

        public Command LoadStationCommand { get; set; }

        public Command AddFavoriteCommand { get; set; }

        public Command RemoveFavoriteCommand { get; set; }

        public Command RefreshArrivalsCommand { get; set; }

        public List<MenuModel> Menus;

        /// <summary>
        /// Sent with the first arrivals request and switched to "no" after it, so later refreshes
        /// send "no".
        /// </summary>
        private string track = "yes";

        /// <summary>
        /// The route argument becomes the station id used by every API and data-store call.
        /// StationTracks2 is not created here and stays null until refresh fills it.
        /// </summary>
        public RailStationViewModel(string route, string title)
        {
            StationID = route;
            StationTracks = new ObservableCollection<HomeNearBy>();
            ListHeight = 0;
            Title = title;
            LoadStationCommand = new Command(async () => await ExecuteLoadStationCommand());
            AddFavoriteCommand = new Command(async () => await AddFavorite());
            RemoveFavoriteCommand = new Command(async () => await RemoveFavorite());
            RefreshArrivalsCommand = new Command(async () => await refresh());
        }

        private string messagealert;
        public string Alert
        {
            get { return messagealert; }

            set
            {
                SetProperty(ref messagealert, value);
            }
        }

        /// <summary>
        /// Kept between LoadStation calls; when AvailableCount is empty, the later counts are
        /// appended to whatever text this already holds.
        /// </summary>
        private string parkingalert;

        private string asof;
        public string AsOf
        {
            get { return asof; }

            set
            {
                SetProperty(ref asof, value);
            }
        }

        /// <summary>
        /// IsBusy is set before the fetch and cleared in finally, so it resets on an early return
        /// or an exception too.
        /// </summary>
        private async Task refresh()
        {
            try
            {
                IsBusy = true;
                var stationtracks = await Task.Run(async () =>
                   {
                       return await ApiClient.GetRailStationTracks(stationid, null, track, await DataStore.GetApiData());
                   });
                track = "no";
                // A null result leaves TimeUpdated and both lists unchanged; an empty result
                // stamps the time but keeps the old lists.
                if (stationtracks == null) return;
                TimeUpdated = TranslateExtension.Translate("UPDATED") + DateTime.Now.ToLongTimeString();
                if (stationtracks != null && stationtracks.Any())
                {
                    // GroupBy keeps keys in the order they first appear, so Direction1 is the
                    // direction of the first track returned. Only the first two directions are
                    // shown, and any third is dropped.
                    var directions = stationtracks.GroupBy(a => a.direccion).Select(a => a.Key).ToList();
                    if (directions != null && directions.Count() >= 1)
                    {
                        Direction1 = directions[0];
                        // ElementAtOrDefault gives null when every track shares one direction.
                        Direction2 = directions.ElementAtOrDefault(1);

                        // The filter reads the backing field, which the Direction1 setter has just
                        // assigned.
                        StationTracks = new ObservableCollection<HomeNearBy>
                            (stationtracks.Where(a => a.direccion == direction1));
                        
                        // For example, 3 tracks in the first direction and 2 in the second give
                        // ListHeight 195 and ListHeight2 130.
                        ListHeight = stationTracks.Count * 65;

                        StationTracks2 = new ObservableCollection<HomeNearBy>
                            (stationtracks.Where(a => a.direccion == direction2));
                        
                        ListHeight2 = stationTracks2.Count * 65;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Tracks are loaded before station details, so arrivals show first. Any exception from
        /// LoadStation ends up in the empty catch.
        /// </summary>
        private async Task ExecuteLoadStationCommand()
        {
            try
            {
                await refresh();
                await Task.Run(async () =>
                {
                    await LoadStation();
                });                
            }
            catch
            {
            }
        }

        /// <summary>
        /// IsFavorite turns true only when the store reports success; a false result or an
        /// exception leaves it unchanged.
        /// </summary>
        private async Task AddFavorite()
        {
            try
            {
                if (await DataStore.UpdateFavHistory(new FavHistory()
                {
                    StationID = StationID,
                    IsFavorite = "Y",
                    Type = "Rail",
                    Name = this.Title
                }))
                {
                    IsFavorite = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sends the same record shape as AddFavorite, with IsFavorite "Y", and clears the flag
        /// only on a true result.
        /// </summary>
        private async Task RemoveFavorite()
        {
            try
            {
                if (await DataStore.DeleteFavorite(new FavHistory()
                {
                    StationID = StationID,
                    IsFavorite = "Y",
                    Type = "Rail",
                    Name = this.Title
                }))
                {
                    IsFavorite = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds one alert string from up to three sections in fixed order: real-time parking,
        /// alerts, then facilities. Each section starts with a newline and a translated heading.
        /// </summary>
        private async Task LoadStation()
        {
            var facilityAlert = await ApiClient.GetStationFacilityAlerts(stationid);
            string parking = "";

            if (facilityAlert?.GarageParking != null)
            {
                if (!string.IsNullOrEmpty(facilityAlert.GarageParking.AvailableCount))
                {
                    // For example, AvailableCount "12" and DisabledCount "3" give the AVAILABLE
                    // text plus "12\n", followed by the DISABLED text plus "3\n".
                    parkingalert = TranslateExtension.Translate("AVAILABLE") + facilityAlert.GarageParking.AvailableCount + "\n";
                }

                if (!string.IsNullOrEmpty(facilityAlert.GarageParking.DisabledCount))
                {
                    parkingalert = parkingalert + TranslateExtension.Translate("DISABLED") + facilityAlert.GarageParking.DisabledCount + "\n";
                }

                if (!string.IsNullOrEmpty(facilityAlert.GarageParking.StrollerCount))
                {
                    parkingalert = parkingalert + TranslateExtension.Translate("STROLLER") + facilityAlert.GarageParking.StrollerCount + "\n";
                }

                // AsOf is set on its own and is not part of the Alert text.
                if (!string.IsNullOrEmpty(facilityAlert.GarageParking.TimeStampValue))
                {
                    AsOf = TranslateExtension.Translate("ASOF") + facilityAlert.GarageParking.TimeStampValue;
                }

                if (!string.IsNullOrEmpty(parkingalert))
                {
                    parking = "\n" + TranslateExtension.Translate("REALTIMEPARKING") + "\n" + parkingalert;
                }
            }

            if (facilityAlert?.Alerts != null)
            {
                string ser = "";

                // Each alert message becomes a "- " line followed by a blank line.
                foreach (var alert in facilityAlert.Alerts)
                {
                    ser = ser + "- " + alert.Message + "\n\n";
                }

                if (!string.IsNullOrEmpty(ser))
                {
                    parking = parking + "\n" + TranslateExtension.Translate("ALERTS") + "\n" + ser;
                }
            }
            if (!string.IsNullOrEmpty(facilityAlert?.MessageFacilities))
            {
                parking = parking + "\n" + TranslateExtension.Translate("FACILITIES" ) + "\n" + facilityAlert.MessageFacilities;
            }

            // Alert is assigned only when some section produced text, so an earlier message stays
            // when the new response has none.
            if (!string.IsNullOrEmpty(parking))
            {
                Alert = parking;
            }            

            // Looks up the matching station among all stored stations by id; Station keeps its
            // previous value when none matches.
            var s = (await DataStore.GetTrainStations()).Where(a => a.StationID == stationid).FirstOrDefault();
            if (s != null)
            {
                this.Station = s;
            }
            // Records a visit as a non-favorite entry, then reads the stored favorite state for
            // the same station to set IsFavorite.
            var fav = new FavHistory()
            {
                StationID = StationID,
                IsFavorite = "N",
                Type = "Rail",
                Name = this.Title
            };
            DataStore.UpdateFavHistory(fav);
            IsFavorite = await DataStore.IsFavorite(fav);
        }
    }
}
