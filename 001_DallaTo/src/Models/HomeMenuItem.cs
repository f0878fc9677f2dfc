/*
 * Pairs a MenuItemType id with its title string.
 */
namespace DallaTo.Models
{
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }
    }
}
