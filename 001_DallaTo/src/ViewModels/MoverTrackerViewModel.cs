/*
 * Lists mover stations in two views: NearBy holds the five closest stations, and AllRoutes holds
 * every station sorted by name or by distance. The station list is fetched once and cached in
 * allStations. Refresh fetches it again when location is on and then reruns the load. Both sort
 * commands share one Asc flag that each call toggles, and each sets its own column's arrow icon
 * while clearing the other's. Errors are swallowed, leaving the lists as they were.
 */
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
    public class MoverTrackerViewModel : BaseViewModel
    {
        /// <summary>
        /// Cache of the fetched stations; null means not yet loaded, and only then does
        /// ExecuteLoadAllCommand fetch.
        /// </summary>
        List<MoverStation> allStations = null;
       
        ObservableCollection<MoverStation> nearby;
        ObservableCollection<MoverStation> allRoutes;
        public ObservableCollection<MoverStation> NearBy { get => nearby; set => SetProperty(ref nearby, value); }
        public ObservableCollection<MoverStation> AllRoutes { get => allRoutes; set => SetProperty(ref allRoutes, value); }
        
        bool asc = false;
        string icon, icon2;
        public bool Asc { get => asc; set => SetProperty(ref asc, value); }
        public string IconName { get => icon; set => SetProperty(ref icon, value); }
        public string IconName2 { get => icon2; set => SetProperty(ref icon2, value); }
        public Command LoadAllCommand { get; set; }
        public Command Refresh { get; set; }
        public Command SortByDistance { get; set; }
        public Command SortByName { get; set; }
        public MoverTrackerViewModel()
        {
            // Starts empty so bindings have a collection before the first load.
            AllRoutes = new ObservableCollection<MoverStation>();
            LoadAllCommand = new Command(async () => await ExecuteLoadAllCommand());
            Refresh = new Command(async () => await ExecuteRefreshNearByCommand());
            SortByDistance = new Command(async () => await ExecuteSortByDistanceCommand());
            SortByName = new Command(async () => await ExecuteSortByNameCommand());
        }
        async Task ExecuteLoadAllCommand()
        {
            // Reports progress through IsBusy2, which is separate from the IsBusy flag used by the
            // refresh and sort commands.
            IsBusy2 = true;
            try
            {
                if (allStations == null)
                {
                    allStations = await Task.Run(async () =>
                    {
                        return await DataStore.GetMoverStations();
                    });
                }

                if (allStations != null)
                {
                    // Sorting by distance here makes Take(5) below give the five nearest stations.
                    allStations = allStations.OrderBy(a => a.Distance).ToList();
                    // Setting asc to false first means the name sort toggles it to true, so a load
                    // shows AllRoutes ascending by name with the up icon; the call is not awaited,
                    // but its body contains no await, so it finishes before NearBy is set.
                    asc = false;
                    ExecuteSortByNameCommand();
                    NearBy = new ObservableCollection<MoverStation>(allStations.Take(5));
                }

            }
            catch (Exception) { }
            finally
            {
                IsBusy2 = false;
            }
        }
        async Task ExecuteRefreshNearByCommand()
        {
            // A refresh is ignored while another one is running.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                if (HasLocationOn)
                {
                    // The fresh list is stored before the load runs, because ExecuteLoadAllCommand
                    // only fetches when the cache is null and would otherwise just re-sort the old
                    // data.
                    allStations = await Task.Run(async () =>
                    {
                        return await DataStore.GetMoverStations();
                    });
                    await ExecuteLoadAllCommand();

                }
            }
            catch (Exception) { }
            finally
            {
                IsBusy = false;
            }
        }
        async Task ExecuteSortByNameCommand()
        {
            IsBusy = true;
            try
            {
               IconName2 = null;
               // Asc is shared with the distance sort: after a load leaves it true, tapping
               // distance flips it to false and sorts farthest first.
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
                  
                    AllRoutes = new ObservableCollection<MoverStation>(allStations.OrderBy(a => a.Station));

                }
                else
                {
                    AllRoutes = new ObservableCollection<MoverStation>(allStations.OrderByDescending(a => a.Station));


                }

              
            }
            catch (Exception )
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
        async Task ExecuteSortByDistanceCommand()
        {
            IsBusy = true;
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

                    // A new collection is built from allStations rather than reordering AllRoutes
                    // in place, so setting the property replaces the bound list.
                    AllRoutes = new ObservableCollection<MoverStation>(allStations.OrderBy(a => a.Distance));

                }
                else
                {
                    AllRoutes = new ObservableCollection<MoverStation>(allStations.OrderByDescending(a => a.Distance));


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
    }
}
