/*
 * Drives a Xamarin.Forms map screen that draws the mover route lines and stations, shows live
 * vehicle labels and can show arrival tracks for one selected station. init builds the map and
 * overlays, reads the poll interval, then ExecuteLoadRoute loads positions, shapes and stops and
 * starts drawing and polling. positionsHelper then redraws the vehicle labels every frequency
 * milliseconds for as long as CanContinue holds. A tap picks a vehicle label or a station marker
 * by its index, which matches the index of allpositions or stops, and the StationID and VehicleID
 * setters then recenter the map and show a callout or the track list.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.Xamarin.Forms;
using DallaTo.Models;
using DallaTo.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
    public class MoverMapViewModel : BaseViewModel
    {
        private bool showtracker;
        /// <summary>
        /// Set to true only by refresh once tracks arrive; a vehicle selection, a failed tap or a
        /// plain assignment turns it off again.
        /// </summary>
        public bool ShowTracker
        {
            get => showtracker;
            set => SetProperty(ref showtracker, value);
        }

        private string stationname;
        public string StationName
        {
            get => stationname;
            set => SetProperty(ref stationname, value);
        }
        /// <summary>
        /// Backing field for the selected station; the constructor writes it directly so the
        /// setter's lookup waits until stops has been loaded.
        /// </summary>
        private string stationid;
        public string StationID
        {
            get => stationid;
            // The setter looks up the stop with a matching id, shows its name, centers on it and
            // reloads its tracks; with no match only the id changes, and while stops is still null
            // the lookup throws and is swallowed.
            set
            {
                SetProperty(ref stationid, value);
                try
                {
                    var thestop = stops.Where(a => a.StationID == stationid).FirstOrDefault();
                    if (thestop != null)
                    {
                        StationName = thestop.Station;
                        SetViewPoint(thestop.Latitude, thestop.Longitude);
                        refresh();
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Backing field for the selected vehicle; -1 is written on a station tap and values below
        /// 1 are not treated as a selection at load.
        /// </summary>
        private int vehicleid;
        public int VehicleID
        {
            get => vehicleid;
            // The setter finds the first position with that TrainID, hides the station tracker,
            // centers on the vehicle and opens its callout; with no match nothing else happens.
            set
            {
                SetProperty(ref vehicleid, value);
                try
                {
                    var thevehicle = allpositions.Where(a => a.TrainID == vehicleid).FirstOrDefault();
                    if (thevehicle != null)
                    {
                        ShowTracker = false;
                        SetViewPoint(thevehicle.Latitude, thevehicle.Longitude);
                        showCalloutForBus(thevehicle);
                    }
                }
                catch { }
            }
        }


        /// <summary>
        /// The MapView passed in by the page; all overlays, callouts and viewpoint changes go
        /// through it.
        /// </summary>
        MapView map;


        /// <summary>
        /// Replaced on every poll; labelsOverlay graphics are built in this list's order, so a
        /// label's index is also its index here.
        /// </summary>
        List<MetroMoverPosition> allpositions;
        List<ShapeModel> allshapes;
        /// <summary>
        /// Stop markers are added in this list's order, one per stop, so a tapped marker's index
        /// selects the stop.
        /// </summary>
        List<MoverStation> stops;
        GraphicsOverlay routeOverlay;
        GraphicsOverlay stopsOverlay;
        GraphicsOverlay myPositionOverlay;
        GraphicsOverlay labelsOverlay;
        /// <summary>
        /// Delay between position polls in milliseconds; 5000 unless the LocationFrequency setting
        /// parses as whole seconds.
        /// </summary>
        private int frequency = 5000;

        /// <summary>
        /// init is started but not awaited, so the constructor returns before the map data is
        /// loaded.
        /// </summary>
        public MoverMapViewModel(MapView map, string stationid, int vehicleid)
        {
            ShowTracker = false;
            this.stationid = stationid;
            this.vehicleid = vehicleid;
            init(map);
        }
        private static async Task LoadImg(string name, PictureMarkerSymbol marker)
        {
        }
        /// <summary>
        /// Sets up the map, overlays and tap handler, then reads the poll interval before starting
        /// the data load; any exception ends setup quietly.
        /// </summary>
        private async Task init(MapView map)
        {
            try
            {


                this.map = map;

                Map myMap = new Map(Basemap.CreateLightGrayCanvasVector());

                routeOverlay = new GraphicsOverlay();
                stopsOverlay = new GraphicsOverlay();
                labelsOverlay = new GraphicsOverlay();
                myPositionOverlay = new GraphicsOverlay();

                // Overlays added later draw above earlier ones, so vehicle labels sit on top of
                // the stops and the route lines.
                this.map.GraphicsOverlays.Add(routeOverlay);
                this.map.GraphicsOverlays.Add(stopsOverlay);
                this.map.GraphicsOverlays.Add(myPositionOverlay);
                this.map.GraphicsOverlays.Add(labelsOverlay);

                // A wide starting view in Web Mercator, later replaced by the zoom to the route
                // extent in QueryRoute.
                MapPoint myMapPoint = new MapPoint(-11000000, 5000000, SpatialReferences.WebMercator);
                myMap.InitialViewpoint = new Viewpoint(myMapPoint, 100000000);
                map.Map = myMap;

                map.GeoViewTapped += MyMapView_GeoViewTapped;

                AdditionalInfo freqinfo = await DataStore.GetAdditionalInfo("LocationFrequency");
                // The setting holds seconds; for example "10" gives 10 * 1000 = 10000 ms. A
                // missing or non-numeric value keeps 5000.
                if (int.TryParse(freqinfo?.InfoContent, out int seconds))
                {
                    frequency = seconds * 1000;
                }

                ExecuteLoadRoute();
            }
            catch { }
        }

        /// <summary>
        /// Opens a callout at the vehicle naming its loop and direction, its car numbers and how
        /// old its last update is.
        /// </summary>
        private void showCalloutForBus(MetroMoverPosition p)
        {


            try
            {
                map.DismissCallout();

                int secago = (int)DateTime.Now.Subtract(p.CarsUpdated).TotalSeconds;
                string secagopretty = " (" + secago.ToString() + " s ago)";

                // Ages below 120 s show in seconds; from 120 on they show whole minutes by integer
                // division, e.g. 150 s gives 150 / 60 = 2, "(2 min ago)", and 119 s stays "(119 s
                // ago)".
                if (secago >= 120)
                {
                    int minago = secago / 60;
                    secagopretty = " (" + minago.ToString() + " min ago)";
                }

                string thetitle = p.Name + " Loop " + p.ServiceDirection;

                // A second car number is added only when Car2 is non-empty, giving "Cars: A-B"
                // instead of "Car: A".
                string thedesc = string.IsNullOrEmpty(p.Car2) ? "Car: " + p.Car1 : "Cars: " + p.Car1 + "-" + p.Car2;
                thedesc += secagopretty;

                CalloutDefinition cd = new CalloutDefinition(thetitle, thedesc);
                MapPoint mapPoint = new MapPoint(p.Longitude, p.Latitude, SpatialReferences.Wgs84);
                map.ShowCalloutAt(mapPoint, cd);
            }
            catch { }
        }
        /// <summary>
        /// Vehicle labels are tested first and stations only when no label is hit, so a label lying
        /// over a station wins.
        /// </summary>
        private async void MyMapView_GeoViewTapped(object sender, Esri.ArcGISRuntime.Xamarin.Forms.GeoViewInputEventArgs e)
        {
            map.DismissCallout();
            IdentifyGraphicsOverlayResult identifyResults = null;
            try
            {
                labelsOverlay.ClearSelection();
                stopsOverlay.ClearSelection();
                identifyResults = await map.IdentifyGraphicsOverlayAsync(
                        labelsOverlay, e.Position,
                        1.0,
                        false);
                if (identifyResults != null && identifyResults.Graphics.Count > 0)
                {
                    var g = identifyResults.Graphics[0];
                    var foundindex = labelsOverlay.Graphics.IndexOf(g);
                    if (foundindex >= 0)
                    {
                        // Clearing the station id leaves the old track list in place; VehicleID
                        // then hides the tracker.
                        StationID = null;
                        VehicleID = (int)allpositions[foundindex].TrainID;
                        labelsOverlay.SelectGraphics(new List<Graphic> { g });
                    }
                }
                else
                {
                    identifyResults = await map.IdentifyGraphicsOverlayAsync(
                    stopsOverlay, e.Position,
                    1.0,
                    false);

                    // When no stop is hit either, Graphics[0] throws and the catch below hides the
                    // tracker.
                    var g = identifyResults.Graphics[0];
                    var foundindex = stopsOverlay.Graphics.IndexOf(g);
                    if (foundindex >= 0)
                    {
                        VehicleID = -1;
                        StationID = stops[foundindex].StationID;

                        stopsOverlay.SelectGraphics(new List<Graphic> { g });
                    }


                }
            }
            catch
            {
                ShowTracker = false;
            }
        }
        /// <summary>
        /// Draws one polyline for each LoopID and zooms to the extent of all shape points.
        /// </summary>
        private async Task QueryRoute()
        {
            try
            {
                if (allshapes.Any())
                {
                    // Groups are ordered by point count, most first, so the longest loop gets the
                    // widest line.
                    var sb = allshapes.GroupBy(a => a.LoopID).Select(b => new
                    {
                        LoopID = b.Key,
                        ShapeList = b.ToList()
                    }).OrderByDescending(a => a.ShapeList.Count);
                    var otherLoops = sb.Where(a => a.LoopID != "INN");
                    var innerLoop = sb.Where(a => a.LoopID == "INN").FirstOrDefault();

                    int lineindex = 0;

                    var builder = new Esri.ArcGISRuntime.Geometry.EnvelopeBuilder(Esri.ArcGISRuntime.Geometry.SpatialReferences.Wgs84);

                    foreach (var y in sb)
                    {
                        // Width is 12 minus 3 per earlier loop with a floor of 3: 12, 9, 6, 3,
                        // then 3 for every loop after that. The color comes from the first shape
                        // in each group.
                        SimpleLineSymbol markerSymbol = new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, Xamarin.Forms.Color.FromHex(y.ShapeList[0].Color), Math.Max(3, 12 - (lineindex * 3)));
                        lineindex += 1;

                        List<MapPoint> mplist = new List<MapPoint>();
                        foreach (var a in y.ShapeList)
                        {
                            MapPoint mp = new MapPoint(a.Longitude, a.Latitude, SpatialReferences.Wgs84);
                            mplist.Add(mp);
                            // Every point widens the envelope, so the final zoom covers all loops;
                            // the 50 passed below is padding around it.
                            builder.UnionOf(mp.Extent);
                        }
                        Polyline myLine = new Polyline(mplist);
                        routeOverlay.Graphics.Add(new Graphic(myLine, markerSymbol));
                    }

                    await map.SetViewpointGeometryAsync(builder.ToGeometry(), 50);
                }
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// MapPoint takes x then y, so longitude goes first; the zoom to scale 5000 is started and
        /// not awaited.
        /// </summary>
        public void SetViewPoint(double lat, double lon)
        {
            try
            {
                map.SetViewpointCenterAsync(new MapPoint(lon, lat, SpatialReferences.Wgs84), 5000);
            }
            catch { }
        }

        public async Task SetViewPointToLocation()
        {
            Xamarin.Essentials.Location loc = await DataStore.GetLocation();
            // A latitude of 0 is taken as no location, so the map is left where it is.
            if (loc.Latitude != 0)
            {
                SetViewPoint(loc.Latitude, loc.Longitude);
            }
        }

        /// <summary>
        /// Keeps at most one blue dot in myPositionOverlay, replacing the previous one; a zero
        /// latitude or longitude leaves the old dot in place.
        /// </summary>
        private async Task setMyPosition()
        {
            try
            {
                Xamarin.Essentials.Location loc = await DataStore.GetLocation();

                if (loc.Latitude != 0 && loc.Longitude != 0)
                {
                    SimpleMarkerSymbol sms = new SimpleMarkerSymbol();
                    sms.Color = Xamarin.Forms.Color.DodgerBlue;
                    sms.Size = 20;
                    sms.Outline = new SimpleLineSymbol() { Color = Xamarin.Forms.Color.White, Width = 5 };
                    sms.Style = SimpleMarkerSymbolStyle.Circle;
                    var routePoint = new MapPoint(loc.Longitude, loc.Latitude, SpatialReferences.Wgs84);
                    var graphic = new Graphic(routePoint, sms);
                    myPositionOverlay.Graphics.Clear();
                    myPositionOverlay.Graphics.Add(graphic);
                }


            }
            catch { }
        }

        /// <summary>
        /// Polls positions and rebuilds every vehicle label, then waits frequency ms and calls
        /// itself again; the loop ends once CanContinue is false or an exception escapes to the
        /// catch.
        /// </summary>
        private async Task positionsHelper()
        {
            try
            {
                if (CanContinue)
                {
                    // Any open vehicle callout is closed on each pass, so a callout lasts at most
                    // one poll interval.
                    map.DismissCallout();

                    // While station tracks are showing, they are reloaded on each pass along with
                    // the positions.
                    if (showtracker)
                    {
                        refresh();
                    }

                    allpositions = await getPositions();

                    if (allpositions != null && allpositions.Any())
                    {

                        map.IsVisible = true;
                        NoData = false;

                        // Labels are cleared and rebuilt in allpositions order so tap indexes stay
                        // aligned with the new list.
                        labelsOverlay.Graphics.Clear();

                        setMyPosition();

                        foreach (var p in allpositions)
                        {
                            TextSymbol ts = new Esri.ArcGISRuntime.Symbology.TextSymbol();
                            ts.Color = Xamarin.Forms.Color.White;
                            ts.Size = 14;
                            ts.BackgroundColor = Xamarin.Forms.Color.FromHex("#7CC243");
                            ts.FontWeight = FontWeight.Normal;
                            ts.FontFamily = "OpenSansBold";
                            // Unknown directions leave dir empty, so the label shows only the
                            // ShapeId.
                            string dir = "";
                            switch (p.ServiceDirection)
                            {
                                case "SB":
                                    dir = "⇩";
                                    break;
                                case "NB":
                                    dir = "⇧";
                                    break;
                                case "WB":
                                    dir = "⇦";
                                    break;
                                case "EB":
                                    dir = "⇨";
                                    break;
                            }
                            ts.Text = p.ShapeId + dir;
                            // Southbound vehicles get white labels with colored text; other
                            // directions keep white text on a colored background. INN only changes
                            // for SB, and unknown ids keep the default colors.
                            switch (p.ShapeId)
                            {
                                case "INN":
                                    if (p.ServiceDirection == "SB")
                                    {//green
                                        ts.Color = Xamarin.Forms.Color.FromHex("#7CC243");
                                        ts.BackgroundColor = Xamarin.Forms.Color.White;

                                    }
                                    break;
                                case "BKL":
                                    if (p.ServiceDirection == "SB")
                                    {//orange
                                        ts.Color = Xamarin.Forms.Color.FromHex("#F15D2B");
                                        ts.BackgroundColor = Xamarin.Forms.Color.White;
                                    }
                                    else
                                    {//orange
                                        ts.BackgroundColor = Xamarin.Forms.Color.FromHex("#F15D2B");
                                    }

                                    break;
                                case "FUL":
                                    if (p.ServiceDirection == "SB")
                                    {//purple
                                        ts.Color = Xamarin.Forms.Color.FromHex("#920cf9");
                                        ts.BackgroundColor = Xamarin.Forms.Color.White;

                                    }
                                    else
                                    {//purple
                                        ts.BackgroundColor = Xamarin.Forms.Color.FromHex("#920cf9");
                                    }

                                    break;
                                case "OMN":
                                    if (p.ServiceDirection == "SB")
                                    {//blue
                                        ts.Color = Xamarin.Forms.Color.FromHex("#229AD6");
                                        ts.BackgroundColor = Xamarin.Forms.Color.White;
                                    }
                                    else
                                    {//blue
                                        ts.BackgroundColor = Xamarin.Forms.Color.FromHex("#229AD6");

                                    }

                                    break;
                                case "OTR":
                                    if (p.ServiceDirection == "SB")
                                    {//dark blue
                                        ts.Color = Xamarin.Forms.Color.FromHex("#002d8b");
                                        ts.BackgroundColor = Xamarin.Forms.Color.White;

                                    }
                                    else
                                    {//dark blue
                                        ts.BackgroundColor = Xamarin.Forms.Color.FromHex("#002d8b");
                                    }
                                    break;
                                case "OUT":
                                    if (p.ServiceDirection == "SB")
                                    {//black
                                        ts.Color = Xamarin.Forms.Color.FromHex("#000000");
                                        ts.BackgroundColor = Xamarin.Forms.Color.White;

                                    }
                                    else
                                    {//black
                                        ts.BackgroundColor = Xamarin.Forms.Color.FromHex("#000000");
                                    }

                                    break;
                                default://with out shape id
                                    break;

                            }
                            
                            Graphic g = new Graphic(new MapPoint(p.Longitude, p.Latitude, SpatialReferences.Wgs84), ts);

                            labelsOverlay.Graphics.Add(g);
                        }
                    }
                    else
                    {
                        // A null list, which getPositions returns after a failure, and an empty
                        // list both set NoData, and polling carries on.
                        NoData = true;
                    }

                    // The next pass starts as a new call after the delay, not inside a loop, so
                    // each pass runs its own try block.
                    await Task.Delay(frequency);
                    positionsHelper();
                }
                
            }
            catch { }
        }
        public bool NoData
        {
            get => nodata;
            set => SetProperty(ref nodata, value);
        }
        private bool nodata;



        /// <summary>
        /// Draws one white, black-outlined circle per stop, reusing one symbol; a stop whose
        /// graphic fails is skipped on its own.
        /// </summary>
        private async Task SetStops()
        {
            try
            {
                if (stops.Any())
                {

                    SimpleMarkerSymbol sms = new SimpleMarkerSymbol();
                    sms.Color = Xamarin.Forms.Color.White;
                    sms.Size = 10;
                    sms.Outline = new SimpleLineSymbol() { Color = Xamarin.Forms.Color.Black, Width = 5 };
                    sms.Style = SimpleMarkerSymbolStyle.Circle;

                    stopsOverlay.Graphics.Clear();
                    foreach (var s in stops)
                    {
                        try
                        {
                            stopsOverlay.Graphics.Add(new Graphic(new MapPoint(s.Longitude, s.Latitude, SpatialReferences.Wgs84), sms));
                        }
                        catch { }
                    }

                }
            }
            catch { }
        }

        /// <summary>
        /// Loads positions, shapes and stops one after another, then starts drawing and polling and
        /// applies the selection passed to the constructor.
        /// </summary>
        private async Task ExecuteLoadRoute()
        {
            try
            {
                IsBusy = true;
                try
                {
                    allpositions = await getPositions();
                    allshapes = await getShapes();
                    stops = await getStops();

                    // These three are started without awaiting, so IsBusy is reset as soon as each
                    // one first awaits, not when drawing ends.
                    QueryRoute();
                    SetStops();
                    positionsHelper();
                    // A station is chosen only when a station id was given and no vehicle id of 1
                    // or more; otherwise a positive vehicle id is selected, and if neither holds
                    // nothing is selected.
                    if(stationid != null && vehicleid < 1)
                    {
                        StationID = stationid;
                    }
                    else if (vehicleid > 0)
                    {
                        VehicleID = vehicleid;
                    }
                }
                finally
                {
                    IsBusy = false;
                }
            }
            catch { }
        }
        /// <summary>
        /// Height in pixels for the track list, 35 per row set in refresh.
        /// </summary>
        public int ListHeight
        {
            get => listHeight;
            set => SetProperty(ref listHeight, value);
        }
        private int listHeight;
        public string TimeUpdated
        {
            get => time;
            set => SetProperty(ref time, value);
        }
        private string time;
        public ObservableCollection<MoverTracker> StationTracks
        {
            get => stationTracks;
            set => SetProperty(ref stationTracks, value);
        }
        private ObservableCollection<MoverTracker> stationTracks;

        private async Task<List<MoverStation>> getStops()
        {
            return await DataStore.GetMoverStations();
        }
        private async Task<List<ShapeModel>> getShapes()
        {
            // Each request first reads the API settings from the data store, then passes them to
            // the client.
            var appdata = await DataStore.GetApiData();
            return (await ApiClient.GetMoverShapes(apidata: appdata)).ToList();
        }
        /// <summary>
        /// Any exception gives null instead of a list, which callers treat as no vehicles.
        /// </summary>
        private async Task<List<MetroMoverPosition>> getPositions()
        {
            try
            {

                var appdata = await DataStore.GetApiData();
                return await ApiClient.GetMoverPositions(appdata);
            }
            catch (Exception e)
            {
                string msg = e.Message;
            }
            return null;
        }
        /// <summary>
        /// Fetches the tracks for the current station id on a worker thread, then publishes them
        /// with a timestamp and shows the tracker.
        /// </summary>
        public async Task refresh()
        {
            try
            {
                IsBusy = true;
                List<MoverTracker> news = (await Task.Run(async () =>
                {
                    return await ApiClient.GetMoverStationTracks(stationid, "no", await DataStore.GetApiData());
                }));
                TimeUpdated = "Updated: " + System.DateTime.Now.ToLongTimeString();
                StationTracks = new ObservableCollection<MoverTracker>(news);
                // The list is sized to its rows, e.g. 4 tracks give 4 * 35 = 140.
                ListHeight = stationTracks.Count * 35;
                ShowTracker = true;
                return;
            }
            catch { }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
