namespace DallaTo.Models
{
    public class Alert
    {
        public string Message { get; set; }
    }
}
