/*
 * Holds a rider alert: decimal id, message, timestamp, type, route and delay text.
 */
using System;

namespace DallaTo.Models
{
    public class RiderAlert
    {
        public decimal ID { get; set; }
        public string Message { get; set; }
        public DateTime MessageStamp { get; set; }
        public string TypeID { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// DateStr and TimeStr are strings separate from MessageStamp; nothing here keeps them in
        /// step.
        /// </summary>
        public string DateStr { get; set; }
        public string TimeStr { get; set; }
        public string Route { get; set; }
        public int MessageTypeID { get; set; }
        public string DelayTime { get; set; }
    }
}
