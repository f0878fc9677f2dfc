/*
 * Holds route metadata: id, names and aliases, description, color, amenity strings, and a
 * SortOrder and BusTracker value.
 */
namespace DallaTo.Models
{
    public class Route
    {
        public int RouteID { get; set; }
        public string RouteShortName { get; set; }
        public string RouteAlias { get; set; }
        public string RouteAliasLong { get; set; }
        public string RouteStopAlias { get; set; }
        public string RouteDescription { get; set; }
        public string RouteColor { get; set; }
        public string Bike { get; set; }
        public string Wheelchair { get;set; }
        public string Metrorail { get; set; }
        public string Airport { get; set; }
        /// <summary>
        /// A double, so an order such as 1.5 can fall between routes at 1 and 2.
        /// </summary>
        public double SortOrder { get; set; }
        public int BusTracker { get; set; }
    }
}
