namespace DallaTo.Models
{
    public enum MenuItemType
    {
    }
}
