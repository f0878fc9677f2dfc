/*
 * Shows one transit route on an ArcGIS MapView: it resolves the route id, fetches vehicle
 * positions, route shapes and stops, and draws them on four graphics overlays. Setting Type or
 * running LoadRoute calls ExecuteLoadRoute, which loads the data and starts positionsHelper, a
 * loop that refetches positions every `frequency` milliseconds while CanContinue is true. Map taps
 * set SelectedBus or SelectedStop by index. Those setters show a callout or stop details, redraw
 * the route and load arrival times. Bus and stop indexes only line up with overlay graphics
 * because each overlay is filled in the same order as allpositions and stops.
 */
using DallaTo.Models;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Xamarin.Forms;
using Esri.ArcGISRuntime.Data;
using DallaTo.Services;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using DallaTo.Helpers;

namespace DallaTo.ViewModels
{
    public class BusRouteMapViewModel : BaseViewModel
    {
        /// <summary>
        /// Numeric route id passed to every API call; stays 0 until the constructor, srouteId or
        /// the nearby lookup supplies one.
        /// </summary>
        int routeId = 0;
        /// <summary>
        /// String form of the route id; ExecuteLoadRoute turns it into routeId with int.Parse, so a
        /// non-numeric value throws into that method's outer catch.
        /// </summary>
        string srouteId = null;
        string time = null;
        MapView map;
        bool uselocation = false;
        bool showtracker = false;
        ObservableCollection<BusTracker> bustracks = null;
        string type = null;
        bool showCarousel = false;
        public bool ShowTracker
        {
            get { return showtracker; }
            set { SetProperty(ref showtracker, value); }
        }

        public ObservableCollection<BusTracker> BusTimes
        {
            get { return bustracks; }
            set { SetProperty(ref bustracks, value); }
        }

        public string TimeUpdated
        {
            get { return time; }
            set { SetProperty(ref time, value); }
        }

        public int RouteId
        {
            get { return routeId; }
            set
            {
                SetProperty(ref routeId, value);
            }
        }

        public string Type
        {
            get { return type; }
            // Every assignment reloads the whole route; ExecuteLoadRoute is not awaited, so the
            // setter returns before loading finishes.
            set { SetProperty(ref type, value); ExecuteLoadRoute(); }
        }

        public bool ShowCarousels
        {
            get { return showCarousel; }
            set { SetProperty(ref showCarousel, value); }
        }

        /// <summary>
        /// Positions drawn by the most recent refresh pass, after any direction filter.
        /// </summary>
        public ObservableCollection<BusPosition> Positions { get { return positions; } set { SetProperty(ref positions, value); } }
        /// <summary>
        /// Same order as busesOverlay.Graphics, which lets SelectedBus use one index for both the
        /// data and its graphic.
        /// </summary>
        public List<BusPosition> allpositions;
        ObservableCollection<BusPosition> positions = null;
        /// <summary>
        /// Shape points for every shape of the route; QueryRoute narrows them by shapeId.
        /// </summary>
        List<ShapeModel> allshapes = null;
        int selectedDirection = 0;
        int selectedStop = 0;
        int selectedBus = 0;
        int listheight = 0;
        BusStop stop = null;
        string stopname = null;
        string stopidpopup = null;
        string stopdir = null;
        /// <summary>
        /// Taken from the selected bus; null or empty makes QueryRoute draw every shape.
        /// </summary>
        string shapeId = null;
        bool nodata = false;

        private GraphicsOverlay busesOverlay;
        private GraphicsOverlay routeOverlay;
        private GraphicsOverlay stopsOverlay;
        private GraphicsOverlay myPositionOverlay;

        /// <summary>
        /// Stops actually drawn, possibly filtered by direction; their order matches
        /// stopsOverlay.Graphics.
        /// </summary>
        List<BusStop> stops;
        List<BusStop> allstops = null;
        string color = null;
        /// <summary>
        /// When true, the direction filter is ignored for both buses and stops.
        /// </summary>
        bool showAll;
        string busname = null;
        /// <summary>
        /// Stop to preselect after loading; only values above 0 are used.
        /// </summary>
        int stopid= -1;
        /// <summary>
        /// Compared with BusPosition.ServiceDirection and BusStop.Direction when filtering.
        /// </summary>
        string direction = null;

        public int SelectedBus
        {
            get {
                return selectedBus;
            }
            set
            {
                SetProperty(ref selectedBus, value);
                try
                {
                    // Index -1 (used to clear the selection) and out-of-range values skip all
                    // selection work.
                    if (selectedBus >= 0 && allpositions != null && selectedBus < allpositions.Count)
                    {
                        ShowTracker = false;
                        BusPosition p = allpositions[selectedBus];
                        // color and shapeId must be set before QueryRoute, which reads them to
                        // draw only this bus's shape in its route color.
                        showCalloutForBus(p);
                        color = p.RouteColor;
                        shapeId = p.ShapeId;
                        QueryRoute();
                        // Centers on the bus only when no stop is selected. QueryRoute, started
                        // without awaiting, also fits the view to the shape's extent.
                        if (selectedStop < 0)
                        {
                            SetViewPoint(p.Latitude, p.Longitude);
                        }

                        busesOverlay.ClearSelection();
                        // Relies on busesOverlay holding one graphic per allpositions entry in the
                        // same order; a shorter overlay throws here and the catch ignores it.
                        busesOverlay.SelectGraphics(new List<Graphic> { busesOverlay.Graphics[selectedBus] });
                    }
                }
                catch
                {

                }
            }
        }

        public string StopName {
            get
            {
                return stopname;
            }
            set
            {
                SetProperty(ref stopname, value);
            }
        }

        public string StopID
        {
            get
            {
                return stopidpopup;
            }
            set
            {
                SetProperty(ref stopidpopup, value);
            }
        }

        public string StopDirection
        {
            get
            {
                return stopdir;
            }
            set
            {
                SetProperty(ref stopdir, value);
            }
        }

        public int SelectedStop { get {
                return selectedStop;
            } 
            set {
                SetProperty(ref selectedStop, value);
                try
                {
                    // Out-of-range values, including -1, leave the stop details and highlight
                    // unchanged.
                    if (selectedStop >= 0 && stops != null && selectedStop < stops.Count)
                    {
                        stop = stops[selectedStop];
                        StopName = stop.StopName;
                        StopDirection = stop.Direction;
                        // For example, StopID 1234 becomes "(Bus Stop #1234)".
                        StopID = "(Bus Stop #" + stop.StopID + ")";
                        SetViewPoint(stop.Latitude, stop.Longitude);
                        // Showing the tracker also makes each positionsHelper pass refresh the
                        // arrival times for this stop.
                        ShowTracker = true;
                        // Not awaited; the selection highlight below is applied while the times
                        // are still loading.
                        LoadBusTimes();
                        stopsOverlay.ClearSelection();
                        stopsOverlay.SelectGraphics(new List<Graphic> { stopsOverlay.Graphics[selectedStop] });
                    }
                }
                catch
                {

                }
            } 
        }

        public int ListHeight
        {
            get
            {
                return listheight;
            }
            set
            {
                // Set by LoadBusTimes to 43 per arrival row.
                SetProperty(ref listheight, value);
            }
        }

        public Command LoadRoute { get; set; }

        public bool NoData
        {
            get { return nodata; }
            set { SetProperty(ref nodata, value); }
        }

        /// <summary>
        /// Milliseconds between position refreshes; init replaces the 10000 default with the
        /// LocationFrequency setting.
        /// </summary>
        int frequency = 10000;

        /// <summary>
        /// Selections start at -1, meaning none. The route itself is not loaded here; that happens
        /// when Type is set or LoadRoute runs.
        /// </summary>
        public BusRouteMapViewModel(int route, string routeIdstr, MapView map, bool focusOnLocation, string type, bool showcarousels, int stopid, string direction = null, string busname = null,bool showAll=false)
        {
            this.showAll = showAll;
            this.busname = busname;
            this.stopid = stopid;
            this.direction = direction;
            CanContinue = true;
            ShowCarousels = showcarousels;
            selectedStop = -1;
            selectedBus = -1;
            selectedDirection = -1;
            // Not awaited, so the constructor returns before the map and overlays exist.
            init(route,routeIdstr, map, focusOnLocation, type);
        }

        private async Task init(int route,string routeIdstr, MapView map, bool focusOnLocation,string t)
        {
            try
            {
                // Writes the field rather than the Type property, so no reload starts during
                // setup.
                type = t;
                srouteId = routeIdstr;

                Positions = new ObservableCollection<BusPosition>();
                RouteId = route;
                uselocation = focusOnLocation;
                // allpositions is still null here, so the setter's guard skips everything except
                // storing 0.
                SelectedBus = 0;
                this.map = map;
                Esri.ArcGISRuntime.Mapping.Map myMap = new Esri.ArcGISRuntime.Mapping.Map(Basemap.CreateLightGrayCanvasVector());
                busesOverlay = new GraphicsOverlay();
                routeOverlay = new GraphicsOverlay();
                stopsOverlay = new GraphicsOverlay();
                myPositionOverlay = new GraphicsOverlay();

                // Overlays draw in the order added, so buses sit on top, then the device position,
                // then stops, then the route line.
                this.map.GraphicsOverlays.Add(routeOverlay);
                this.map.GraphicsOverlays.Add(stopsOverlay);
                this.map.GraphicsOverlays.Add(myPositionOverlay);
                this.map.GraphicsOverlays.Add(busesOverlay);

                // Web Mercator start view at a very small scale, shown until a route or location
                // moves the view.
                MapPoint center = new MapPoint(-11000000, 5000000, SpatialReferences.WebMercator);
                myMap.InitialViewpoint = new Viewpoint(center, 100000000);
                map.Map = myMap;

                this.map.GeoViewTapped += MyMapView_GeoViewTapped;

                // LoadRoute stays null until setup reaches this line.
                LoadRoute = new Command(async () => await ExecuteLoadRoute());

                AdditionalInfo info = await DataStore.GetAdditionalInfo("LocationFrequency");
                // The setting is in seconds, for example "15" gives 15000 ms; a missing or
                // non-numeric value throws into the catch and keeps 10000.
                frequency = int.Parse(info.InfoContent)*1000;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Age is local time minus LocationUpdated. 90 s shows "(90 s ago)", while 150 s becomes
        /// 150 / 60 = 2 by integer division and shows "(2 min ago)".
        /// </summary>
        private void showCalloutForBus(BusPosition p)
        {
            try
            {
                map.DismissCallout();
                int sec = (int)DateTime.Now.Subtract(p.LocationUpdated).TotalSeconds;
                string time = " (" + sec.ToString() + " s ago)";

                if (sec >= 120)
                {
                    int min = sec / 60;
                    time = " (" + min.ToString() + " min ago)";
                }
                string title = "Bus# " + p.Name + " " + p.Service;
                string destination = "To " + p.TripHeadsign;

                CalloutDefinition cd = new CalloutDefinition(title, destination + time);
                MapPoint mp = new MapPoint(p.Longitude, p.Latitude, SpatialReferences.Wgs84);
                map.ShowCalloutAt(mp, cd);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Needs stop to be set by SelectedStop first; a null stop throws into the catch. Each row
        /// gets the current route color, and 5 rows give ListHeight 5 × 43 = 215. TimeUpdated
        /// changes even when nothing comes back.
        /// </summary>
        public async Task LoadBusTimes()
        {
            try
            {
                List<BusTracker> data = await ApiClient.GetBusTracker(RouteId,stop.Direction, stop.StopID, await DataStore.GetApiData(), "no");
                TimeUpdated = DallaTo.Helpers.TranslateExtension.Translate("UPDATED") + DateTime.Now.ToLongTimeString();
                if (data != null && data.Any())
                {
                    foreach (BusTracker bt in data)
                    {
                        bt.Color = color;
                    }
                    // A new collection replaces the old one instead of editing it.
                    BusTimes = new ObservableCollection<BusTracker>(data);

                    ListHeight = data.Count() * 43;
                }
                else
                {
                    BusTimes = new ObservableCollection<BusTracker>();
                    ListHeight = 0;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Buses are hit-tested first with a 1-pixel tolerance, and stops only when no bus is hit.
        /// </summary>
        private async void MyMapView_GeoViewTapped(object sender, GeoViewInputEventArgs e)
        {
            map.DismissCallout();
            IdentifyGraphicsOverlayResult result = null;

            try
            {
                result = await map.IdentifyGraphicsOverlayAsync(busesOverlay, e.Position, 1, false); // 1 pixel

                if (result != null && result.Graphics.Count > 0)
                {
                    // Get the identified graphics
                    Graphic graphic = result.Graphics[0];
                    int index = busesOverlay.Graphics.IndexOf(graphic);
                    if (index >= 0)
                    {
                        ShowTracker = false;
                        // Clearing the stop first lets the SelectedBus setter recenter on the bus.
                        SelectedStop = -1;
                        SelectedBus = index;
                    }
                }
                else
                {
                    result = await map.IdentifyGraphicsOverlayAsync(stopsOverlay, e.Position, 1, false);

                    // A tap on empty map throws here because the list is empty, and the catch
                    // below then hides the tracker.
                    Graphic graphic = result.Graphics[0];
                    int index = stopsOverlay.Graphics.IndexOf(graphic);
                    if (index >= 0)
                    {
                        SelectedStop = index;
                    }
                }
            }
            catch
            {
                ShowTracker = false;
            }
        }

        /// <summary>
        /// The color comes from the hex string, or green when it is empty. Each shape id becomes
        /// one polyline through its points in list order. The view is fitted to the union of all
        /// points. A null allshapes throws into the catch and nothing is drawn.
        /// </summary>
        private async Task QueryRoute()
        {
            try
            {
                System.Drawing.Color routecolor = (System.Drawing.Color)(string.IsNullOrEmpty(color) ? Xamarin.Forms.Color.Green : Xamarin.Forms.Color.FromHex(color));
                List<ShapeModel> selected = new List<ShapeModel>();
                
                if (string.IsNullOrEmpty(shapeId))
                {
                    selected = allshapes;
                }
                else
                {
                    selected = allshapes.Where(t => t.ShapeID == shapeId).ToList();
                }

                var shapesdb = selected.GroupBy(a => a.ShapeID);

                // Set the style for the routes
                SimpleLineSymbol routeSymbol = new SimpleLineSymbol
                {
                    Style = SimpleLineSymbolStyle.Solid, // style of the line
                    Color = routecolor, // color of the line
                    Width = 5 // Width of the line
                };
                EnvelopeBuilder env = new EnvelopeBuilder(SpatialReferences.Wgs84);
                // Clear the existing routeOverlay
                routeOverlay.Graphics.Clear();
                foreach (var s in shapesdb)
                {
                    List<MapPoint> mapPoints = new List<MapPoint>();
                    // Selects the same points as the group s, in the original list order.
                    var data = selected.Where(a=>a.ShapeID==s.Key);
                    foreach (ShapeModel p in data)
                    {
                        MapPoint point = new MapPoint(p.Longitude, p.Latitude, SpatialReferences.Wgs84);
                        mapPoints.Add(point);
                        env.UnionOf(point.Extent);
                    }
                    // Create a polyline from the coordinates in the list
                    Polyline routePolyline = new Polyline(mapPoints);
                    routeOverlay.Graphics.Add(new Graphic(routePolyline, routeSymbol));
                }

                // The 50 is padding around the route extent, in device-independent pixels.
                await map.SetViewpointGeometryAsync(env.ToGeometry(), 50);
            }
            catch (Exception)
            {
            }
        }

        public void SetViewPoint(double lat,double lon)
        {
            try
            {
                // MapPoint takes x then y, so longitude comes before latitude. The scale is fixed
                // at 1:50,000. The call is not awaited, so errors raised later miss this catch.
                this.map.SetViewpointCenterAsync(new MapPoint(lon, lat, SpatialReferences.Wgs84), 50000);
            }
            catch
            {

            }
        }

        public async Task SetViewPointToLocation()
        {
            Location l = await DataStore.GetLocation();
            // A latitude of 0 is treated as no location fix.
            if (l.Latitude != 0)
            {
                SetViewPoint(l.Latitude, l.Longitude);
            }
        }

        private async Task SetPositions()
        {
            // Starts the refresh loop without awaiting, so it returns at once.
            positionsHelper();
        }

        private async Task setMyPosition()
        {
            Location l = await DataStore.GetLocation();

            // Skipped when either coordinate is 0; otherwise the previous dot is cleared so only
            // one remains.
            if (l.Latitude != 0 && l.Longitude != 0)
            {
                SimpleMarkerSymbol markerSymbol = new SimpleMarkerSymbol();
                markerSymbol.Color = (System.Drawing.Color)Xamarin.Forms.Color.DodgerBlue;
                markerSymbol.Size = 20;
                markerSymbol.Style = SimpleMarkerSymbolStyle.Circle;
                markerSymbol.Outline = new SimpleLineSymbol { Color = (System.Drawing.Color)Xamarin.Forms.Color.White, Width = 5 };
                MapPoint point = new MapPoint(l.Longitude, l.Latitude, SpatialReferences.Wgs84);

                // Create the graphic and add it to the graphics overlay
                Graphic myPositionGraphic = new Graphic(point, markerSymbol);
                myPositionOverlay.Graphics.Clear();
                myPositionOverlay.Graphics.Add(myPositionGraphic);
            }
        }

        private async Task positionsHelper()
        {
            try
            {
                if (CanContinue)
                {
                    // Each pass closes any open bus callout.
                    map.DismissCallout();

                    if (showtracker)
                    {
                        LoadBusTimes();
                    }
                    List<BusPosition> b = await this.getPositions();
                    // An empty fetch, including a failed one, leaves the previous bus graphics and
                    // lists in place.
                    if (b.Any())
                    {
                        positions = new ObservableCollection<BusPosition>(showAll || string.IsNullOrEmpty(direction) ?b: b.Where(t=>t.ServiceDirection==direction));
                        // Graphics are rebuilt below from this list in the same order, so
                        // SelectedBus indexes refer to the newest positions.
                        allpositions = positions.ToList();

                        busesOverlay.Graphics.Clear();
                        // Not awaited; the device marker updates alongside the bus redraw.
                        setMyPosition();
                        foreach (BusPosition p in positions)
                        {
                            TextSymbol markerSymbol = new TextSymbol();
                            markerSymbol.Color = (System.Drawing.Color)Xamarin.Forms.Color.White;
                            markerSymbol.Size = 14;
                            markerSymbol.BackgroundColor = (System.Drawing.Color)Xamarin.Forms.Color.FromHex("#229AD6");
                            markerSymbol.Text = p.Service;
                            MapPoint point = new MapPoint(p.Longitude, p.Latitude, SpatialReferences.Wgs84);
                            // Services "SB" and "EB" are drawn with inverted colors, blue text on
                            // white.
                            if(p.Service=="SB" || p.Service == "EB")
                            {
                                markerSymbol.BackgroundColor = (System.Drawing.Color)Xamarin.Forms.Color.White;
                                markerSymbol.Color = (System.Drawing.Color)Xamarin.Forms.Color.FromHex("#229AD6");
                            }

                            // Create the graphic and add it to the graphics overlay
                            Graphic bus = new Graphic(point, markerSymbol);
                            busesOverlay.Graphics.Add(bus);
                        }
                    }

                    // After the wait the method calls itself without awaiting, so each pass
                    // schedules the next. The chain stops once CanContinue is false or an
                    // exception reaches the outer catch.
                    await Task.Delay(frequency);
                    positionsHelper();
                }
            }
            catch
            {

            }
        }

        private async Task SetStops()
        {
            try
            {
                // A null allstops throws into the outer catch; an empty list leaves the previous
                // stops drawn.
                if (allstops.Any())
                {
                    stops = showAll || string.IsNullOrEmpty(direction)? allstops:allstops.Where(a => a.Direction == direction).ToList();
                    SimpleMarkerSymbol stopSymbol = new SimpleMarkerSymbol()
                    {
                        Color = (System.Drawing.Color)Xamarin.Forms.Color.White,
                        Size = 10,
                        Style = SimpleMarkerSymbolStyle.Circle,
                        Outline = new SimpleLineSymbol { Width = 5, Color = (System.Drawing.Color)Xamarin.Forms.Color.Black }
                    };

                    stopsOverlay.Graphics.Clear();
                    foreach (BusStop b in stops)
                    {
                        try
                        {
                            // Each stop is added on its own, so one bad coordinate does not stop
                            // the rest.
                            stopsOverlay.Graphics.Add(new Graphic(new MapPoint(b.Longitude, b.Latitude, SpatialReferences.Wgs84), stopSymbol));
                        }
                        catch
                        {

                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// IsBusy stays true until the finally block. If neither id is known, the nearest route of
        /// the requested type is used. Data is then fetched and drawn, and any named bus or
        /// numbered stop is preselected.
        /// </summary>
        private async Task ExecuteLoadRoute()
        {
            try
            {
                IsBusy = true;
                try
                {
                    allpositions = new List<BusPosition>();

                    Location l = await DataStore.GetLocation();
                    if (routeId <= 0 && string.IsNullOrEmpty(srouteId))
                    {
                        List<HomeNearBy> homes = await ApiClient.GetNearByHome(l.Latitude, l.Longitude, type, await DataStore.GetApiData());

                        if (homes.Any())
                        {
                            // Takes the first result whose type matches case-insensitively; for
                            // "Bus" the id is parsed into routeId, otherwise it is kept in
                            // srouteId.
                            var home = homes.Where(a => a.type.ToLower() == type.ToLower()).FirstOrDefault();
                            if (home != null)
                            {
                                if (type == "Bus")
                                    int.TryParse(home.routeid, out routeId);
                                else
                                {
                                    srouteId = home.routeid;
                                }
                            }
                        }
                    }
                    if (routeId > 0 || !string.IsNullOrEmpty(srouteId))
                    {
                        if (routeId <= 0)
                        {
                            routeId = int.Parse(srouteId);
                        }

                        // The three fetches run one after another. The drawing calls after them
                        // are not awaited, and SetPositions starts the refresh loop.
                        allpositions = await getPositions();
                        allshapes = await getShapes();
                        allstops = await DataStore.GetStops(RouteId);
                        SetPositions();
                        SetStops();
                        // With no bus selected yet, color and shapeId are empty, so every shape is
                        // drawn in green.
                        QueryRoute();
                    }

                    if (allpositions.Any() && !string.IsNullOrEmpty(busname))
                    {
                        // FirstOrDefault yields null when no name matches, and IndexOf(null) then
                        // gives -1, so no bus is selected.
                        int index = allpositions.IndexOf(allpositions.Where(a => a.Name == busname).FirstOrDefault());
                        if (index > -1)
                        {
                            SelectedBus = index;
                        }
                    }

                    if (stopid > 0)
                    {
                        // No match gives -1, which the setter ignores. A null stops list throws
                        // into the outer catch.
                        SelectedStop = stops.IndexOf(stops.Where(a => a.StopID == stopid).FirstOrDefault());
                    }
                }
                finally
                {
                    IsBusy = false;
                }
            }
            catch
            {

            }
        }

        private async Task<List<ShapeModel>> getShapes()
        {
            List<ShapeModel> items = new List<ShapeModel>();

            // Runs the fetch on the thread pool; any exception reaches ExecuteLoadRoute's catch.
            return await Task.Run(async () =>
            {
                return await ApiClient.GetBusRouteShapes(routeId, await DataStore.GetApiData());
            });
        }

        private async Task<List<BusPosition>> getPositions()
        {
            List<BusPosition> items = new List<BusPosition>();
            try
            {
                // routeId is passed with four null arguments. Any failure returns an empty list
                // instead of throwing, so callers see no buses.
                items = (await ApiClient.GetBusPositions(await DataStore.GetApiData(), routeId, null, null, null, null)).ToList();
            }
            catch (Exception e)
            {
                var err = e.Message;
            }
            return items;
        }

    }
}
