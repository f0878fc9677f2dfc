/*
 * Backs a single mover station screen: it fetches the station's arrivals, builds one alert text
 * from the first arrival's alerts and facility message, and tracks whether the station is a
 * favorite. LoadStationCommand starts the arrival refresh and the favorite check side by side
 * without waiting on either, so Station, StationTracks and IsFavorite may be set in any order. The
 * add and remove commands write through DataStore and change IsFavorite only when the store
 * reports success. Exceptions are swallowed, so the previous values stay in place.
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
    public class MoverStationViewModel : BaseViewModel
    {
        bool asc;
        bool isfavorite;
        string stationId;
        string time;
        int listHeight;
        public string TimeUpdated { get => time; set => SetProperty(ref time, value); }
        public int ListHeight { get => listHeight; set => SetProperty(ref listHeight, value); }
        MoverStation s;
        ObservableCollection<MoverTracker> stationTracks;
        public List<MenuModel> Menus = null;
        public MoverStation Station { get =>s; set => SetProperty(ref s, value); }
        public ObservableCollection<MoverTracker> StationTracks { get => stationTracks; set => SetProperty(ref stationTracks, value); }        
        public string StationId { get=> stationId; set => SetProperty(ref stationId, value); }
        public bool IsFavorite { get => isfavorite; set => SetProperty(ref isfavorite, value); }
        public Command LoadStationCommand { get; set; }
        public Command AddFavoriteCommand { get; set; }
        public Command RemoveFavoriteCommand { get; set; }
        public Command RefreshArrivalsCommand { get; set; }
        /// <summary>
        /// Sent as "yes" with the first arrivals request and switched to "no" once a request
        /// returns without throwing, so later refreshes of the same instance send "no".
        /// </summary>
        string track = "yes";
        /// <summary>
        /// The constructor only wraps the async methods in commands; nothing loads until
        /// LoadStationCommand is executed.
        /// </summary>
        public MoverStationViewModel(string station,string title)
        {
            StationId = station;
            ListHeight = 0;
            this.Title = title;
            LoadStationCommand = new Command(async () => await ExecuteLoadStationCommand());
            AddFavoriteCommand = new Command(async () => await AddFavorite());
            RefreshArrivalsCommand = new Command(async () => await refresh());
            RemoveFavoriteCommand = new Command(async () => await RemoveFavorite());

        }
        string alert;
        public string Alert { get => alert; set => SetProperty(ref alert, value); }
        async Task refresh() 
        {
            try
            {
                IsBusy = true;
                // The request runs on a thread-pool task, which first gets the API data from
                // DataStore and then passes it with the station id and the track flag.
                var arrivals = await Task.Run(async () =>
                {
                    return await ApiClient.GetMoverStationTracks(StationId, track, await DataStore.GetApiData());
                });
                track = "no";
                // A null response leaves the tracks, alert and update time as they were, while an
                // empty list updates only TimeUpdated.
                if (arrivals == null) return;
                TimeUpdated = TranslateExtension.Translate("UPDATED") + DateTime.Now.ToLongTimeString();
                if (arrivals.Any())
                {
                    var alert = "";
                    // Only the first arrival's Alerts and MessageFacilities are read; for example,
                    // two alerts give the ALERTS heading followed by two "- message" entries, each
                    // followed by a blank line.
                    if (arrivals[0].Alerts != null && arrivals[0].Alerts.Any())
                    {
                        alert = TranslateExtension.Translate("ALERTS") + "\n";
                        foreach (var a in arrivals[0].Alerts)
                        {
                            alert += "- " + a.Message + "\n\n";
                        }

                    }

                    if (!string.IsNullOrEmpty(arrivals[0].MessageFacilities))
                    {
                        alert += TranslateExtension.Translate("FACILITIES") + "\n" + arrivals[0].MessageFacilities + "\n\n";
                    }


                    // Alert is assigned only when some text was built, so a refresh with no alerts
                    // keeps the previous alert on screen.
                    if (!string.IsNullOrEmpty(alert))
                    {
                        Alert = alert;
                    }



                    StationTracks = new ObservableCollection<MoverTracker>(arrivals);
                    // The list is sized at 80 units per row, so 3 tracks give 240.
                    ListHeight = stationTracks.Count* 80;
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
        async Task ExecuteLoadStationCommand()
        {

            try
            {
                
               // Neither task is awaited, so this method returns at once and the try block only
               // guards starting them.
               _ = refresh();
                _ = Task.Run(async () =>
                {
                    {
                        await CheckIsfav();
                    }
                    


                });
            }
            catch
            {
            }
          
        }
        async Task AddFavorite()
        {
            try
            {
                // The station id and Type "Mover" identify the record; IsFavorite stays unchanged
                // when the store returns false or throws.
                var res = await DataStore.UpdateFavHistory(new FavHistory
                {
                    StationID = this.StationId,
                    IsFavorite = "Y",
                    Type = "Mover",
                    Name = Title
                });
                if (res) { 
                    IsFavorite = true;
                }
            }
            catch
            {
            }
        }
        async Task RemoveFavorite()
        {
            try
            {
                // Deletes with the same key fields as AddFavorite and clears IsFavorite only on
                // success.
                var res = await DataStore.DeleteFavorite(new FavHistory
                {
                    StationID = this.StationId,
                    IsFavorite = "Y",
                    Type = "Mover",
                    Name = Title
                });
                if (res)
                {
                    IsFavorite = false;
                }
            }
            catch
            {
            }

        }
        /// <summary>
        /// Runs on a background task started by ExecuteLoadStationCommand.
        /// </summary>
        async Task CheckIsfav()
        {
            var all = await DataStore.GetMoverStations();
            // Station is replaced only when the full station list contains a station with the same
            // id.
            var sta = all.Where(a => a.StationID == stationId).FirstOrDefault();
            if (sta != null)
                Station = sta;
            var s = new FavHistory
            {
                StationID = this.StationId,
                IsFavorite = "N",
                Type = "Mover",
                Name = Title
            };
            // A history record with IsFavorite "N" is written first, and IsFavorite is then read
            // back from the store for that same record.
            await DataStore.UpdateFavHistory(s);
            IsFavorite = await DataStore.IsFavorite(s);
        }
    }
}
