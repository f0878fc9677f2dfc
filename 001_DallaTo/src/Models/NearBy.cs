/*
 * Holds a route row: numeric id, alias and long name.
 */
using System.Xml.Serialization;

namespace DallaTo.Models
{
    public class NearByModel
    {
        public int route { get; set; }
        public string alias { get; set; }
        public string route_long_name { get; set; }
        /// <summary>
        /// RouteOrder and RouteColor are strings, so plain sorting on RouteOrder puts "10" before
        /// "2".
        /// </summary>
        public string RouteOrder { get; set; }
        public string RouteColor { get; set; }
    }

}
