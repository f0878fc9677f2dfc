/*
 * Shows a train map page whose view model gets the page's map view, station and vehicle ids,
 * refreshes it when the refresh button is tapped, and clears its CanContinue flag when the page
 * disappears.
 */
using System;

using DallaTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainMap : ContentPage
    {
		TrainMapViewModel vm;

        public TrainMap (int vehicleid = -1, string stationid = null)
        {
			InitializeComponent();
			// The same view model instance serves as binding context and as the target of the
			// refresh and flag calls below.
			this.BindingContext = vm = new TrainMapViewModel(MyMapView, stationid, vehicleid);
			Button_refresh.GestureRecognizers.Add (new TapGestureRecognizer
			{
				Command = new Command (() =>
					{
						vm.refresh ();
					})
			});
		}

		void RefreshArrivals() {
			vm.refresh();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// The null check guards against the view model field being unset.
			if (vm != null)
			{
				vm.CanContinue = false;
			}
		}

        void Button_Clicked(object sender, EventArgs e)
        {
            vm.ShowTracker = false;
        }
    }
}
