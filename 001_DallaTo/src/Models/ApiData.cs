using SQLite;

namespace DallaTo.Models
{
    public class ApiData
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string appver { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string device { get; set; }
        public string os { get; set; }
        public string osver { get; set; }
        public string uniqueId { get; set; }
        public string zip { get; set; }
        public string state { get; set; }
    }
}
