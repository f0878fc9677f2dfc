/*
 * Loads the train station list once, caches it, and exposes two bindable views of it: the five
 * closest stations and a full list sorted by name or by distance. When built with a direction and
 * a starting station, the cached list is cut down to the stations that come after the start in
 * that direction, so the same view model also serves destination picking. Both sort commands flip
 * one shared Asc flag and set an arrow on their own icon property while clearing the other one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DallaTo.Models;
using DallaTo.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
    public class RailTrackerViewModel : BaseViewModel
    {
        /// <summary>
        /// Cached station list shared by the load and both sorts; null means the next load fetches
        /// it again, and in destination mode it holds only the stations after the start.
        /// </summary>
        private List<TrainStation> allStations;
        private ObservableCollection<TrainStation> nearby;
        private ObservableCollection<TrainStation> allRoutes;
        /// <summary>
        /// Shared by both sort commands, so changing the sort key also flips the order: with names
        /// ascending (true), tapping distance makes it false and sorts by distance descending.
        /// </summary>
        private bool asc;
        private string icon;
        private string icon2;
        private string direction;
        private string fromStation;
        private int order;
        private bool isdest;
        public ObservableCollection<TrainStation> NearBy
        {
            get => nearby;
            set
            {
                SetProperty(ref nearby, value);
            }
        }
        public ObservableCollection<TrainStation> AllRoutes
        {
            get => allRoutes;
            set
            {
                SetProperty(ref allRoutes, value);
            }
        }

        public bool Asc
        {
            get { return asc; }
            set { SetProperty(ref asc, value); }

        }

        public string IconName
        {
            get { return icon; }
            set { SetProperty(ref icon, value); }

        }

        public string IconName2
        {
            get { return icon2; }
            set { SetProperty(ref icon2, value); }

        }

        public Command LoadAllCommand
        {
            get; set;
        }

        public Command RefreshNearByCommand
        {
            get; set;
        }
        public Command RefreshAllCommand => LoadAllCommand;

        public Command SortByDistance
        {
            get; set;
        }

        public Command SortByName
        {
            get; set;
        }
        public bool IsDestination
        {
            get => isdest;
            set
            {
                SetProperty(ref isdest, value);
            }
        }
        public RailTrackerViewModel(string dir = null, int order = 0, string fromStation = null)
        {
            this.fromStation = fromStation;
            // Destination mode is on whenever a starting station id is given, even if no direction
            // is given.
            IsDestination = !string.IsNullOrEmpty(fromStation);
            direction = dir;
            this.order = order;
            LoadAllCommand = new Command(async () => await ExecuteLoadAllCommand());
            RefreshNearByCommand = new Command(async () => await ExecuteRefreshNearByCommand());
            SortByDistance = new Command(async () => await ExecuteSortByDistanceCommand());
            SortByName = new Command(async () => await ExecuteSortByNameCommand());
        }

        /// <summary>
        /// Fetches only when allStations is null, then takes the five nearest as NearBy and
        /// rebuilds AllRoutes sorted by name ascending; IsBusy2 is used here, so the refresh
        /// spinner bound to IsBusy is kept separate.
        /// </summary>
        private async Task ExecuteLoadAllCommand()
        {
            IsBusy2 = true;
            try
            {
                if (allStations == null)
                {
                    // Runs on the thread pool; the assigned list is kept as the cache for later
                    // sorts.
                    allStations = await Task.Run(async () => await DataStore.GetTrainStations());
                    // Filtering happens only on a fresh fetch, so cached loads reuse the already
                    // cut-down list.
                    if(!string.IsNullOrEmpty(direction) && !string.IsNullOrEmpty(fromStation))
                    {
                        TrainStation currentStation = allStations.Where(a => a.StationID == fromStation).FirstOrDefault();
                        Title = "From " + currentStation.Station + " To ";
                        // Any direction other than "northbound" (case-insensitive) uses the
                        // southbound order: if the start has NB_OrderNum 3, northbound keeps
                        // stations numbered 4 and up.
                        if (direction.ToLower() == "northbound")
                        {
                            allStations = allStations.Where(a => a.NB_OrderNum > currentStation.NB_OrderNum).ToList();
                        }
                        else
                        {
                            allStations = allStations.Where(a => a.SB_OrderNum > currentStation.SB_OrderNum).ToList();
                        }
                    }
                }
                if (allStations != null)
                {
                    // Ordering the cache by distance first makes Take(5) yield the five closest,
                    // or all of them if there are fewer.
                    allStations = allStations.OrderBy(a => a.Distance).ToList();
                    NearBy = new ObservableCollection<TrainStation>(allStations.Take(5));

                }
                // Setting the field to false before the name sort, which flips it, makes each load
                // end with names ascending and the up icon.
                asc = false;
                ExecuteSortByNameCommand();

            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy2 = false; 
            }

        }

        /// <summary>
        /// Reloads only when location is on, by clearing the cache so that ExecuteLoadAllCommand
        /// fetches again with new distances; with location off, nothing changes.
        /// </summary>
        private async Task ExecuteRefreshNearByCommand()
        {
            IsBusy = true;
            try
            {
                if (HasLocationOn)
                {
                    allStations = null;
                    await ExecuteLoadAllCommand();
                }


            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteSortByNameCommand()
        {
            IsBusy = true;
            try
            {
                IconName2 = null;
                // The toggle comes before the icon and the sort, so the first tap after a load
                // switches to descending.
                Asc = !Asc;
                if (asc)
                {
                    IconName = "icon_sortup.png";
                }
                else
                {
                    IconName = "icon_sortdown.png";
                }

                if (asc)
                {

                    AllRoutes = new ObservableCollection<TrainStation>(allStations.OrderBy(a => a.Station));

                }
                else
                {
                    AllRoutes = new ObservableCollection<TrainStation>(allStations.OrderByDescending(a => a.Station));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Mirror of the name sort: it clears the name icon, flips Asc and reorders the cached list
        /// by Distance, without setting IsBusy.
        /// </summary>
        private async Task ExecuteSortByDistanceCommand()
        {

            try
            {
                IconName = null;
                Asc = !Asc;
                if (asc)
                {
                    IconName2 = "icon_sortup.png";
                }
                else
                {
                    IconName2 = "icon_sortdown.png";
                }

                if (asc)
                {

                    AllRoutes = new ObservableCollection<TrainStation>(allStations.OrderBy(a => a.Distance));

                }
                else
                {
                    AllRoutes = new ObservableCollection<TrainStation>(allStations.OrderByDescending(a => a.Distance));
                }
            }
            catch (Exception)
            {
            }
        }


    }
}
