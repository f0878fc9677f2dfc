/*
 * Groups customer and mobile id strings, an integer pass id and a double latitude/longitude pair
 * for pass activation.
 */
using System.Xml.Serialization;

namespace DallaTo.Models
{
    public class ActivatePassBody
    {
        public string customer_id { get; set; }
        public string mobile_id { get; set; }
        public int pass_id { get; set; }
        public double lat { get; set; }
        public double lon { get; set; }
    }


}
