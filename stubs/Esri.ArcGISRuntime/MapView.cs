// Stand-in for Esri.ArcGISRuntime.Xamarin.Forms: the MapView is a Forms view holding a map and graphics overlays; the phone taps graphics.
using System;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI;
using Xamarin.Forms;

namespace Esri.ArcGISRuntime.Xamarin.Forms
{
    public class GeoViewInputEventArgs : EventArgs
    {
        internal GeoViewInputEventArgs(Point position)
        {
            Position = position;
        }

        public Point Position { get; }
    }

    public partial class MapView : View
    {
        Graphic tapped;
        Point tapPosition;

        public Map Map { get; set; }
        public GraphicsOverlayCollection GraphicsOverlays { get; } = new GraphicsOverlayCollection();

        public event EventHandler<GeoViewInputEventArgs> GeoViewTapped;

        // Stand-in only: the callout shown, null once dismissed.
        public CalloutDefinition CurrentCallout { get; private set; }

        public void ShowCalloutAt(MapPoint location, CalloutDefinition definition)
        {
            CurrentCallout = definition;
        }

        public void DismissCallout()
        {
            CurrentCallout = null;
        }

        public Task<bool> SetViewpointGeometryAsync(Geometry.Geometry boundingGeometry, double padding) => Task.FromResult(true);

        public Task<bool> SetViewpointCenterAsync(MapPoint center, double scale) => Task.FromResult(true);

        // Hit testing without a screen: the graphic the user last tapped, when it is in this overlay and the point is that tap's.
        public Task<IdentifyGraphicsOverlayResult> IdentifyGraphicsOverlayAsync(GraphicsOverlay graphicsOverlay, Point screenPoint, double tolerance, bool returnPopupsOnly)
        {
            bool hit = tapped != null && screenPoint.X == tapPosition.X && screenPoint.Y == tapPosition.Y && graphicsOverlay.Graphics.Contains(tapped);
            return Task.FromResult(new IdentifyGraphicsOverlayResult(hit ? new[] { tapped } : new Graphic[0]));
        }

        // Stand-in only (the phone's tap): raises GeoViewTapped at the graphic; the screen point is its map position (x = lon, y = lat).
        public void SendGeoViewTapped(Graphic graphic)
        {
            MapPoint at = graphic.Geometry as MapPoint ?? graphic.Geometry?.Extent.GetCenter();
            tapped = graphic;
            tapPosition = at == null ? Point.Zero : new Point(at.X, at.Y);
            GeoViewTapped?.Invoke(this, new GeoViewInputEventArgs(tapPosition));
        }
    }
}
