/*
 * VehiclePosition holds the fields shared by every vehicle: speed, a numeric train id, two car
 * strings, coordinates, shape, color, service, direction and name. Three subclasses add fields for
 * their own mode. BusPosition adds route alias, headsign and update time. MetroMoverPosition adds
 * loop, car update time and an out-of-service int. MetroRailPosition adds cars three to six, line,
 * car update time and an out-of-service int.
 */
using System;

namespace DallaTo.Models
{
    public class VehiclePosition
    {
        /// <summary>
        /// A string, so no numeric parsing happens here.
        /// </summary>
        public string Speed { get; set; }
        public double TrainID { get; set; }
        public string Car1 { get; set; }
        public string Car2 { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string ShapeId { get; set; }
        public string RouteColor { get; set; }
        public string ServiceDirection { get; set; }
        public string Service { get; set; }
        public string Direction { get; set; }
        public string Name { get; set; }
        
    }

    public class BusPosition : VehiclePosition
    {
        public string RouteAliasShort { get; set; }
        public string TripHeadsign { get; set; }
        /// <summary>
        /// A string beside the DateTime LocationUpdated; nothing here derives one from the other.
        /// </summary>
        public string LocationUpdatedDiff { get; set; }
        public DateTime LocationUpdated { get; set; }
    }

    public class MetroMoverPosition : VehiclePosition
    {
         
        public string LoopID { get; set; }
        public DateTime CarsUpdated { get; set; }
        public int OutOfService { get; set; }
    }

    public class MetroRailPosition : VehiclePosition
    {
        /// <summary>
        /// With Car1 and Car2 inherited, a rail position has six car slots.
        /// </summary>
        public string Car3 { get; set; }
        public string Car4 { get; set; }
        public string Car5 { get; set; }
        public string Car6 { get; set; }
        public string LineID { get; set; }
        public DateTime CarsUpdated { get; set; }
        public int OutOfService { get; set; }
    }
}
