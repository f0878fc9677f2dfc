/*
 * Flattened card record pairing a customer id with one media serial number and nickname.
 */
using SQLite;
using System.Xml.Serialization;

namespace DallaTo.Models
{
    public class EasyCard
    {
        public string customerId { get; set; }
        public string mediaSerialNbr { get; set; }
        public string mediaNickName { get; set; }
    }


}
