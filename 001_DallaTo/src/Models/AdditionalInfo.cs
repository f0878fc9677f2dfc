/*
 * Pairs an info type string with its content string.
 */
namespace DallaTo.Models
{
    public class AdditionalInfo
    {
        public string InfoType { get; set; }
        public string InfoContent { get; set; }
    }
}
