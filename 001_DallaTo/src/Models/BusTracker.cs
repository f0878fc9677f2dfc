/*
 * Holds one arrival estimate for a route and direction: vehicle, headsign, estimate text and
 * minutes, arrival time, color and alert message.
 */
using System;

namespace DallaTo.Models
{
    public class BusTracker
    {
        /// <summary>
        /// Decimal here but int in Route.RouteID, so matching the two needs a conversion.
        /// </summary>
        public decimal RouteID { get; set; }
        public string RouteName { get; set; }
        public string Direction { get; set; }
        public string Estimate { get; set; }
        public int TimeEst { get; set; }
        public DateTime ArrivalTime { get; set; }
        public int VehicleID { get; set; }
        public string VehicleName { get; set; }
        public string Headsign { get; set; }
        public string EstType { get; set; }
        public string Color { get; set; }

        public string MessageAlert { get; set; }

    }


}
