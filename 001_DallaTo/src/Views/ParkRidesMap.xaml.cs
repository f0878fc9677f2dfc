using DallaTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    // Every park-and-ride lot on a map; tapping one shows its name and description.
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParkRidesMap : ContentPage
    {
        public ParkRidesMap()
        {
            InitializeComponent();
            var vm = new ParkRidesMapViewModel(MyMapView);
            BindingContext = vm;
            vm.LoadParksCommand.Execute(null);
        }
    }
}
