using System;
using Xamarin.Essentials;
using DallaTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DallaTo.CustomComponents;
using DallaTo.Models;

namespace DallaTo.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MoverStation : ContentPage {
		MoverStationViewModel vm;
		public MoverStation(string route, string title) {
			InitializeComponent();
			vm = new MoverStationViewModel(route, title);
			vm.LoadStationCommand.Execute(null);
			BindingContext = vm;
			InfoButton.GestureRecognizers.Add(new TapGestureRecognizer() {
				Command = new Command(async () => {
					await thescroll.ScrollToAsync(infosec, ScrollToPosition.Center, true);
				})
			});
			Button_Connecting.GestureRecognizers.Add(new TapGestureRecognizer() {
				Command = new Command(async () => {
					await Navigation.PushAsync(new ConnectingRoutes(route, title));
				})
			});
			Button_ServiceUpdatesMover.GestureRecognizers.Add(new TapGestureRecognizer() {
				Command = new Command(async () => {
					await Navigation.PushAsync(new ServiceUpdates(2, null));
				})
			});
			Button_Globe.GestureRecognizers.Add(new TapGestureRecognizer() {
				Command = new Command(() => {
					Navigation.PushAsync(new MoverMap(-1, vm.StationId));
				})
			});
			Button_Removefav.GestureRecognizers.Add(new TapGestureRecognizer() {
				Command = new Command(() => {
					vm.RemoveFavoriteCommand.Execute(null);
				})
			});
			Button_AddToFav.GestureRecognizers.Add(new TapGestureRecognizer() {
				Command = new Command(() => {
					vm.AddFavoriteCommand.Execute(null);
				})
			});
			Button_refresh.GestureRecognizers.Add(new TapGestureRecognizer() {
				Command = new Command(() => {
					vm.RefreshArrivalsCommand.Execute(null);
				})
			});
		}
		protected override void OnAppearing() {
			base.OnAppearing();
			if (Connectivity.NetworkAccess != NetworkAccess.Internet) {
				Navigation.PushAsync(new ConnectionLost());
				return;
			}
		}
		async void StopClicked(object sender, ItemTappedEventArgs e) {
			MoverTracker item = (MoverTracker)e.Item;
			Navigation.PushAsync(new MoverMap((int)item.Time1_Train, null));
		}
	}
}
