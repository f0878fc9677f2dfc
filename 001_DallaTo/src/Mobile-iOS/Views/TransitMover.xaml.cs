using System;
using System.Threading.Tasks;
using DallaTo.CustomComponents;
using DallaTo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DallaTo.Helpers;
using DallaTo.Models;

namespace DallaTo.Views
{
    public partial class TransitMover : ContentPage
    {
        TransitPageViewModel vm;

        public TransitMover()
        {
            InitializeComponent();
            vm = new TransitPageViewModel();
            BindingContext = vm;
            Footer.ActivePage = "transit";

            App app = (App)App.Current;
            Button_SystemMapMover.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new HtmlPage(true, "METROMOVER".Translate() + " " + "SYSTEMMAP".Translate(), "System Map Metromover", null));
                })
            });

            Button_Rail.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    app.MainPage = app.Transitrail;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
                })
            });

            Button_Bus.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    app.MainPage = app.Transit;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
               })
            });

            Button_Sts.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    app.MainPage = app.Transitsts;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
                })
            });

            button_MoverTracker.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new MoverTracker(false, (vm.HasLocationOn == true) ? 0 : 1));
                })
            });

            Button_ServiceUpdatesMover.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {

                    await Navigation.PushAsync(new ServiceUpdates(2));

                })
            });
            Button_ServiceFacilities.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new Facilities(1));
                })
            });
            Button_RiderAlertsMover.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new Alert_Global(2));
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
            });

        }

        private async void NearTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var near = (HomeNearBy)e.Item;
                if (near.type == ("Mover"))
                {
                    await Navigation.PushAsync(new MoverMap(int.Parse(near.vehicleid)));
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
