using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DallaTo.ViewModels;
using DallaTo.Services;
using DallaTo.Models;

using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI.Controls;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Tasks.NetworkAnalysis;
using Esri.ArcGISRuntime.Symbology;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class HomePage : ContentPage
    {
        
        HomeViewModel vm;
        string lastab = "0";
        DateTime lastrefreshed;

        public HomePage()
        {
            InitializeComponent();
            vm = new HomeViewModel();
            BindingContext = vm;

            if (Application.Current.Properties.ContainsKey("HomeLastTab")) {
                try { lastab = Application.Current.Properties["HomeLastTab"].ToString(); }
                catch { }
            }
            Footer.ActivePage = "home";

            //Clicks

            Button_Profile.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new MyAccount());
                    return;
                })
            });

            MyLocationButton.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    vm.From = "My Location";
                    return;
                })
            });

            Button_Refresh.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (lastab == "0")
                    {
                        vm.LoadNearByCommand.Execute(null);
                    }
                    else
                    {
                        vm.LoadFavHistoryCommand.Execute(null);
                    }
                })
            });

            Button_Nearby.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    showtab("0");
                })
            });

            Button_History.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    showtab("1");
                })
            });
            Button_Favorites.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    showtab("2");
                })
            });
            Button_SeeAllNearby.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (vm.HasLocationOn)
                    {
                        Navigation.PushAsync(new MetrobusRoutes(false, 0));
                    }
                    else {
                        var app = (App)Application.Current;
                        app.MainPage = app.Transit;
                    }
                })
            });


            //Scrollto top
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Device.RuntimePlatform == "Android")
                {
                    await thescroll.ScrollToAsync(0, 0, true);
                }
                else
                {
                    await thescroll.ScrollToAsync(0, 0, true);
                }
            });
            
            RAlert.vm.CheckAlertsCommand.Execute(null);
        }

        protected override void OnAppearing()
        {
            try
            {

                base.OnAppearing();

                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    Navigation.PushAsync(new ConnectionLost());
                    return;
                }

                vm.CheckPopup();
               
                Task.Run(delegate
                {
                    DateTime lasttime = DateTime.Now;
                    if (lastrefreshed.AddHours(1) < lasttime || !Wallet.vm.HasActive || lasttime.Hour == 2)
                    {
                        lastrefreshed = lasttime;
                        Wallet.vm.LoadActivePassesCommand.Execute(null);
                    }
                });
                
                showtab(lastab);
            }
            catch { }
            
        }


        void showtab(string tab)
        {
            NearByResults.IsVisible= false;    HistoryResults.IsVisible= false;FavResults.IsVisible= false;
            NearbyBox.IsVisible= false;     HistoryBox.IsVisible= false;     FavBox.IsVisible= false;
            Application.Current.Properties["HomeLastTab"] = tab;
            lastab = tab;
            switch (tab)
            {
                case "0":
                    Task.Run(delegate
                    {
                        vm.LoadNearByCommand.Execute(null);
                    });
                    NearByResults.IsVisible = true; NearbyBox.IsVisible = true;
                    NearByResults.Focus();
                    AutomationProperties.SetHelpText(Button_Nearby, "nearby transit elements button, selected");
                    AutomationProperties.SetHelpText(Button_Favorites, "favorites button");
                    AutomationProperties.SetHelpText(Button_History, "history button");
                    break;
                case "1":
                    vm.LoadFavHistoryCommand.Execute(null);
                    HistoryResults.IsVisible = true; HistoryBox.IsVisible = true;
                    HistoryResults.Focus();
                    AutomationProperties.SetHelpText(Button_Nearby, "nearby transit elements button");
                    AutomationProperties.SetHelpText(Button_Favorites, "favorites button");
                    AutomationProperties.SetHelpText(Button_History, "history button, selected");
                    break;
                case "2":
                    vm.LoadFavHistoryCommand.Execute(null);
                    FavResults.IsVisible = true; FavBox.IsVisible = true;
                    FavResults.Focus();
                    AutomationProperties.SetHelpText(Button_Nearby, "nearby transit elements button");
                    AutomationProperties.SetHelpText(Button_Favorites, "favorites button, selected");
                    AutomationProperties.SetHelpText(Button_History, "history button");
                    break;
            }
        }




        void Button_GrantAccess_Clicked(object sender, EventArgs e)
        {
            vm.LoadNearByCommand.Execute(null);
        }


        async void Directions_Clicked(object sender, EventArgs e)
        {
            string origin = "";
            string destination;
            if (vm.From == "My Location")
            {
                Location loc = await DataStore.GetLocation();
                origin = loc.Latitude.ToString(CultureInfo.InvariantCulture)+","+loc.Longitude.ToString(CultureInfo.InvariantCulture);
            }
            else {
                origin =  vm.From ?? "";
            }
            destination = vm.Destination ?? "";
            await Navigation.PushAsync(new HtmlPage(true, "TRIP PLANNER", "Trip Planner", origin, destination, null, null, null));
        }

        void Report_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new TransitWatch());
        }

        void Call_Hotline(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(vm.twhotline)) {
                PhoneDialer.Open(vm.twhotline);

            }
            
        }

        async void NearTapped(object sender, ItemTappedEventArgs e)
        {

            try
            {
                var vehicle = (HomeNearBy)e.Item;
                if (vehicle.type == "Bus")
                {
                    if (vehicle.vehicleid != "SCH" && vehicle.vehicleid != "DLY")
                    {
                        await Navigation.PushAsync(new BusRouteMap(0, vehicle.routeid, "Bus", false, false, 0, vehicle.direccion, vehicle.vehicleid, false));
                    }
                    else
                    {
                        await Navigation.PushAsync(new BusRouteMap(0, vehicle.routeid, "Bus", false, false, 0, vehicle.direccion, null, true));
                    }
                }
                else if (vehicle.type == "Mover")
                {
                    await Navigation.PushAsync(new MoverMap(Int32.Parse(vehicle.vehicleid), null));
                }
                else if (vehicle.type == "Rail")
                {
                    if (vehicle.vehicleid == "SCH" || vehicle.vehicleid == "DLY")
                    {
                        await Navigation.PushAsync(new TrainMap(-1, vehicle.stopid));
                    }
                    else
                    {
                        await Navigation.PushAsync(new TrainMap(Int32.Parse(vehicle.vehicleid), null));
                    }
                }
            }
            catch { }
        }

        async void Route_Tapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var stop = (FavHistory)e.Item;
                if (stop.Type == "Bus")
                {
                    await Navigation.PushAsync(new BusStop(stop.RouteID, stop.StopID, stop.RouteID.ToString(), stop.Name, stop.Direction, stop.StopSequence, stop.Color));
                }
                if (stop.Type == "Mover")
                {
                    await Navigation.PushAsync(new MoverStation(stop.StationID, stop.Name));
                }
                if (stop.Type == "Rail")
                {
                    await Navigation.PushAsync(new RailStation(stop.StationID, stop.Name));
                }
            }
            catch { }
        }

        async void Nearby_Tapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var stop = (HomeNearBy)e.Item;
                if (stop.type == "Bus")
                {
                    await Navigation.PushAsync(new RouteStops(Int32.Parse(stop.routeid), stop.routedescription, stop.color, false, null, null, null, 0, null));
                }
                if (stop.type == "Mover")
                {
                    await Navigation.PushAsync(new MoverStation(stop.routeid, stop.routedescription));
                }
                if (stop.type == "Rail")
                {
                    await Navigation.PushAsync(new RailStation(stop.routeid, stop.routedescription));
                }
            }
            catch { }
        }
    }

}
