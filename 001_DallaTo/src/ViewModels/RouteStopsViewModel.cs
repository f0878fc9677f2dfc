/*
 * Loads the stops of one bus route and shows one direction at a time, sorted by distance or by
 * stop sequence in either order. In the default mode, the first load builds a direction menu, puts
 * it into a frame passed in by the page, colors every stop with the route color and shows the
 * first direction by sequence; after that, DirectionIndex selects which entry of RouteDirections
 * the loads filter on. When built with a scheduled direction and a sequence, it instead keeps only
 * the stops after that sequence in that direction and records the starting stop's name. The two
 * sort commands share one Asc flag, and each clears the other's icon.
 */
using DallaTo.CustomComponents;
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
    public class RouteStopsViewModel : BaseViewModel
    {
        private ObservableCollection<BusStop> filteredStops;
        private bool asc;
        /// <summary>
        /// Route whose stops are requested from DataStore.GetStops.
        /// </summary>
        private int routeId;
        /// <summary>
        /// Index into RouteDirections, used only when no scheduled direction was given; it is set
        /// to 0 after the menu is built.
        /// </summary>
        private int directionIndex;
        /// <summary>
        /// Full stop list from the last load; in scheduled mode it holds only the stops after the
        /// starting sequence.
        /// </summary>
        private List<BusStop> allStops;

        public ObservableCollection<BusStop> Stops
        {
            get => filteredStops;
            set
            {
                SetProperty(ref filteredStops, value);
            }
        }
        public List<MenuModel> Menus;

        public bool Asc
        {
            get { return asc; }
            set { SetProperty(ref asc, value); }

        }
        private string filter;
        private string direction;
        private string icon;
        private string icon2;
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
        private ObservableCollection<RouteDirection> routeDirections;
        private string color;
        /// <summary>
        /// Scheduled direction from the constructor; when non-empty, it replaces the
        /// RouteDirections lookup in every filter.
        /// </summary>
        private string scheddirection;
        /// <summary>
        /// Frame supplied by the page; the default-mode load replaces its content with the
        /// direction menu.
        /// </summary>
        private Frame f;

        public string Filter
        {
            get => filter;
            set { SetProperty(ref filter, value); }
        }

        public int DirectionIndex
        {
            get => directionIndex;
            set { SetProperty(ref directionIndex, value); }
        }

        public int RouteId
        {
            get => routeId;
            set { SetProperty(ref routeId, value); }
        }



        public ObservableCollection<RouteDirection> RouteDirections
        {
            get => routeDirections;
            set
            {
                SetProperty(ref routeDirections, value);
            }
        }


        public Command LoadStopsCommand
        {
            get; set;
        }
        public Command LoadAllDirectionsCommand
        {
            get; set;
        }

        public Command SortCommand
        {
            get; set;
        }

        public Command SortBySequenceCommand
        {
            get; set;
        }

        public string Color
        {
            get => color;
            set { SetProperty(ref color, value); }
        }
        /// <summary>
        /// Starting stop sequence for scheduled mode; stops with a greater Sequence are kept.
        /// </summary>
        public int sequence;

        public RouteStopsViewModel(int route, string title,
                                string color, Frame FilterMenuFrame,
                                string dir = null, int seq = 0)
        {
            sequence = seq;
            f = FilterMenuFrame;
            scheddirection = dir;
            Color = color;
            RouteId = route;
            Title = title;
            // Starts ascending with the distance icon shown, so the first sort tap switches to
            // descending.
            Asc = true;
            IconName = "icon_sortup.png";
            LoadStopsCommand = new Command(async () => await ExecuteLoadByDirectionCommand());
            LoadAllDirectionsCommand = new Command(async () => await ExecuteLoadAllDirectionsCommand());
            SortCommand = new Command(async () => await ExecuteSortCommand());
            SortBySequenceCommand = new Command(async () => await ExecuteSortSequenceCommand());

        }

        /// <summary>
        /// Name of the stop whose Sequence equals the starting sequence in scheduled mode; it stays
        /// null if no stop matches.
        /// </summary>
        public string stop1Name;

        private async Task ExecuteLoadAllDirectionsCommand()
        {

            try {
                IsBusy = true;
                bool sortd = false;
                // Awaited before the stops are fetched; its result is not used here.
                await DataStore.GetLocation();
                allStops = await Task.Run(async () => await DataStore.GetStops(routeId));
                if (!string.IsNullOrEmpty(scheddirection))
                {
                    // Looks up the starting stop before the list is cut down, because the filter
                    // below drops it.
                    var fromStop = allStops.Where(a => a.Direction == scheddirection && a.Sequence == sequence).FirstOrDefault();
                    if (fromStop != null)
                    {
                        stop1Name = fromStop.StopName;
                    }
                    // With sequence 4 this keeps stops 5, 6 and so on of the scheduled direction,
                    // listed by sequence.
                    allStops = allStops.Where(a => a.Direction == scheddirection && a.Sequence > sequence).ToList();
                    Stops = new ObservableCollection<BusStop>(
                    allStops.Where(a => a.Direction == scheddirection).OrderBy(a => a.Sequence));
                }
                else
                {
                    if (allStops != null && allStops.Count > 0)
                    {
                        // Distinct directions in the order they first appear in the stop list.
                        var alldirs = allStops.GroupBy(a => a.Direction)
                                      .Select(a => a.Key);
                        Menus = new List<MenuModel>();
                        foreach (var menu in alldirs)
                        {
                            // Unknown direction names keep the westbound icon.
                            var icon = "icon_westbound.png";
                            switch (menu)
                            {
                                case "Loop":
                                    icon = "icon_refresh.png";
                                    break;
                                case "Southbound":
                                    icon = "icon_southbound.png";
                                    break;
                                case "Northbound":
                                    icon = "icon_northbound.png";
                                    break;
                                case "Eastbound":
                                    icon = "icon_eastbound.png";
                                    break;
                                case "Westbound":
                                    // If any direction is Westbound, the whole menu is later
                                    // ordered by translated text, descending.
                                    sortd = true;
                                    icon = "icon_westbound.png";
                                    break;
                                default: break;
                            }
                            Menus.Add(new MenuModel
                            {
                                IconName = icon,
                                Menu = menu,
                                MenuText = menu.ToUpper().Translate()
                            });
                        }

                        if (Menus != null)
                        {
                            // Untranslated, Eastbound and Westbound would become WESTBOUND then
                            // EASTBOUND; without a Westbound entry, the first-seen order is kept.
                            var mens = sortd ? Menus.OrderByDescending(a => a.MenuText).ToList() : Menus;

                            FilterMenu fm = new FilterMenu(mens);
                            // RouteDirections is built from the same ordered list that is passed
                            // to FilterMenu, so DirectionIndex counts positions in that order.
                            var menus = mens.GroupBy(a => a.Menu)
                                      .Select(a => a.Key);
                            RouteDirections = new ObservableCollection<RouteDirection>();
                            foreach (var item in menus)
                            {
                                RouteDirections.Add(new RouteDirection
                                {
                                    Direction = item
                                });
                            }

                            f.Content = fm;
                        }



                        foreach (var s in allStops)
                        {

                            // Only the default-mode path stamps the route color on each stop.
                            s.Color = color;

                        }
                        DirectionIndex = 0;
                        // Shows the first direction sorted by sequence, ascending unless Asc was
                        // toggled before this load.
                        await ExecuteLoadByStopCommand();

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
        /// Filters the cached stops to the chosen direction and orders them by Distance according
        /// to Asc; it needs a prior load to fill allStops (and RouteDirections in default mode),
        /// otherwise the catch leaves Stops unchanged.
        /// </summary>
        private async Task ExecuteLoadByDirectionCommand()
        {
            IsBusy = true;
            try
            {

                if (asc)
                {
                    Stops = new ObservableCollection<BusStop>(
                    allStops.Where(a => a.Direction == (string.IsNullOrEmpty(scheddirection) ? RouteDirections[directionIndex].Direction : scheddirection)).OrderBy(a => a.Distance));
                }
                else
                {
                    Stops = new ObservableCollection<BusStop>(
                    allStops.Where(a => a.Direction == (string.IsNullOrEmpty(scheddirection) ? RouteDirections[directionIndex].Direction : scheddirection)).OrderByDescending(a => a.Distance));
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
        /// Same filter as the distance load, but ordered by stop Sequence; used after the initial
        /// load and by the sequence sort.
        /// </summary>
        private async Task ExecuteLoadByStopCommand()
        {
            IsBusy = true;
            try
            {

                if (asc)
                {
                    Stops = new ObservableCollection<BusStop>(
                    allStops.Where(a => a.Direction == (string.IsNullOrEmpty(scheddirection) ? RouteDirections[directionIndex].Direction : scheddirection)).OrderBy(a => a.Sequence));
                }
                else
                {
                    Stops = new ObservableCollection<BusStop>(
                    allStops.Where(a => a.Direction == (string.IsNullOrEmpty(scheddirection) ? RouteDirections[directionIndex].Direction : scheddirection)).OrderByDescending(a => a.Sequence));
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
        /// Clears the sequence icon, flips the shared Asc, sets the distance icon to match, then
        /// reloads by distance.
        /// </summary>
        private async Task ExecuteSortCommand()
        {
            try
            {
                IconName2 = null;
                Asc = !Asc;
                if (asc)
                {
                    IconName = "icon_sortup.png";
                }
                else
                {
                    IconName = "icon_sortdown.png";
                }
                await ExecuteLoadByDirectionCommand();
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Clears the distance icon, flips the shared Asc, sets the sequence icon to match, then
        /// reloads by sequence; coming from an ascending distance sort, this gives descending
        /// sequence.
        /// </summary>
        private async Task ExecuteSortSequenceCommand()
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
                await ExecuteLoadByStopCommand();
            }
            catch (Exception)
            {
            }

        }

    }
}
