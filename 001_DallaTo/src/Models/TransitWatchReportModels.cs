using System.Collections.Generic;
using DallaTo.TransitWatchSchemaModels;

namespace DallaTo.TransitWatchReportModels
{
    public class IncidentReport
    {
        public Report report { get; set; }
        public ReportSummary report_summary { get; set; }
    }

    public class Report
    {
        public List<Item> items { get; set; }
        public Coordinate coordinate { get; set; }
        public double sent { get; set; }
    }

    public class ReportSummary
    {
        public string state { get; set; }
        public double started { get; set; }
        public double occurred { get; set; }
        public double sent { get; set; }
        public List<Photo> photos { get; set; }
        public string description { get; set; }
        public string location { get; set; }
        public string selection_id { get; set; }
        public string title { get; set; }
        public string reporter_name { get; set; }
        public string reporter_email { get; set; }
        public string reporter_phone { get; set; }
        public bool reporter_contact_allowed { get; set; }
        public Coordinate coordinate { get; set; }
    }

    public class Photo
    {
        public string thumbnail_url { get; set; }
        public string url { get; set; }
    }

    public class Coordinate
    {
        public int accuracy { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public double received { get; set; }
    }

    public class PhotoUploadResult
    {
        public string _id { get; set; }
        public string thumbnail_url { get; set; }
        public string original_url { get; set; }
    }
}
