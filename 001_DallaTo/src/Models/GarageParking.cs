namespace DallaTo.Models
{
    public class GarageParking
    {
        public string AvailableCount { get; set; }
        public string DisabledCount { get; set; }
        public string StrollerCount { get; set; }
        public string TimeStampValue { get; set; }
    }
}
