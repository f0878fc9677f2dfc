using System;
using SQLite;

namespace DallaTo.Models
{
    public class FavHistory
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Type { get; set; }
        public string IsFavorite { get; set; }
        public string Name { get; set; }
        public string StationID { get; set; }
        public int RouteID { get; set; }
        public int StopID { get; set; }
        public int StopSequence { get; set; }
        public string Direction { get; set; }
        public string Color { get; set; }
        public int Count { get; set; }
        public DateTime DateCreated { get; set; }
        [Ignore]
        public string TranslatedDirection { get; set; }
    }
}
