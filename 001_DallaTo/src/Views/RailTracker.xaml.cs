/*
 * Shows rail stations in a Xamarin.Forms page with two tabs, nearby and all, bound to a
 * RailTrackerViewModel built from the direction, order and station arguments. The constructor
 * stores the routing arguments and loads data when opening on tab 0. It then wires tap gestures
 * for sorting, switching tabs and opening a map, and calls showtab for later tabs. Tapping a
 * station opens an info page or a station page, depending on showInfo.
 */
using DallaTo.Models;
using DallaTo.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace DallaTo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RailTracker : ContentPage
	{

        RailTrackerViewModel vm;
        /// <summary>
        /// These ids and the direction are only passed on to Schedule when a route is tapped in
        /// info mode.
        /// </summary>
        string serviceId;
        string tripId;
        string stationID;
        string direction;
        /// <summary>
        /// Chooses where station taps lead: info pages when true, RailStation pages when false.
        /// </summary>
        bool showInfo;

        public RailTracker(bool isinfo=false ,int tab=0, string servId = null, string tripid=null, string stationid=null,string dir=null,int order=0)
		{
            direction = dir;
            stationID = stationid;
            tripId = tripid;
            serviceId = servId;
            showInfo = isinfo;

            // The view model is bound before InitializeComponent, so XAML bindings find it when
            // elements are created.
            vm = new RailTrackerViewModel(direction,order,stationid);
            BindingContext = vm;

            // Only tab 0 loads here; other tabs load through showtab when their collection is
            // empty.
            if (tab == 0)
            {
                vm.LoadAllCommand.Execute(null);
            }
            
			InitializeComponent();

            SortButton.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command(() => {
                    vm.SortByName.Execute(null);
                })
            });

            SortButton2.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => {
                    vm.SortByDistance.Execute(null);
                })
            });

            Button_Nearby.GestureRecognizers.Add(new TapGestureRecognizer() {
                    Command = new Command(() => {
                    showtab(0);
                })
            });

            Button_AllRoutes.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => {
                    showtab(1);
                })
            });

            Button_Globe.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => {
                    Navigation.PushAsync(new TrainMap(-1, null));

                })
            });

            // showtab uses named XAML elements, so it must run after InitializeComponent.
            if (tab > 0)
            {
                showtab(tab);
            }
            

		}

        private void showtab(int tab)
        {
            // Everything is hidden first so only the chosen tab's list and box end up visible; a
            // tab other than 0 or 1 leaves all four hidden.
            NearByResults.IsVisible = false;
            AllResults.IsVisible = false;
            NearByBox.IsVisible = false;
            AllBox.IsVisible = false;

            switch (tab)
            {
                case 0:
                    NearByResults.IsVisible = true;
                    NearByBox.IsVisible = true;
                    // Loads only when nothing is loaded yet, so switching back to a filled tab
                    // keeps its data.
                    if (vm.NearBy == null || vm.NearBy.Count == 0)
                    {
                        vm.LoadAllCommand.Execute(null);
                    }
                    NearByResults.Focus();

                    // Help texts tell screen readers which tab button is selected.
                    AutomationProperties.SetHelpText(Button_Nearby, "near by stations button, selected");
                    AutomationProperties.SetHelpText(Button_AllRoutes, "all stations button");

                    break;
                case 1:
                    AllResults.IsVisible = true;
                    AllBox.IsVisible = true;
                    if (vm.AllRoutes == null || vm.AllRoutes.Count == 0)
                    {
                        vm.LoadAllCommand.Execute(null);
                    }

                    AllResults.Focus();

                    AutomationProperties.SetHelpText(Button_Nearby, "near by stations button");
                    AutomationProperties.SetHelpText(Button_AllRoutes, "all stations button, selected");
                    break;
            }
            
        }

        async void RouteTapped(object sender, ItemTappedEventArgs e)
        {
            TrainStation station = (TrainStation)e.Item;
            if (showInfo)
            {
                // The schedule title joins vm.Title with the station name, and the tapped
                // station's ID is passed alongside the stored ids.
                await Navigation.PushAsync(new Schedule("Rail", vm.Title + station.Station, serviceId, stationID, direction, null, tripId, station.StationID, 0));   
            }
            else
            {
                await Navigation.PushAsync(new RailStation(station.StationID, station.Station));
            }
        }

        async void NearByTapped(object sender, ItemTappedEventArgs e)
        {
            TrainStation station = (TrainStation)e.Item;

            if (showInfo)
            {
                // In info mode a nearby tap opens route information, passing -1 and the station
                // ID.
                await Navigation.PushAsync(new RouteInformation("Rail", -1, station.StationID));
            }
            else
            {
                await Navigation.PushAsync(new RailStation(station.StationID, station.Station));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A ConnectionLost page is pushed each time this page appears without internet,
            // without awaiting the push.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
            }
        }
    }
}
