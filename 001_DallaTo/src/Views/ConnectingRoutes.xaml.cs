using DallaTo.Models;
using DallaTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    // The bus routes that connect at a stop or station; a row opens the route's information.
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectingRoutes : ContentPage
    {
        ConnectingRoutesVM vm;

        public ConnectingRoutes(string stationId, string title)
        {
            InitializeComponent();
            BindingContext = vm = new ConnectingRoutesVM(stationId, title);
            vm.LoadConnecting.Execute(null);
        }

        async void RouteTapped(object sender, ItemTappedEventArgs e)
        {
            var route = (ConnectingRoute)e.Item;
            await Navigation.PushAsync(new RouteInformation("Bus", route.RouteID));
        }
    }
}
