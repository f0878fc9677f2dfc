/*
 * Service entry with string id, name and integer order.
 */
namespace DallaTo.Models
{
    public class ServiceModel
    {
        public string ServiceID { get; set; }
        public string ServiceName { get; set; }
        public int ServiceOrder { get; set; }
    }

}
