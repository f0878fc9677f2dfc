/*
 * Feeds two bus-route lists to the view: routes near the device's location and the full route
 * list, each with its own busy flag (IsBusy and IsBusy2). Each list is fetched once into a private
 * cache. On every load it is copied into the bound observable collection, filtered by Filter, so a
 * new Filter takes effect only on the next load. The Refresh commands first replace the cache,
 * either clearing it for nearby routes or refetching from ApiClient for all routes, and then run
 * the matching load. Exceptions in every command are caught and discarded.
 */
using DallaTo.Models;
using DallaTo.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
    public class MetrobusRoutesViewModel : BaseViewModel
    {
        /// <summary>
        /// These are the unfiltered caches, where null means not loaded yet; the bound properties
        /// below expose filtered copies of them.
        /// </summary>
        private List<NearByModel> nearby;
        private List<Route> allRoutes;
        private ObservableCollection<NearByModel> nearbyFiltered;
        private ObservableCollection<Route> allRoutesFiltered;
        private string filter;

        public ObservableCollection<NearByModel> NearBy { get => nearbyFiltered; set => SetProperty(ref nearbyFiltered, value); }
        public ObservableCollection<Route> AllRoutes { get => allRoutesFiltered; set => SetProperty(ref allRoutesFiltered, value); }
        public string Filter { get => filter; set => SetProperty(ref filter, value); }

        public Command LoadNearByCommand { get; set; }
        public Command LoadAllCommand { get; set; }
        public Command RefreshNearByCommand { get; set; }
        public Command RefreshAllCommand { get; set; }

        public MetrobusRoutesViewModel()
        {
            LoadNearByCommand = new Command(async () => await ExecuteLoadNearByCommand());
            LoadAllCommand = new Command(async () => await ExecuteLoadAllCommand());
            RefreshNearByCommand = new Command(async () => await ExecuteRefreshNearByCommand());
            RefreshAllCommand = new Command(async () => await ExecuteRefreshAllCommand());
        }

        async Task ExecuteLoadNearByCommand()
        {
            try
            {
                // With location off nothing is loaded, and the method returns with IsBusy cleared
                // by finally.
                if (HasLocationOn)
                {
                    IsBusy = true;
                    var location = await DataStore.GetLocation();
                    if (nearby == null)
                    {
                        // Task.Run moves the request off the calling thread. The location is still
                        // read on every load, even when the cache is already filled.
                        nearby = await Task.Run(async () =>
                          await ApiClient.GetNearBy(location.Latitude, location.Longitude, "Bus", await DataStore.GetApiData()));

                    }
                    if (string.IsNullOrEmpty(filter))
                    {
                        NearBy = new ObservableCollection<NearByModel>(nearby);
                    }
                    else
                    {
                        // Matching is an ordinal, case-sensitive substring test, so the filter
                        // "Ex" keeps "Express" but not "express".
                        NearBy = new ObservableCollection<NearByModel>(
                            nearby.FindAll(m => m.route_long_name.Contains(filter))
                            );
                    }

                }
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }

        }

        async Task ExecuteLoadAllCommand()
        {
            try
            {
                IsBusy2 = true;
                if (allRoutes == null)
                {
                    allRoutes = await Task.Run(async () =>
                        await DataStore.GetRoutes());
                }
                if (string.IsNullOrEmpty(filter))
                {
                    AllRoutes = new ObservableCollection<Route>();
                    foreach (var r in allRoutes)
                    {
                        AllRoutes.Add(r);
                    }
                }
                else
                {
                    // A route is kept if the filter text appears in its alias, its description or
                    // its short name.
                    AllRoutes = new ObservableCollection<Route>(
                        allRoutes.FindAll(
                            m => m.RouteAlias.Contains(filter) ||
                            m.RouteDescription.Contains(filter)
                            || m.RouteShortName.Contains(filter)
                            )
                        );
                }
                return;

            }
            catch (Exception e)
            {

            }
            finally
            {
                IsBusy2 = false;
            }
        }
        async Task ExecuteRefreshNearByCommand()
        {
            try
            {
                nearby = null;
                await ExecuteLoadNearByCommand();
            }
            catch (Exception e)
            {

            }

        }
        async Task ExecuteRefreshAllCommand()
        {
            try
            {
                int? id = null;
                // This replaces the cache with a non-null list, so the following load skips
                // DataStore.GetRoutes and only reapplies the filter.
                allRoutes = await ApiClient.GetRoutes(id, await DataStore.GetApiData());
                await ExecuteLoadAllCommand();

            }
            catch (Exception e)
            {

            }

        }
    }
}
