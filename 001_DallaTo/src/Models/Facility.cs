namespace DallaTo.Models
{
    public class Facility
    {
        public string LocationName { get; set; }
        public string Description { get; set; }
        public int Mover { get; set; }
        public int Rail { get; set; }
        public string Type { get; set; }
    }
}
