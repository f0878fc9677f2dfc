namespace DallaTo.Models
{
    /// <summary>
    /// Base type shared by bus, train and mover stops. Distance is numeric for comparisons, and
    /// DistanceText and DistanceUnit hold its display form. Nothing here keeps them in sync.
    /// </summary>
    public class StopModel
    {

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// Stop cardinal direction
        /// </summary>
        public string Direction { get; set; }
        /// <summary>
        /// Stop distance from center of map
        /// </summary>
        public double Distance { get; set; }
        /// <summary>
        /// Stop distance as string
        /// </summary>
        public string DistanceText { get; set; }
        /// <summary>
        /// Stop distance unit
        /// </summary>
        public string DistanceUnit { get; set; }
        public string Color { get; set; }

    }
    /// <summary>
    /// Bus Stop class
    /// </summary>
    public class BusStop : StopModel
    {
        /// <summary>
        /// Bus stop route id
        /// </summary>
        public int RouteId { get; set; }
        /// <summary>
        /// Bus stop id
        /// </summary>
        public int StopID { get; set; }
        /// <summary>
        /// Bus stop name
        /// </summary>
        public string StopName { get; set; }
        /// <summary>
        /// Bus stop id as string
        /// </summary>
        public string StopIDStr { get; set; }
        /// <summary>
        /// Position at the route
        /// </summary>
        public int Sequence { get; set; }
    }
    /// <summary>
    /// Zip is a long, so leading zeros are lost: "01234" is stored as 1234. SB_OrderNum and
    /// NB_OrderNum give a separate position for each direction.
    /// </summary>
    public class TrainStation : StopModel
    {
        public string StationID { get; set; }
        public string Station { get; set; }
        public string StationIDshow { get; set; }
        public long SB_OrderNum { get; set; }
        public long NB_OrderNum { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public long Zip { get; set; }
        public string ConnectingOther { get; set; }
        public string PlacesOfInterest { get; set; }
        public string Other { get; set; }
        public string Parking { get; set; }
        public long Airport { get; set; }
        public long TriRail { get; set; }
        public long LongTermParking { get; set; }
        public double svLatitude { get; set; }
        public double svLongitude { get; set; }
        public long svHeading { get; set; }
    }
    /// <summary>
    /// SvLatitude starts with an uppercase S, while TrainStation uses svLatitude. Code that reads
    /// these fields by name must use each type's exact spelling.
    /// </summary>
    public class MoverStation : StopModel
    {
        /// <summary>
        /// Mover station ID
        /// </summary>
        public string StationID { get; set; } //StationID
        /// <summary>
        /// Mover station name
        /// </summary>
        public string Station { get; set; }  //Station
        /// <summary>
        /// Mover stationID as string
        /// </summary>
        public string StationIDshow { get; set; }  //StationIDshow
        public string Address { get; set; }  //Address
        public string City { get; set; }  //City
        public string State { get; set; }  //State
        public long Zip { get; set; }  //Zip
        public string ConnectingOther { get; set; }  //ConnectingOther
        public string PlacesOfInterest { get; set; }  //PlacesOfInterest
        public string Other { get; set; }  //Other
        public double SvLatitude { get; set; }  //svLatitude
        public double svLongitude { get; set; }  //svLongitude
        public long svHeading { get; set; }

    }
    /// <summary>
    /// SortOrder is decimal, so fractional positions such as 1.5 keep their exact value.
    /// </summary>
    public class ConnectingRoute
    {

        public int RouteID { get; set; } //RouteID
        public string RouteAlias { get; set; }     //RouteAlias
        public string RouteColor { get; set; }
        public decimal SortOrder { get; set; }
    }
}
