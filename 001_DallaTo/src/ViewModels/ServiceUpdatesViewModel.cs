/*
 * Loads service alerts once and splits them into bus, rail and mover lists, each including
 * Universal alerts, for a tabbed view. LoadListsCommand reuses the cached allServiceUpdates when
 * present, while RefreshCommand first reloads them with GetServiceUpdates(true) and then runs the
 * same splitting. When a route is passed to the constructor, only the bus list is narrowed to that
 * route id. After each load ShowTab sets NoData from whichever list the current tab index selects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using DallaTo.Models;
using DallaTo.Services;
using DallaTo.Helpers;
using Xamarin.Essentials;

namespace DallaTo.ViewModels
{
    public class ServiceUpdatesViewModel : BaseViewModel
    {
        bool nodata;
        public bool NoData
        {
            get { return nodata; }
            set { SetProperty(ref nodata, value); }
        }
        public int servicetab;

        bool isUpdateVisible;

        ObservableCollection<ServiceUpdateModel> busAlerts;

        public ObservableCollection<ServiceUpdateModel> BusAlerts
        {
            get { return busAlerts; }
            set { SetProperty(ref busAlerts, value); }
        }

        ObservableCollection<ServiceUpdateModel> railAlerts;

        public ObservableCollection<ServiceUpdateModel> RailAlerts
        {
            get { return railAlerts; }
            set { SetProperty(ref railAlerts, value); }
        }

        ObservableCollection<ServiceUpdateModel> moverAlerts;

        public ObservableCollection<ServiceUpdateModel> MoverAlerts
        {
            get { return moverAlerts; }
            set { SetProperty(ref moverAlerts, value); }
        }

        string alert;


        /// <summary>
        /// Shared cache of every alert; it is null until the first load, and LoadLists fetches only
        /// while it is still null.
        /// </summary>
        List<ServiceUpdateModel> allServiceUpdates;

        public Command LoadListsCommand;

        public Command RefreshCommand { get; set; }


        public bool IsUpdateVisible
        {
            get { return isUpdateVisible; }
            set { SetProperty(ref isUpdateVisible, value); }
        }
        string route;
        string routetext;
        public String ServiceUpdateText
        {
            get { return alert; }
            set { SetProperty(ref alert, value); }
        }

        public String RouteText
        {
            get { return routetext; }
            set { SetProperty(ref routetext, value); }
        }


        /// <summary>
        /// Index of the visible tab, set from outside: 0 bus, 1 rail, 2 mover; NoData only follows
        /// a new value once ShowTab runs.
        /// </summary>
        public int tab;

        public ServiceUpdatesViewModel(string route = null)
        {
            NoData = false;

            if (route != null)
            {
                this.route = route;
                // RouteText is set only when a route is given; otherwise it stays null.
                RouteText = TranslateExtension.Translate("ROUTE") + " " + route;
            }
            IsUpdateVisible = false;
            servicetab = 0;
            LoadListsCommand = new Command(async () => await LoadLists());
            RefreshCommand = new Command(async () => await Refresh());
        }

        async Task<bool> Refresh()
        {
            try
            {
                IsBusy = true;
                // The cache is replaced before LoadLists runs, so LoadLists sees a non-null cache
                // and skips its own fetch.
                allServiceUpdates = (await DataStore.GetServiceUpdates(true)).ToList();

                await LoadLists();
            }
            catch
            {

            }
            // Reached after success or a swallowed error alike, so the busy flag clears in both
            // cases.
            IsBusy = false;
            return false;
        }
        public void ShowTab()
        {
            try
            {
                NoData = false;
                // A null or empty list for the selected tab raises NoData; a tab value outside 0
                // to 2 leaves NoData false.
                if (tab == 0)
                {
                    if (BusAlerts == null || BusAlerts.Count == 0)
                    {
                        NoData = true;
                    }
                }
                if (tab == 1)
                {
                    if (RailAlerts == null || RailAlerts.Count == 0)
                    {
                        NoData = true;
                    }
                }
                if (tab == 2)
                {
                    if (MoverAlerts == null || MoverAlerts.Count == 0)
                    {
                        NoData = true;
                    }
                }
            }
            catch
            {

            }

        }

        async Task<bool> LoadLists()
        {
            try
            {
                IsBusy = true;
                if (allServiceUpdates == null)
                {
                    allServiceUpdates = (await DataStore.GetServiceUpdates(false)).ToList();
                }

                if (allServiceUpdates != null)
                {

                    foreach (ServiceUpdateModel sv in allServiceUpdates)
                    {
                        // Each alert gets a fresh HtmlWebViewSource on every load: its
                        // ServiceUpdate markup followed by a style block that sets the body
                        // background, text color and font.
                        sv.Html = new HtmlWebViewSource()
                        {
                            Html = sv.ServiceUpdate + "<style>body { background-color:#20262b;color:white;font-family:Arial } </style>"

                        };
                    }

                    if (route == null)
                    {
                        // Descending order on ServiceUpdateType puts Universal before Metromover,
                        // Metrorail or Metrobus, since U sorts after M; within each type, alerts
                        // are ordered by InEffect descending.
                        MoverAlerts = new ObservableCollection<ServiceUpdateModel>(
                           allServiceUpdates.Where(a => a.ServiceUpdateType == "Metromover" || a.ServiceUpdateType == "Universal").OrderByDescending(a => a.ServiceUpdateType).ThenByDescending(a => a.InEffect)
                           );
                        RailAlerts = new ObservableCollection<ServiceUpdateModel>(
                           allServiceUpdates.Where(a => a.ServiceUpdateType == "Metrorail" || a.ServiceUpdateType == "Universal").OrderByDescending(a => a.ServiceUpdateType).ThenByDescending(a => a.InEffect)
                           );
                        BusAlerts = new ObservableCollection<ServiceUpdateModel>(
                           allServiceUpdates.Where(a => a.ServiceUpdateType == "Metrobus" || a.ServiceUpdateType == "Universal").OrderByDescending(a => a.ServiceUpdateType).ThenByDescending(a => a.InEffect)
                           );
                    }
                    else
                    {

                        MoverAlerts = new ObservableCollection<ServiceUpdateModel>(
                           allServiceUpdates.Where(a => a.ServiceUpdateType == "Metromover" || a.ServiceUpdateType == "Universal").OrderByDescending(a => a.ServiceUpdateType).ThenByDescending(a => a.InEffect)
                           );
                        RailAlerts = new ObservableCollection<ServiceUpdateModel>(
                           allServiceUpdates.Where(a => a.ServiceUpdateType == "Metrorail" || a.ServiceUpdateType == "Universal").OrderByDescending(a => a.ServiceUpdateType).ThenByDescending(a => a.InEffect)
                           );
                        // Only this list uses the route: an alert, Universal ones included, is
                        // kept only when its ServiceUpdateTypeID equals the route text.
                        BusAlerts = new ObservableCollection<ServiceUpdateModel>(
                           allServiceUpdates.Where(a => (a.ServiceUpdateType == "Metrobus" || a.ServiceUpdateType == "Universal") && a.ServiceUpdateTypeID == route).OrderByDescending(a => a.ServiceUpdateType).ThenByDescending(a => a.InEffect)
                           );
                    }
                    // The success path returns true; a null cache or an exception reaches the
                    // shared tail below, which still updates NoData and clears IsBusy before
                    // returning false.
                    ShowTab();
                    IsBusy = false;
                    return true;
                }


            }
            catch
            {

            }
            ShowTab();
            IsBusy = false;
            return false;
        }

    }


}
