namespace DallaTo.Models
{
    public enum MenuItemType
    {
        Browse,
        About
    }
}
