// Stand-in for Esri.ArcGISRuntime.Mapping and Esri.ArcGISRuntime.UI: maps, viewpoints, graphics and overlays as plain data.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;

namespace Esri.ArcGISRuntime.Mapping
{
    public class Basemap
    {
        Basemap(string name)
        {
            Name = name;
        }

        public string Name { get; }
        /// <summary>
        /// Only a name is kept; unlike the Runtime basemap, no layers or tiles are loaded.
        /// </summary>
        public static Basemap CreateLightGrayCanvasVector() => new Basemap("Light Gray Canvas");
        public static Basemap CreateDarkGrayCanvasVector() => new Basemap("Dark Gray Canvas");
    }

    public class Map
    {
        public Map(Basemap basemap)
        {
            Basemap = basemap;
        }

        public Basemap Basemap { get; }
        public Viewpoint InitialViewpoint { get; set; }
    }

    public class Viewpoint
    {
        /// <summary>
        /// The center and scale are discarded, unlike ArcGIS Runtime, whose Viewpoint keeps them as
        /// TargetGeometry and TargetScale.
        /// </summary>
        public Viewpoint(MapPoint center, double targetScale)
        {
        }
    }

    public class IdentifyGraphicsOverlayResult
    {
        internal IdentifyGraphicsOverlayResult(IEnumerable<Graphic> graphics)
        {
            Graphics = graphics.ToList();
        }

        public IReadOnlyList<Graphic> Graphics { get; }
    }
}

namespace Esri.ArcGISRuntime.UI
{
    public class Graphic
    {
        public Graphic(Geometry.Geometry geometry, Symbol symbol)
        {
            Geometry = geometry;
            Symbol = symbol;
        }

        public Geometry.Geometry Geometry { get; }
        public Symbol Symbol { get; }
        public bool IsSelected { get; set; }
    }

    public class GraphicCollection : ObservableCollection<Graphic>
    {
    }

    public class GraphicsOverlay
    {
        public GraphicCollection Graphics { get; } = new GraphicCollection();

        public void SelectGraphics(IEnumerable<Graphic> graphics)
        {
            foreach (Graphic g in graphics)
            {
                g.IsSelected = true;
            }
        }

        public void ClearSelection()
        {
            foreach (Graphic g in Graphics)
            {
                g.IsSelected = false;
            }
        }
    }

    public class GraphicsOverlayCollection : ObservableCollection<GraphicsOverlay>
    {
    }

    public class CalloutDefinition
    {
        public CalloutDefinition(string text, string detail)
        {
            Text = text;
            DetailText = detail;
        }

        public string Text { get; }
        public string DetailText { get; }
    }
}
