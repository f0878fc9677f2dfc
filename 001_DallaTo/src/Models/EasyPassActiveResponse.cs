/*
 * Stores one active pass: id, expiration, fare type, the QR field values and display fields such
 * as image names, three text lines and a refresh interval. Two properties, the nested qr_data and
 * the Img image, are excluded from SQLite storage.
 */
using System;

namespace DallaTo.Models
{
    public class EasyPassActive
    {
        public int id { get; set; }
        public DateTime expiration_timestamp { get; set; }
        public string fare_type_id { get; set; }
        /// <summary>
        /// Not stored; EasyPassId, TD, Time, Loc and Lang have flat, stored counterparts on this
        /// class.
        /// </summary>
        [SQLite.Ignore]
        public QrData qr_data { get; set; }

        public string PassportId { get; set; }
        public string EasyPassId { get; set; }
        public string TD { get; set; }
        public string Time { get; set; }
        public string Loc { get; set; }
        public string Type { get; set; }
        public string Lang { get; set; }
        public string ImageName { get; set; }
        public string BarcodeImageName { get; set; }
        public string Text1 { get; set; }
        public string Text2 { get; set; }
        public string Text3 { get; set; }
        public bool ExternalBarcode { get; set; }
        public int RefreshSeconds { get; set; }
        /// <summary>
        /// A Xamarin ImageSource cannot map to a column, so it is ignored and is null on a row read
        /// back.
        /// </summary>
        [SQLite.Ignore]
        public Xamarin.Forms.ImageSource Img { get; set; }
    }

    
}
