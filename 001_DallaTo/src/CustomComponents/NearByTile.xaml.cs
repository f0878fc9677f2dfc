using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.CustomComponents
{
    // One nearby stop (a Models.HomeNearBy in its BindingContext).
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NearByTile : ContentView
    {
        public NearByTile()
        {
            InitializeComponent();
        }
    }
}
