// Stand-in for Esri.ArcGISRuntime.Geometry: points, lines and extents as plain data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Esri.ArcGISRuntime.Geometry
{
    public class SpatialReference
    {
    }

    public static class SpatialReferences
    {
        public static SpatialReference Wgs84 { get; } = new SpatialReference();
        public static SpatialReference WebMercator { get; } = new SpatialReference();
    }

    public abstract class Geometry
    {
        public abstract Envelope Extent { get; }
    }

    public class MapPoint : Geometry
    {
        /// <summary>
        /// The spatial reference is dropped: unlike ArcGIS Runtime, a point here keeps no
        /// SpatialReference, and no geometry is ever projected.
        /// </summary>
        public MapPoint(double x, double y, SpatialReference spatialReference)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
        public override Envelope Extent => new Envelope(X, Y, X, Y);

        public override string ToString() => FormattableString.Invariant($"{Y:0.####},{X:0.####}");
    }

    public class Envelope : Geometry
    {
        public Envelope(double xMin, double yMin, double xMax, double yMax)
        {
            XMin = xMin;
            YMin = yMin;
            XMax = xMax;
            YMax = yMax;
        }

        public double XMin { get; }
        public double YMin { get; }
        public double XMax { get; }
        public double YMax { get; }
        public MapPoint GetCenter() => new MapPoint((XMin + XMax) / 2, (YMin + YMax) / 2, null);
        public override Envelope Extent => this;
    }

    public class EnvelopeBuilder
    {
        Envelope env;

        /// <summary>
        /// The builder ignores its spatial reference as well.
        /// </summary>
        public EnvelopeBuilder(SpatialReference spatialReference)
        {
        }

        public void UnionOf(Envelope other)
        {
            env = env == null ? other : new Envelope(Math.Min(env.XMin, other.XMin), Math.Min(env.YMin, other.YMin), Math.Max(env.XMax, other.XMax), Math.Max(env.YMax, other.YMax));
        }

        public Envelope ToGeometry() => env ?? new Envelope(double.NaN, double.NaN, double.NaN, double.NaN);
    }

    public class Polyline : Geometry
    {
        public Polyline(IEnumerable<MapPoint> points)
        {
            Points = points.ToList();
        }

        // Stand-in only: the vertices of the one part.
        public IReadOnlyList<MapPoint> Points { get; }

        public override Envelope Extent
        {
            get
            {
                var b = new EnvelopeBuilder(null);
                foreach (MapPoint p in Points)
                {
                    b.UnionOf(p.Extent);
                }
                return b.ToGeometry();
            }
        }
    }
}
