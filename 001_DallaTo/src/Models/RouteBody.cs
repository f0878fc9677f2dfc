/*
 * Shapes the request body for an Esri route solve. Stops is a feature set, and each stop carries a
 * geometry and a Name attribute. These sit beside the f and token strings.
 */
using System.Collections.Generic;

namespace DallaTo.EsriModels
{
    public class SpatialReference
    {
        /// <summary>
        /// A string here, whereas the response model's wkid is an int.
        /// </summary>
        public string wkid { get; set; }
    }

    public class Attributes
    {
        public string Name { get; set; }
    }

    public class Feature
    {
        public Geometry geometry { get; set; }
        public Attributes attributes { get; set; }
    }

    public class Stops
    {
        public string type { get; set; }
        public List<Feature> features { get; set; }
    }

    public class RouteBody
    {
        public string f { get; set; }
        public string token { get; set; }
        public Stops stops { get; set; }
    }


}
