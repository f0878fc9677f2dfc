// Stand-in for Esri.ArcGISRuntime.Xamarin.Forms: the MapView is a Forms view holding a map and graphics overlays; the phone taps graphics.
using System;
using System.Linq;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI;
using Xamarin.Forms;

namespace Esri.ArcGISRuntime.Xamarin.Forms
{
    public class GeoViewInputEventArgs : EventArgs
    {
        internal GeoViewInputEventArgs(Point position, MapPoint location)
        {
            Position = position;
            Location = location;
        }

        public Point Position { get; }
        public MapPoint Location { get; }
        public bool Handled { get; set; }
    }

    public partial class GeoView : View
    {
        Graphic tapped;
        Point tapPosition;
        Viewpoint viewpoint;

        public GraphicsOverlayCollection GraphicsOverlays { get; } = new GraphicsOverlayCollection();

        public event EventHandler<GeoViewInputEventArgs> GeoViewTapped;

        public bool IsCalloutVisible => CurrentCallout != null;

        // Stand-in only: the callout shown and where, null once dismissed.
        public CalloutDefinition CurrentCallout { get; private set; }
        public MapPoint CalloutLocation { get; private set; }

        // Stand-in only: the last viewpoint set, else the map's initial one.
        public Viewpoint CurrentViewpoint => viewpoint ?? (this as MapView)?.Map?.InitialViewpoint;

        public void ShowCalloutAt(MapPoint location, CalloutDefinition definition)
        {
            CalloutLocation = location;
            CurrentCallout = definition;
        }

        public void DismissCallout()
        {
            CurrentCallout = null;
            CalloutLocation = null;
        }

        public Task<bool> SetViewpointGeometryAsync(Geometry.Geometry boundingGeometry, double padding)
        {
            viewpoint = new Viewpoint(boundingGeometry);
            return Task.FromResult(true);
        }

        public Task<bool> SetViewpointCenterAsync(MapPoint center, double scale)
        {
            viewpoint = new Viewpoint(center, scale);
            return Task.FromResult(true);
        }

        // Hit testing without a screen: the graphic the user last tapped, when it is in this overlay and the point is that tap's.
        public Task<IdentifyGraphicsOverlayResult> IdentifyGraphicsOverlayAsync(GraphicsOverlay graphicsOverlay, Point screenPoint, double tolerance, bool returnPopupsOnly)
        {
            bool hit = tapped != null && screenPoint.X == tapPosition.X && screenPoint.Y == tapPosition.Y && graphicsOverlay.IsVisible && graphicsOverlay.Graphics.Contains(tapped);
            return Task.FromResult(new IdentifyGraphicsOverlayResult(graphicsOverlay, hit ? new[] { tapped } : new Graphic[0]));
        }

        // Stand-in only (the phone's tap): raises GeoViewTapped at the graphic; the screen point is its map position (x = lon, y = lat).
        public void SendGeoViewTapped(Graphic graphic)
        {
            MapPoint at = graphic.Geometry as MapPoint ?? graphic.Geometry?.Extent.GetCenter();
            tapped = graphic;
            tapPosition = at == null ? Point.Zero : new Point(at.X, at.Y);
            GeoViewTapped?.Invoke(this, new GeoViewInputEventArgs(tapPosition, at));
        }
    }

    public partial class MapView : GeoView
    {
        public Map Map { get; set; }
    }
}
