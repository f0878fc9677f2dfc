/*
 * Holds a service update notice: title, text, type, optional in-effect and expiry dates, and an
 * HtmlWebViewSource.
 */
using System;
using Xamarin.Forms;

namespace DallaTo.Models
{
    public class ServiceUpdateModel
    {
        public decimal ID {  get; set;  }
        public string Title { get; set; }
        public string ServiceUpdate { get; set; }
        public string ServiceUpdateType { get; set; }
        public string ServiceUpdateTypeID { get; set; }
        /// <summary>
        /// Nullable, so a missing start or expiry date stays null instead of taking
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? InEffect { get; set; }
        public DateTime? ExpireDate { get; set;}
        public HtmlWebViewSource Html { get; set; }
    }
}
