// Stand-in for Esri.ArcGISRuntime.Symbology: marker, line, text and picture symbols as plain data.
using System.Drawing;
using System.IO;
using System.Threading.Tasks;

namespace Esri.ArcGISRuntime.Symbology
{
    public abstract class Symbol
    {
    }

    public abstract class MarkerSymbol : Symbol
    {
        public Color Color { get; set; }
        public double Size { get; set; }
    }

    public abstract class LineSymbol : Symbol
    {
        public Color Color { get; set; }
        public double Width { get; set; }
    }

    public enum SimpleMarkerSymbolStyle
    {
        Circle
    }

    public class SimpleMarkerSymbol : MarkerSymbol
    {
        public SimpleMarkerSymbolStyle Style { get; set; }
        public SimpleLineSymbol Outline { get; set; }
    }

    public enum SimpleLineSymbolStyle
    {
        Solid
    }

    public class SimpleLineSymbol : LineSymbol
    {
        public SimpleLineSymbol()
        {
        }

        public SimpleLineSymbol(SimpleLineSymbolStyle style, Color color, double width)
        {
            Style = style;
            Color = color;
            Width = width;
        }

        public SimpleLineSymbolStyle Style { get; set; }
    }

    public enum FontWeight
    {
        Normal
    }

    public class TextSymbol : MarkerSymbol
    {
        public string Text { get; set; }
        public Color BackgroundColor { get; set; }
        public string FontFamily { get; set; }
        public FontWeight FontWeight { get; set; }
    }

    public class PictureMarkerSymbol : MarkerSymbol
    {
        public double Height { get; set; }

        /// <summary>
        /// The stream is never read: the symbol carries no image, unlike ArcGIS Runtime, which
        /// builds the symbol from the picture in the stream.
        /// </summary>
        public static Task<PictureMarkerSymbol> CreateAsync(Stream stream) => Task.FromResult(new PictureMarkerSymbol());
    }
}
