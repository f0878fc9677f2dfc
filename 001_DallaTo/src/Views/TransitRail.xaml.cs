/*
 * Builds the rail transit screen and wires its buttons to tap gestures that either push a detail
 * page or replace the application's main page with another transit page. One TransitPageViewModel
 * serves as the binding context and supplies data to the handlers. The constructor starts loading
 * its info in the background. Each time the page appears, it checks network access before loading
 * nearby items and rider alerts. Tapping a nearby rail item opens a train map for either a stop or
 * a vehicle.
 */
using System;
using System.Threading.Tasks;
using DallaTo.Helpers;
using DallaTo.Models;
using DallaTo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransitRail : ContentPage
    {
        private TransitPageViewModel vm;

        public TransitRail()
        {
            InitializeComponent();
            // The same view model instance backs the XAML bindings and is read later by the
            // tracker and load handlers.
            vm = new TransitPageViewModel();
            this.BindingContext = vm;
            this.Footer.ActivePage = "transit";
            this.Button_SystemMapRail.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new HtmlPage(true, "METRORAIL".Translate() + " " + "SYSTEMMAP".Translate(), "System Map Metrorail"));
                }),
            });
            var app = (App.Current as App);
            this.Button_Mover.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {                    
                    // Assigning MainPage replaces the whole root page. The pops that follow reset
                    // that page's navigation stack so it opens at its root.
                    app.MainPage = app.Transitmover;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
                }),
            });
            this.Button_Bus.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    app.MainPage = app.Transit;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
                }),
            });
            this.Button_Sts.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    app.MainPage = app.Transitsts;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
                }),
            });
            this.button_TrainTracker.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // The second argument is 0 when the view model reports location on and 1
                    // otherwise.
                    Navigation.PushAsync(new RailTracker(false, vm.HasLocationOn?0:1));
                }),
            });     
            
            this.Button_ServiceUpdatesRail.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new ServiceUpdates(1));
                }),
            });

            this.Button_ServiceFacilities.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new Facilities(0));
                }),
            });

            this.Button_RiderAlertsRail.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new Alert_Global(1));
                }),
            });            
            // Runs on the thread pool so construction does not wait for the load.
            Task.Run(() => vm.LoadInfoCommand.Execute(null));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Without internet access, the page pushes ConnectionLost and skips both loads.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
                return;
            }
            Task.Run(() =>
            {
                vm.LoadNearByCommand.Execute(null);
                vm.LoadRiderAlertsCommand.Execute(null);
            });
        }

        private async void NearTapped(object sender, ItemTappedEventArgs e)
        {
            // Any exception, such as a failed cast or int.Parse, is swallowed, so the tap does
            // nothing.
            try
            {
                HomeNearBy item = (HomeNearBy)e.Item;
                // Items of any other type are ignored.
                if (item.type == "Rail")
                {
                    // SCH and DLY carry no numeric vehicle, so the map opens by stop id with -1 as
                    // the vehicle. Otherwise, for example, vehicleid "105" opens TrainMap(105,
                    // null).
                    if (item.vehicleid == "SCH" || item.vehicleid == "DLY")
                    {
                        await Navigation.PushAsync(new TrainMap(-1, item.stopid));
                    }
                    else
                    {
                        await Navigation.PushAsync(new TrainMap(int.Parse(item.vehicleid), null));
                    }

                }
            }
            catch { }
        }
    }
}
