using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.CustomComponents
{
    // One service update (a Models.ServiceUpdateModel in its BindingContext).
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceUpdateTile : ContentView
    {
        public ServiceUpdateTile()
        {
            InitializeComponent();
        }
    }
}
