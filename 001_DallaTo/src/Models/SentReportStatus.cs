/*
 * Holds one sent report as returned: ids, schema, description, location, reporter contact details,
 * numeric occurred, sent and started values, state, photos, coordinate, and message and chat
 * summaries. ReportDate, StatusDescription and Img sit on the same object as extra display fields.
 * InternalMessageSummary and ChatSummary are its nested summary records.
 */
using System.Collections.Generic;

namespace DallaTo.TransitWatchReportModels
{
    public class SentReportStatus
    {
        /// <summary>
        /// These are plain strings, separate from the numeric occurred, sent and started values.
        /// </summary>
        public string ReportDate { get; set; }
        public string StatusDescription { get; set; }

        public string _id { get; set; }
        public string agency_id { get; set; }
        public string report_schema_id { get; set; }
        public string description { get; set; }
        public string location { get; set; }
        public string reporter_name { get; set; }
        public string reporter_email { get; set; }
        public string reporter_phone { get; set; }
        public double occurred { get; set; }
        public bool reporter_contact_allowed { get; set; }
        /// <summary>
        /// Typed as object, so any value shape is accepted; inserted_time, tag and
        /// responder_report_state_id work the same way.
        /// </summary>
        public object received { get; set; }
        public double sent { get; set; }
        public double started { get; set; }
        public string user_id { get; set; }
        public string title { get; set; }
        public string display_title { get; set; }
        public string type { get; set; }
        public object inserted_time { get; set; }
        public int __v { get; set; }
        public object tag { get; set; }
        public string status_id { get; set; }
        public string state { get; set; }
        public object responder_report_state_id { get; set; }
        public List<Photo> photos { get; set; }
        public Coordinate coordinate { get; set; }
        public List<object> assignments { get; set; }
        public InternalMessageSummary internal_message_summary { get; set; }
        public ChatSummary chat_summary { get; set; }
        /// <summary>
        /// A Xamarin ImageSource for display, unlike the report data fields around it.
        /// </summary>
        public Xamarin.Forms.ImageSource Img { get; set; }
    }

    public class InternalMessageSummary
    {
        public object last_received { get; set; }
    }

    public class ChatSummary
    {
        public string status { get; set; }
        /// <summary>
        /// A long, while user_last_received is an int, so a value above 2,147,483,647 fits only
        /// this field.
        /// </summary>
        public long dashboard_last_received { get; set; }
        public int user_last_received { get; set; }
    }


}
