/*
 * Maps a bus-position XML document onto objects for XmlSerializer. BusCollection binds the
 * RecordSet root and gathers each Record child into its Buses array. Bus maps each child element
 * of a Record onto the same-named property.
 */
using System;
using System.Xml.Serialization;

namespace DallaTo.Models
{
    /// <summary>
    /// The Record root lets a single Bus also be read or written as its own document, outside a
    /// RecordSet.
    /// </summary>
    [XmlRoot(ElementName = "Record")]
    public class Bus
    {
        [XmlElement(ElementName = "BusID")]
        public string BusID { get; set; }

        [XmlElement(ElementName = "BusName")]
        public string BusName { get; set; }

        /// <summary>
        /// XmlSerializer parses Latitude and Longitude as doubles, so non-numeric text in either
        /// element makes deserialization throw.
        /// </summary>
        [XmlElement(ElementName = "Latitude")]
        public double Latitude { get; set; }

        [XmlElement(ElementName = "Longitude")]
        public double Longitude { get; set; }

        [XmlElement(ElementName = "RouteID")]
        public string RouteID { get; set; }

        [XmlElement(ElementName = "TripID")]
        public string TripID { get; set; }

        [XmlElement(ElementName = "Direction")]
        public string Direction { get; set; }

        [XmlElement(ElementName = "ServiceDirection")]
        public string ServiceDirection { get; set; }

        [XmlElement(ElementName = "Service")]
        public string Service { get; set; }

        [XmlElement(ElementName = "ServiceName")]
        public string ServiceName { get; set; }

        [XmlElement(ElementName = "TripHeadsign")]
        public string TripHeadsign { get; set; }

        /// <summary>
        /// Kept as the raw element text, with no date parsing at this stage.
        /// </summary>
        [XmlElement(ElementName = "LocationUpdated")]
        public string LocationUpdated { get; set; }

    }
    [Serializable]
    [XmlRoot("RecordSet")]
    public class BusCollection
    {
        /// <summary>
        /// With XmlElement on the array, Record elements sit directly under RecordSet with no
        /// wrapper element between them.
        /// </summary>
        [XmlElement("Record", typeof(Bus))]
        public Bus[] Buses { get; set; }

    }
}
