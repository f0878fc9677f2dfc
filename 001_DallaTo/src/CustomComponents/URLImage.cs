using Xamarin.Forms;

namespace DallaTo.CustomComponents
{
    // An Image whose Source is the URL of an ad.
    public class URLImage : Image
    {
    }
}
