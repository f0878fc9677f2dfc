/*
 * Holds the pass fields carried in a QR payload, nested in EasyPassActive as qr_data.
 */
namespace DallaTo.Models
{
    public class QrData
    {
        public string Id { get; set; }
        public string EasyPassId { get; set; }
        public string TD { get; set; }
        public string Time { get; set; }
        public string Loc { get; set; }
        public string Lang { get; set; }
    }
}
