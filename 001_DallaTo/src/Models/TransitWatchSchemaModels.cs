using System.Collections.Generic;

namespace DallaTo.TransitWatchSchemaModels
{
    public class ReportSchemaResponse
    {
        public List<ReportSchema> report_schemas { get; set; }
    }

    public class ReportSchema
    {
        public string _id { get; set; }
        public List<Item> items { get; set; }
        public ReportSummaryAdapter report_summary_adapter { get; set; }
    }

    public class ReportSummaryAdapter
    {
        public string title_id { get; set; }
        public string location_id { get; set; }
        public string description_id { get; set; }
        public string occurred_id { get; set; }
        public string reporter_contact_allowed_id { get; set; }
        public string reporter_email_id { get; set; }
        public string reporter_name_id { get; set; }
        public string reporter_phone_id { get; set; }
    }

    public class LocalizedTitle
    {
        public string en_US { get; set; }
    }

    public class Item
    {
        public string _id { get; set; }
        public string type { get; set; }
        public LocalizedTitle title { get; set; }
        public object value { get; set; }
        public List<ListOption> items { get; set; }
    }

    public class ListOption
    {
        public string _id { get; set; }
        public string type { get; set; }
        public LocalizedTitle title { get; set; }
        public object value { get; set; }
        public List<Item> items { get; set; }
    }

    public class TWListOption
    {
        public string id { get; set; }
        public string title { get; set; }

        public override string ToString()
        {
            return title;
        }
    }

    public class LocationListType
    {
        public string id { get; set; }
        public string title { get; set; }
        public List<TWListOption> options { get; set; }
    }
}
