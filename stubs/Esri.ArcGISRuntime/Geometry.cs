// Stand-in for Esri.ArcGISRuntime.Geometry: points, lines and extents as plain data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Esri.ArcGISRuntime.Geometry
{
    public class SpatialReference
    {
        public SpatialReference(int wkid)
        {
            Wkid = wkid;
        }

        public int Wkid { get; }
    }

    public static class SpatialReferences
    {
        public static SpatialReference Wgs84 { get; } = new SpatialReference(4326);
        public static SpatialReference WebMercator { get; } = new SpatialReference(3857);
    }

    public abstract class Geometry
    {
        protected Geometry(SpatialReference spatialReference)
        {
            SpatialReference = spatialReference;
        }

        public SpatialReference SpatialReference { get; }
        public abstract Envelope Extent { get; }
    }

    public class MapPoint : Geometry
    {
        public MapPoint(double x, double y, SpatialReference spatialReference) : base(spatialReference)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
        public override Envelope Extent => new Envelope(X, Y, X, Y, SpatialReference);

        public override string ToString() => FormattableString.Invariant($"{Y:0.####},{X:0.####}");
    }

    public class Envelope : Geometry
    {
        public Envelope(double xMin, double yMin, double xMax, double yMax, SpatialReference spatialReference) : base(spatialReference)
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
        public MapPoint GetCenter() => new MapPoint((XMin + XMax) / 2, (YMin + YMax) / 2, SpatialReference);
        public override Envelope Extent => this;
    }

    public class EnvelopeBuilder
    {
        Envelope env;
        readonly SpatialReference sr;

        public EnvelopeBuilder(SpatialReference spatialReference)
        {
            sr = spatialReference;
        }

        public void UnionOf(Envelope other)
        {
            env = env == null ? other : new Envelope(Math.Min(env.XMin, other.XMin), Math.Min(env.YMin, other.YMin), Math.Max(env.XMax, other.XMax), Math.Max(env.YMax, other.YMax), sr);
        }

        public Envelope ToGeometry() => env ?? new Envelope(double.NaN, double.NaN, double.NaN, double.NaN, sr);
    }

    public class Polyline : Geometry
    {
        public Polyline(IEnumerable<MapPoint> points) : base(points.FirstOrDefault()?.SpatialReference)
        {
            Points = points.ToList();
        }

        // Stand-in only: the vertices of the one part.
        public IReadOnlyList<MapPoint> Points { get; }

        public override Envelope Extent
        {
            get
            {
                var b = new EnvelopeBuilder(SpatialReference);
                foreach (MapPoint p in Points)
                {
                    b.UnionOf(p.Extent);
                }
                return b.ToGeometry();
            }
        }
    }
}
