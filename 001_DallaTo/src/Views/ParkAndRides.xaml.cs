/*
 * Code-behind for a page that binds to a new TransitPageViewModel, immediately runs its nearby
 * park-and-ride command, and pushes a ParkRidesMap page when Button_Globe is tapped.
 */
using ZXing.Mobile;
using Xamarin.Forms;
using DallaTo.ViewModels;
using Xamarin.Forms.Xaml;
using Plugin.Geolocator.Abstractions;
using Xamarin.Essentials;

namespace DallaTo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ParkAndRides : ContentPage
	{
		TransitPageViewModel vm;
		public ParkAndRides()
		{
			InitializeComponent();
			Button_Globe.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() =>
				{
					Navigation.PushAsync(new ParkRidesMap());
				})
			});
			BindingContext = vm = new TransitPageViewModel();
			// Runs only after the binding context is set, so any changes the view model makes
			// reach the page's bindings.
			vm.GetNearParkRidesCommand.Execute(null);
		}
	}
}
