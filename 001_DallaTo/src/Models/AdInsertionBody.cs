namespace DallaTo.Models
{
    public class AdInsertionBody
    {
        public string customer_id { get; set; }
        public double lat { get; set; }
        public double lon { get; set; }
        public string slotid { get; set; }
    }
}
