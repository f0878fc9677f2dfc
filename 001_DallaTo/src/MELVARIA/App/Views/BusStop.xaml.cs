using System;
using Xamarin.Forms;
using DallaTo.ViewModels;
using DallaTo.Helpers;
using DallaTo.Services;
using DallaTo.Models;
using Xamarin.Essentials;

namespace DallaTo.Views
{
    public partial class BusStop : ContentPage
    {
        BusStopViewModel vm;
     
        public BusStop(int route, int stopid, string title, string routename, string direction, int seq, string color)
        {
            InitializeComponent();
            vm = new BusStopViewModel(route, stopid,routename, $"{TranslateExtension.Translate("ROUTE")} {title}", direction, seq, color);
            RAlert.vm.CheckForRouteCommand.Execute(route.ToString());
            vm.LoadStationCommand.Execute(null);
            BindingContext = vm;

            Button_Map.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => await Navigation.PushAsync(new HtmlPage(showMap: true, title1: TranslateExtension.Translate("ROUTE"), title2: "Metrobus Route Map", identifier: vm.RouteId.ToString())))
            });
            
            Button_refresh.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => vm.LoadStationCommand.Execute(null))
            });
            Button_Schedule.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => await Navigation.PushAsync(new Services("Bus", title, route.ToString(), direction, stopid.ToString(), seq)))
            });
            Button_Globe.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Navigation.PushAsync(new BusRouteMap(vm.RouteId, type: "Bus", fromStop: true, stopId: stopid, direction: direction)))
            });
            Button_ServiceUpdates.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Navigation.PushAsync(new ServiceUpdates(0, vm.RouteId.ToString())))
            });

            Button_Removefav.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command( () => vm.RemoveFavoriteCommand.Execute(null))
            });
            
            Button_AddToFav.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => vm.AddFavoriteCommand.Execute(null))
            });
            
            Button_Detail.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Navigation.PushAsync(new RouteInformation("Bus" ,vm.RouteId)))
            });
        }
        async void StopClicked(object sender, ItemTappedEventArgs e)
        {
            var b = (BusTracker)e.Item;
            Navigation.PushAsync(new BusRouteMap(vm.RouteId, type: "Bus", fromStop: true, vehicle: b.VehicleName));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
                return;
            }
        }
    }
}
