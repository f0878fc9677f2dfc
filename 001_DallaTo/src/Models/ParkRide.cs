using SQLite;

namespace DallaTo.Models
{
    public class ParkRide
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double DistanceToMe { get; set; }
    }
}
