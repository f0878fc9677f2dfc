/*
 * One scheduled trip: time string, destination, trip and line ids, and ShowArrow flag.
 */
namespace DallaTo.Models
{
    public class ScheduleModel
    {
        public string SchedTime { get; set; }
        public string Destination { get; set; }
        public int TripID { get; set; }
        public string LineID { get; set; }
        public bool ShowArrow { get; set; }

    }

}
