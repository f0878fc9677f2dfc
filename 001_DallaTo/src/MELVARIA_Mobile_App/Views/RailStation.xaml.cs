using DallaTo.CustomComponents;
using DallaTo.Models;
using DallaTo.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace DallaTo.Views
{

    public partial class RailStation : ContentPage
    {
        // ViewModel
        RailStationViewModel vm;

        public RailStation(string route, string title)
        {
            InitializeComponent();

            // Create an instance of the  ViewModel
            vm = new RailStationViewModel(route, title);
            vm.LoadStationCommand.Execute(null);

            // bind the ViewModel to UI
            BindingContext = vm;

            // scroll to the info section
            InfoButton.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await thescroll.ScrollToAsync(infosec, ScrollToPosition.Center, true);
                })
            });

            // connecting routes clicked
            Button_Connecting.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new ConnectingRoutes(route, title));
                })
            });

            // schedule clicked
            Button_Schedule.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new Services("Rail", title, route, null, null, 0));
                })
            });

            // service updates clicked
            Button_ServiceUpdatesRail.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new ServiceUpdates(1, null));
                })
            });

            // train tracker clicked
            Button_Globe.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new TrainMap(-1, route));
                })
            });

            // remove favorite clicked
            Button_Removefav.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    vm.RemoveFavoriteCommand.Execute(null);
                })
            });

            Button_AddToFav.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    vm.AddFavoriteCommand.Execute(null);
                })
            });

            Button_refresh.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    vm.RefreshArrivalsCommand.Execute(null);
                })
            });
        }

        private async void StopClicked(object sender, ItemTappedEventArgs e)
        {
            // get HomeNearBy from the event param e
            HomeNearBy item = (HomeNearBy)e.Item;

            if (item.vehicleid == "SCH" || item.vehicleid == "DLY")
            {
                // show the train map with no train selected
                Navigation.PushAsync(new TrainMap(-1, vm.StationID));
            }
            else
            {
                // show the train map with a train selected
                Navigation.PushAsync(new TrainMap(int.Parse(item.vehicleid), null));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // if we have lost internet connection, then tell the user so and leave the page
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
                return;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (vm != null)
                vm.CanContinue = false;
        }
    }
}
