/*
 * Stores a purchased pass that is not active yet, plus an image name and image for display.
 * PassGroup bundles such passes under one fare id and type, with a count and a shared image.
 */
using System;
using System.Collections.Generic;

namespace DallaTo.Models
{
    public class EasyPassNotActive
    {
        public int Id { get; set; }
        public int Customer_ID { get; set; }
        public string Email_Address { get; set; }
        public int Sales_NBR { get; set; }
        /// <summary>
        /// An object-typed property has no SQLite column type, so it is ignored and comes back null
        /// after a read.
        /// </summary>
        [SQLite.Ignore]
        public object PassPort_ID { get; set; }
        public string Status { get; set; }
        public int Fare_Instrument_ID { get; set; }
        public string Short_Description { get; set; }
        public string Long_Description { get; set; }
        public DateTime Inserted_dtm { get; set; }
        public DateTime Updated_dtm { get; set; }
        public string Customer_Unique_id { get; set; }
        public string ImageName { get; set; }
        /// <summary>
        /// Display image only; ignored by SQLite like PassPort_ID.
        /// </summary>
        [SQLite.Ignore]
        public Xamarin.Forms.ImageSource Img { get; set; }
    }


    public class PassGroup
    {
        public int FareId { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Set on its own; nothing here keeps Count equal to Passes.Count.
        /// </summary>
        public int Count { get; set; }
        public Xamarin.Forms.ImageSource Img { get; set; }
        public List<EasyPassNotActive> Passes { get; set; }
    }


}
