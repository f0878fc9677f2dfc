using DallaTo.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchResults : ContentPage
    {
        SearchResultsViewModel vm;
        public SearchResults(Esri.ArcGISRuntime.Tasks.Geocoding.SuggestResult s,string type)
        {
            InitializeComponent();
            vm = new SearchResultsViewModel(s,type);
            init();
           
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
            }
        }
        public SearchResults(string type, string stopid = null)
        {
            InitializeComponent();
            vm = new SearchResultsViewModel(type,stopid);
            init();
       
        }
        void init()
        {
            BindingContext = vm;
            if (vm.Results == null || vm.Results.Count == 0)
            {
                vm.SearchCommand.Execute(null);
            }
        }

        private async void NearByTapped(object sender, ItemTappedEventArgs e)
        {
            Models.HomeNearBy n =(Models.HomeNearBy) e.Item;
            await Navigation.PushAsync(new RouteInformation("Bus", int.Parse(n.routeid), null));
           
        }
        private async void NearByTappedRail(object sender, ItemTappedEventArgs e)
        {
            Models.TrainStation n = (Models.TrainStation)e.Item;
            await Navigation.PushAsync(new RailStation(n.StationID,n.Station));

        }

        private async void NearByTappedMover(object sender, ItemTappedEventArgs e)
        {
            Models.MoverStation n = (Models.MoverStation)e.Item;
            await Navigation.PushAsync(new MoverStation(n.StationID, n.Station));

        }

        private async void TimesClicked(object sender, ItemTappedEventArgs e)
        {
            Models.BusTracker b = (Models.BusTracker)e.Item;
            await Navigation.PushAsync(new BusStop((int)b.RouteID, int.Parse(vm.stopId), b.RouteName, b.RouteName, b.Direction, -1));
        }
    }
}
