/*
 * Drives an ArcGIS map of park-and-ride sites: the constructor attaches a dark gray basemap and
 * two graphics overlays to the given MapView and hooks its tap event. LoadParksCommand fetches the
 * sites, draws one picture marker per site plus a marker for the device location, and zooms to fit
 * all sites. A tap identifies a site graphic and shows a callout for it. This works because
 * graphics are added in the same order as allpositions, so a graphic's index in the overlay is its
 * site's index in the list.
 */
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using DallaTo.Models;
using DallaTo.Services;
using Xamarin.Forms;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using System.Reflection;
using System.Windows;
using XamarinColor = Xamarin.Forms.Color;

namespace DallaTo.ViewModels
{
    public class ParkRidesMapViewModel : BaseViewModel
    {
        /// <summary>
        /// The view's MapView, kept to add graphics, move the viewpoint and show callouts.
        /// </summary>
        Esri.ArcGISRuntime.Xamarin.Forms.MapView map;
        /// <summary>
        /// Sites in the order their graphics were added to parksOverlay; the tap handler indexes
        /// into this list.
        /// </summary>
        List<ParkRide> allpositions;
        public Command LoadParksCommand { get; set; }
        GraphicsOverlay parksOverlay;
        private GraphicsOverlay myPositionOverlay;
        /// <summary>
        /// Manifest resource name of the embedded marker image read by positionsHelper.
        /// </summary>
        string imagename = "DallaTo.Images.icon_loc2.png";

        public ParkRidesMapViewModel(Esri.ArcGISRuntime.Xamarin.Forms.MapView map)
        {
            init(map);
        }
        void init(Esri.ArcGISRuntime.Xamarin.Forms.MapView map)
        {
            this.map = map;
            Esri.ArcGISRuntime.Mapping.Map myMap = new Esri.ArcGISRuntime.Mapping.Map(Esri.ArcGISRuntime.Mapping.Basemap.CreateDarkGrayCanvasVector());
            parksOverlay = new GraphicsOverlay();
            myPositionOverlay = new GraphicsOverlay();
            // The position overlay is added before the parks overlay, so park markers draw above
            // the location dot.
            this.map.GraphicsOverlays.Add(myPositionOverlay);
            this.map.GraphicsOverlays.Add(parksOverlay);
            // Center of the mainland US
            MapPoint mapCenterPoint = new MapPoint(-11000000, 5000000, SpatialReferences.WebMercator);
            // A scale of 100000000 shows a wide area until LoadParks zooms to the sites.
            myMap.InitialViewpoint = new Esri.ArcGISRuntime.Mapping.Viewpoint(mapCenterPoint, 100000000);
            map.Map = myMap;
            // The tap handler is attached once here, but it depends on parksOverlay and
            // allpositions, which are filled only by LoadParks.
            this.map.GeoViewTapped += MyMapView_GeoViewTapped;
            LoadParksCommand = new Command(async () => await LoadParks());
        }
        private void showCalloutForBus(ParkRide p)
        {
            try
            {
                // Closes any open callout so that only one site's callout shows at a time.
                map.DismissCallout();
                string t = p.Name + " | " + p.Description;
                var calloutDefinition = new CalloutDefinition(t, "");
                // MapPoint takes x then y, so longitude comes before latitude.
                var pos = new MapPoint(p.Longitude, p.Latitude, SpatialReferences.Wgs84);
              map.ShowCalloutAt(pos, calloutDefinition);
            }
            catch { }
        }
        private async void MyMapView_GeoViewTapped(object sender, Esri.ArcGISRuntime.Xamarin.Forms.GeoViewInputEventArgs e)
        {
            try
            {
                // Uses a 1-pixel tolerance with popups off; when nothing is hit, Graphics[0]
                // throws and the outer catch ends the tap silently.
                var identifyResults = await map.IdentifyGraphicsOverlayAsync(parksOverlay, e.Position, 1, false);
                var graphic = identifyResults.Graphics[0];
                
                    // The overlay index serves as the list index because positionsHelper adds
                    // graphics in allpositions order.
                    int index = parksOverlay.Graphics.IndexOf(graphic);
                try
                {
                    var bus = allpositions[index];
                    showCalloutForBus(bus);
                }
                catch { }




            }
            catch { }
        }
        public void SetViewPoint(double lat, double lon)
        {
            try
            {
                // Uses a scale of 50000; the returned task is not awaited, so this method returns
                // before the map finishes moving.
                map.SetViewpointCenterAsync(new MapPoint(lon, lat, SpatialReferences.Wgs84), 50000);
            }
            catch { }

        }
        public async Task SetViewPointToLocation()
        {
            var p = await DataStore.GetLocation();
            // A latitude of 0 is treated as no location, and the map is left where it is.
            if (p.Latitude != 0)
            {
                SetViewPoint(p.Latitude, p.Longitude);
            }
        }
        private async Task setMyPosition()
        {


            try
            {
                var p = await DataStore.GetLocation();
                // Both coordinates must be non-zero before the marker is drawn.
                if (p.Latitude != 0 && p.Longitude != 0)
                {
                    var symbol = new SimpleMarkerSymbol()
                    {
                        Color = XamarinColor.DodgerBlue,
                        Size = 20,
                        Style = SimpleMarkerSymbolStyle.Circle,
                        Outline = new SimpleLineSymbol()
                        {
                            Color = XamarinColor.White,
                            Width = 5
                        }
                    };
                    var g = new Graphic(new MapPoint(p.Longitude, p.Latitude, SpatialReferences.Wgs84), symbol);
                    // Clearing first keeps a single location marker in the overlay.
                    myPositionOverlay.Graphics.Clear();
                    myPositionOverlay.Graphics.Add(g);
                }
            }
            catch { }
        }

        private async Task positionsHelper()
        {
            try
            {

                // The location marker is drawn alongside the site markers without being awaited.
                _ = setMyPosition();
                Assembly assembly = typeof(ParkRidesMapViewModel).GetTypeInfo().Assembly;
                using (Stream st = assembly.GetManifestResourceStream(imagename))
                {
                    // The whole resource is copied into a byte array and wrapped in a
                    // MemoryStream, and one resulting symbol is shared by every site graphic.
                    var bytes = new byte[st.Length];
                    st.Read(bytes, 0, (int)st.Length);
                    var img = await PictureMarkerSymbol.CreateAsync(new MemoryStream(bytes));
                    img.Height = 20;

                    var env = new EnvelopeBuilder(SpatialReferences.Wgs84);
                    parksOverlay.Graphics.Clear();
                    foreach (var s in allpositions)
                    {
                        var point = new MapPoint(s.Longitude, s.Latitude, SpatialReferences.Wgs84);
                        var graphic = new Graphic(point, img);
                        parksOverlay.Graphics.Add(graphic);
                        // Each point enlarges the envelope, so it ends as the bounding box of all
                        // sites.
                        env.UnionOf(point.Extent);
                    }

                    // Zooms to that bounding box with 50 units of padding around it.
                    await map.SetViewpointGeometryAsync(env.ToGeometry(), 50);
                }

            }
            catch
            {
            }
        }
        async Task LoadParks()
        {
            try
            {
                allpositions = new List<ParkRide>();
                // The empty list assigned above is replaced by the store's result, which can be
                // null.
                allpositions = await DataStore.GetParkRides();
                if (allpositions != null)
                {

                    // Not awaited, so LoadParks returns while the markers are still being created
                    // and drawn.
                    positionsHelper();
                }
            }
            catch { }
        }
    }
}
