/*
 * Links a route id to a direction id and its direction name.
 */
namespace DallaTo.Models
{
    public class RouteDirection
    {
        public int RouteID { get; set; }
        public int DirectionID { get; set; }
        public string Direction { get; set; }
        
    }


}
