/*
 * Shows a bus route on a map page. The constructor builds a view model from the route arguments
 * and the map control, binds the page to it, and loads the route only when the view model holds no
 * positions. Tap handlers refresh bus times or leave the page. Leaving the page clears the view
 * model's continue flag.
 */
using System;
using DallaTo.ViewModels;
using DallaTo.CustomComponents;
using Xamarin.Forms;

namespace DallaTo.Views
{
    public partial class BusRouteMap : ContentPage
    {
        BusRouteMapViewModel vm;
        public BusRouteMap(int routeId,string sroute, string type, bool focusLocation, bool showCarousels, int stopid, string direction, string busname = null,bool showAll=false)
        {
            InitializeComponent();
            // The view model gets the map control itself, not just route data.
            vm = new BusRouteMapViewModel(routeId, sroute, MyMapView,focusLocation,type,showCarousels, stopid,direction, busname,showAll);
            this.BindingContext = vm;

            if(vm.Positions==null||vm.Positions.Count==0)
            {
                vm.LoadRoute.Execute(null);
            }
            Button_refresh.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    vm.LoadBusTimes();
                })
            });
            Button_BackNav.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    Navigation.PopAsync();
                })
            });
        }

        void Button_Clicked(object sender,EventArgs e)
        {
            // Clears the stop selection and hides the tracker in one step.
            vm.SelectedStop = -1;
            vm.ShowTracker = false;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // This page only ever sets the flag to false, when it goes off screen.
            vm.CanContinue = false;
        }
    }
}
