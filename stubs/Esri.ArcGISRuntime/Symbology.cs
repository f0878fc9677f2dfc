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
        Circle,
        Cross,
        Diamond,
        Square,
        Triangle,
        X
    }

    public class SimpleMarkerSymbol : MarkerSymbol
    {
        public SimpleMarkerSymbolStyle Style { get; set; }
        public SimpleLineSymbol Outline { get; set; }
    }

    public enum SimpleLineSymbolStyle
    {
        Dash,
        Dot,
        Null,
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
        Normal,
        Bold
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
        public double Width { get; set; }

        // Stand-in only: the size of the picture it was made from.
        public long ImageLength { get; private set; }

        public static async Task<PictureMarkerSymbol> CreateAsync(Stream stream)
        {
            var m = new MemoryStream();
            await stream.CopyToAsync(m);
            return new PictureMarkerSymbol { ImageLength = m.Length };
        }
    }
}
