using Xamarin.Forms;

namespace DallaTo.Views
{
    public partial class RailStation : ContentPage
    {
    }
}
