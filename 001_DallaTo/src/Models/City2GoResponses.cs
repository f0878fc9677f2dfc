/*
 * Describes reply shapes for passes and cards. ActivePassResponse wraps its list of EasyPassActive
 * under a data property. ApiEasyCard pairs one customer id with a list of TransitMedia, each a
 * serial number and nickname. PurchasedPassResponse is one purchase record.
 */
using System;
using System.Collections.Generic;

namespace DallaTo.Models
{
    public class ActivePassResponse
    {
        public List<EasyPassActive> data { get; set; }
    }

    public class ApiEasyCard
    {
        public string customerId { get; set; }
        public List<TransitMedia> transitMedia { get; set; }
    }

    public class TransitMedia
    {
        public string mediaSerialNbr { get; set; }
        public string mediaNickName { get; set; }
    }


    /// <summary>
    /// Has the same fields as EasyPassNotActive, without that type's ImageName and Img.
    /// </summary>
    public class PurchasedPassResponse
    {
        public int Id { get; set; }
        public int Customer_ID { get; set; }
        public string Email_Address { get; set; }
        public int Sales_NBR { get; set; }
        /// <summary>
        /// Typed as object, so it holds whatever value type the deserializer produces for this
        /// field.
        /// </summary>
        public object PassPort_ID { get; set; }
        public string Status { get; set; }
        public int Fare_Instrument_ID { get; set; }
        public string Short_Description { get; set; }
        public string Long_Description { get; set; }
        public DateTime Inserted_dtm { get; set; }
        public DateTime Updated_dtm { get; set; }
        public string Customer_Unique_id { get; set; }
    }



}
