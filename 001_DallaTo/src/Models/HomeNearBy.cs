/*
 * Holds one nearby stop-and-route entry: ids, direction, descriptions, color, one headsign with
 * its time and unit, and a vehicle id. HeadTimeList carries further headsign, time and vehicle
 * triples, with the time kept as a string.
 */
using System.Collections.Generic;

namespace DallaTo.Models
{
    public class HomeNearBy
    {
        public string type { get; set; }
        public string stopid { get; set; }
        public string routeid { get; set; }
        public string direccion { get; set; }
        public string stopdescription { get; set; }
        public string routedescription { get; set; }
        public string color { get; set; }
        /// <summary>
        /// Holds several headsign/time/vehicle entries, alongside the single HeadSign, TimeStr and
        /// vehicleid values on the entry itself.
        /// </summary>
        public List<HeadTimeList> HeadTimeList { get; set; }
        public string HeadSign { get; set; }
        public string TimeStr { get; set; }
        public string TimeUnit { get; set; }

        public string vehicleid { get; set; }
    }

    public class HeadTimeList
    {
        public string headsign { get; set; }
        public string time { get; set; }
        public string vehicleid { get; set; }

    }




}
