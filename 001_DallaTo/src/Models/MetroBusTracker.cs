/*
 * Declares MetrobusTracker, an internal class with no members, in this namespace.
 */
namespace DallaTo.Models
{
    class MetrobusTracker
    {
    }
}
