/*
 * Shows a map page whose binding context is a MoverMapViewModel built from the page's map view,
 * station id and vehicle id; tapping the refresh element calls the view model's refresh, leaving
 * the page sets CanContinue false, and a button click hides the tracker.
 */
using DallaTo.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoverMap : ContentPage
    {
        private MoverMapViewModel vm;

        //Constructor. It instantiates a ViewModel, passing the map and a parameter.
        public MoverMap(int vehicleid = -1, string stationid = null)
        {
            InitializeComponent();
            // The view model is also kept in vm so the tap command and later handlers reach the
            // same instance.
            BindingContext = vm = new MoverMapViewModel(MyMapView, stationid, vehicleid);
            Button_refresh.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => vm.refresh()) });
        }




        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Sets CanContinue false on the view model when the page disappears.
            if (vm != null) vm.CanContinue = false; 
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            vm.ShowTracker = false;
        }
    }
}
