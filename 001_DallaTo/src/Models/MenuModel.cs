/*
 * Holds three strings: an icon name, menu text and a Menu value.
 */
namespace DallaTo.Models
{
    public class MenuModel
    {
        public string IconName { get; set; }
        public string MenuText { get; set; }
        public string Menu { get; set; }
    }
}
