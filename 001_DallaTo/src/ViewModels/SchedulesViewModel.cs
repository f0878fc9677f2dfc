/*
 * Loads schedule entries for one route and exposes them as the bindable Services list. The
 * constructor stores the query and builds LoadInfoCommand, which runs GetInfo against
 * ApiClient.GetSchedules using API data from DataStore. Bus routes and trip-specific queries get
 * one list that goes straight into Services. Non-bus queries without a trip id fetch northbound
 * and southbound lists, then set Selected to Northbound; the Selected setter calls Filter, which
 * copies the matching cached list into Services.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Symbology;
using DallaTo.Helpers;
using DallaTo.Models;
using DallaTo.Services;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
    public class SchedulesViewModel : BaseViewModel
    {
        /// <summary>
        /// Cached direction lists, filled only by the non-bus path without a trip id and read by
        /// Filter whenever Selected changes.
        /// </summary>
        List<ScheduleModel> north;
        List<ScheduleModel> south;

        ObservableCollection<ScheduleModel> services;

        public ObservableCollection<ScheduleModel> Services
        {
            get { return services; }
            set { SetProperty(ref services, value); }
        }
        public string type;
        public string routeid;
        public string service;
        public string direction;
        public string stopId;
        public string selectedDirection;
        public string Selected
        {
            get { return selectedDirection; }
            // Setting the value, from the view or from GetInfo, immediately rebuilds Services from
            // the matching cached list.
            set { SetProperty(ref selectedDirection, value); Filter(); }
        }

        public string tripId;
        public string stationId2;
        public Command LoadInfoCommand;
        /// <summary>
        /// Copied onto every returned ScheduleModel as ShowArrow; it is true when no trip id was
        /// given and false for trip-specific non-bus queries.
        /// </summary>
        public bool arrow;
        /// <summary>
        /// Parameter order differs from ServicesViewModel: type comes first, then title and route
        /// id.
        /// </summary>
        public SchedulesViewModel(string type, string title, string id, string service, string direction = null, string stopid = null,string stationid2=null, string tripid = null)
        {
            Title = title;
            this.direction = direction;
            this.stopId = stopid;
            this.tripId = tripid;
            this.stationId2 = stationid2;
            this.service = service;
            this.routeid = id;
            this.type = type;
            LoadInfoCommand = new Command(async () => await GetInfo());

        }

        async Task Filter()
        {
            // Any other value, or a direction whose list is still null, leaves Services as it was;
            // selecting Southbound before GetInfo has run changes nothing.
            if (Selected == "Northbound" && north != null)
            {
                Services = new ObservableCollection<ScheduleModel>(north);
            }
            if (Selected == "Southbound" && south != null)
            {
                Services = new ObservableCollection<ScheduleModel>(south);
            }
        }





        async Task GetInfo()
        {
            try
            {
                IsBusy = true;

                if (type == "Bus")
                {
                    if (string.IsNullOrEmpty(tripId))
                    {
                        arrow = true;
                    }
                    // The whole request, including reading the API data, runs on a thread-pool
                    // task; a null or empty result falls through and leaves Services unchanged.
                    var result = await Task.Run(async () => await ApiClient.GetSchedules(type, routeid, service, direction, await DataStore.GetApiData(), stopId, stationId2, tripId));
                    if (result != null && result.Any())
                    {
                        foreach(ScheduleModel s in result)
                        {
                        	s.ShowArrow = arrow;
                        }
                        Services = new ObservableCollection<ScheduleModel>(result);
                        return;
                    }

                }
                else
                {
                    if (string.IsNullOrEmpty(tripId))
                    {
                        arrow = true;


                        // Both directions are requested one after the other, each with its own
                        // DataStore.GetApiData call, and the arrow flag is stamped on every entry
                        // before the task completes.
                        await Task.Run(async () => { north = await ApiClient.GetSchedules(type, routeid, service , "Northbound", await DataStore.GetApiData(), stopId, stationId2, tripId); south = await ApiClient.GetSchedules(type, routeid, service, "Southbound", await DataStore.GetApiData(), stopId, stationId2, tripId);
                        if (north != null) 
                        {
                            foreach(ScheduleModel s in north)
                            {
                                s.ShowArrow = arrow;
                            }
                        }
                        if (south != null) 
                        {
                            foreach (ScheduleModel s in south)
                            {
                                s.ShowArrow = arrow;
                            }
                        }
                        });
                        if (north != null)
                        {
                            // Assigning Selected rather than Services lets the setter run Filter,
                            // so the northbound list becomes visible; if north is null, Services
                            // keeps its previous content.
                            Selected = "Northbound";
                            return;
                        }
                    }
                    else
                    {
                        arrow = false;
                        var result = await ApiClient.GetSchedules(type, routeid, service, direction, await DataStore.GetApiData(), stopId, stationId2, tripId);
                        if (result != null)
                        {
                            foreach (ScheduleModel s in result)
                            {
                                s.ShowArrow = arrow;
                            }
                            Services = new ObservableCollection<ScheduleModel>(result);
                        }
                    }
                }
                
            }
            catch (Exception e)
            {
                // ignored
            }
            finally
            {
                // Exceptions are swallowed above, so this reset is what stops a failed load from
                // leaving the busy indicator on.
                IsBusy = false;
            }

        }


    }
}
