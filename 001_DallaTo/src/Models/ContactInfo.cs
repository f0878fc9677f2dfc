namespace DallaTo.Models
{
    public class ContactInfo
    {
        public string contactFirstName { get; set; }
        public string contactLastName { get; set; }
    }
}
