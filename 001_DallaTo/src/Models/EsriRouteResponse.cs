/*
 * Models the JSON reply of an Esri route solve. Routes carries the field aliases, the spatial
 * reference and its features. Each feature has numeric route Attributes and a polyline Geometry.
 * Directions carry a per-route Summary and maneuver features with text and compressed geometry.
 * Classes with a 2 suffix have their own names so they don't clash with the route-level classes of
 * the same shape.
 */
using System.Collections.Generic;

namespace DallaTo.EsriResponseModels
{
    /// <summary>
    /// Esri field aliases are display labels, so every alias is a string even where the matching
    /// attribute is numeric.
    /// </summary>
    public class FieldAliases
    {
        public string ObjectID { get; set; }
        public string Name { get; set; }
        public string FirstStopID { get; set; }
        public string LastStopID { get; set; }
        public string StopCount { get; set; }
        public string Total_TravelTime { get; set; }
        public string Total_Kilometers { get; set; }
        public string Total_Miles { get; set; }
        public string Shape_Length { get; set; }
    }

    public class SpatialReference
    {
        public int wkid { get; set; }
        public int latestWkid { get; set; }
    }

    public class Attributes
    {
        public int ObjectID { get; set; }
        public string Name { get; set; }
        public int FirstStopID { get; set; }
        public int LastStopID { get; set; }
        public int StopCount { get; set; }
        public double Total_TravelTime { get; set; }
        public double Total_Kilometers { get; set; }
        public double Total_Miles { get; set; }
        public double Shape_Length { get; set; }
    }

    public class Geometry
    {
        /// <summary>
        /// Esri polyline layout: a list of paths, each a list of points, each point a list of
        /// coordinates; paths[0][2] is the third point, e.g. [x, y].
        /// </summary>
        public List<List<List<double>>> paths { get; set; }
    }

    public class Feature
    {
        public Attributes attributes { get; set; }
        public Geometry geometry { get; set; }
    }

    public class Routes
    {
        public FieldAliases fieldAliases { get; set; }
        public string geometryType { get; set; }
        public SpatialReference spatialReference { get; set; }
        public List<Feature> features { get; set; }
    }

    /// <summary>
    /// Same shape as SpatialReference; used at a different place in the reply.
    /// </summary>
    public class SpatialReference2
    {
        public int wkid { get; set; }
        public int latestWkid { get; set; }
    }

    public class Summary
    {
        public double totalLength { get; set; }
        public double totalTime { get; set; }
        public double totalDriveTime { get; set; }
        public Envelope envelope { get; set; }
    }

    public class Attributes2
    {
        public double length { get; set; }
        public double time { get; set; }
        public string text { get; set; }
        public string maneuverType { get; set; }
    }

    public class Feature2
    {
        public Attributes2 attributes { get; set; }
        /// <summary>
        /// Kept as the encoded string; nothing here decodes it into coordinates.
        /// </summary>
        public string compressedGeometry { get; set; }
    }

    public class Direction
    {
        public int routeId { get; set; }
        public string routeName { get; set; }
        public Summary summary { get; set; }
        public List<Feature2> features { get; set; }
    }

    public class EsriRouteResponse
    {
        /// <summary>
        /// Typed as object, so any message shape deserializes without a matching class.
        /// </summary>
        public List<object> messages { get; set; }
        public string checksum { get; set; }
        public Routes routes { get; set; }
        public List<Direction> directions { get; set; }
    }




}
