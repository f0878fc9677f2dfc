using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using DallaTo.ViewModels;
using Xamarin.Essentials;
using DallaTo.Models;
using DallaTo.Helpers;

namespace DallaTo.Views
{
    public partial class TransitPage : ContentPage
    {
        TransitPageViewModel vm;
        public TransitPage()
        {
            InitializeComponent();

            vm = new TransitPageViewModel();
            BindingContext = vm;
            Footer.ActivePage = "transit";

            App app = (Application.Current as App);

            Button_SystemMap.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new HtmlPage(true, "METROBUS".Translate() + " " + "SYSTEMMAP".Translate(), "System Map Metrobus"));
                }) 
            });

            Button_Rail.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    app.MainPage = app.Transitrail;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
                })
            });

            Button_Mover.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    app.MainPage = app.Transitmover;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
                })
            });

            Button_Sts.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    app.MainPage = app.Transitsts;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
                })
            });

            button_BusTracker.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new MetrobusRoutes(false, vm.HasLocationOn ? 0 : 1));
                })
            });

            Button_SeeAllNearby.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new MetrobusRoutes(false, 0));
                })
            });

            button_RouteInfo.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new MetrobusRoutes(true, vm.HasLocationOn ? 0 : 1));
                })
            });

            Button_Refresh.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    vm.LoadNearByCommand.Execute(null);
                })
            });

            Button_ServiceUpdates.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new ServiceUpdates(manualMode: 0));
                })
            });

            Button_RiderAlertsBus.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new Alert_Global(supportmode: 0));
                })
            });

            Button_SeeAllParknRide.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new ParkAndRides());
                })
            });

            Task.Run(() =>
            {
                 vm.LoadInfoCommand.Execute(null);              
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
                return;
            }
            Task.Run(() =>
            {
                vm.LoadNearByCommand.Execute(null);
                vm.LoadRiderAlertsCommand.Execute(null);
                vm.GetNearParkRidesCommand.Execute(null);
            });
        }

        async void NearTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                HomeNearBy obj = e.Item as HomeNearBy;
                if (obj.type == "Bus")
                {
                    if (obj.vehicleid != "SCH" && obj.vehicleid != "DLY")
                        await Navigation.PushAsync(new BusRouteMap(0, obj.routeid, type: "Bus", direccion: obj.direccion, jsonvehicleid: obj.vehicleid));
                    else
                        await Navigation.PushAsync(new BusRouteMap(0, obj.routeid, type: "Bus", direccion: obj.direccion, isScheduled: true));
                }
            }
            catch
            {
            }
        }
    }
}
