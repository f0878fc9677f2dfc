/*
 * Shows a bus route's stops and routes taps to a route map, two sort commands or a per-stop page.
 * The constructor stores the schedule options, builds and binds the view model, runs the route
 * alert check and loads every direction. While visible, the page listens for "Tab activated"
 * messages that switch direction and reload stops. Tapping a stop opens a services list, a trip
 * schedule or a stop page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DallaTo.Models;
using DallaTo.ViewModels;
using DallaTo.Helpers;
using DallaTo.CustomComponents;
using Xamarin.Essentials;
using DallaTo.Views;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RouteStops : ContentPage
    {
        private RouteStopsViewModel vm;
        private string routen;
        private string tripId;
        private string serviceId;
        private string stop1;
        private bool showSchedule;

        public RouteStops(int route, string title, string color, bool isSchedule = false, string tripid = null, string serviceid = null, string stop1 = null, int sequence = 0, string direction = null)
        {
            this.stop1 = stop1;
            this.serviceId = serviceid;
            this.tripId = tripid;
            this.showSchedule = isSchedule;
            InitializeComponent();
            this.routen = title;
            // Must follow InitializeComponent, because FilterMenuFrame is a XAML element that is
            // only created there. The title gets the translated "ROUTE" word prefixed, so title
            // "7" becomes that word, a space, then "7".
            this.vm = new RouteStopsViewModel(route, TranslateExtension.Translate("ROUTE") + " " + title, color, FilterMenuFrame, direction, sequence);
            // The alert component expects the route number as a string.
            this.RAlert.vm.CheckForRouteCommand.Execute(route.ToString());
            vm.LoadAllDirectionsCommand.Execute(null);
            this.BindingContext = vm;

            Button_Globe.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => Navigation.PushAsync(new BusRouteMap(route, null, "Bus", false, false, -1, null, null, true)))
            });

            SortButton.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => this.vm.SortCommand.Execute(null))
            });

            SortButton2.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => this.vm.SortBySequenceCommand.Execute(null))
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribing here and unsubscribing in OnDisappearing means only the visible page
            // reacts. The int argument becomes the direction index before stops reload.
            MessagingCenter.Subscribe<DallaTo.App, int>(this, "Tab activated", (sender, arg) =>
            {
                this.vm.DirectionIndex = arg;
                this.vm.LoadStopsCommand.Execute(null);
            });

            // Without internet a connection-lost page is pushed, but the subscription above stays
            // active until the page disappears.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
                return;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<DallaTo.App, int>(this, "Tab activated");
        }

        async void Stop_Tapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var stop = (Models.BusStop)e.Item;
                if (showSchedule)
                {
                    // Without a trip id, the services list for the tapped stop opens. With one, a
                    // schedule opens for the stored service, start stop and trip.
                    if (string.IsNullOrEmpty(tripId))
                    {
                        await Navigation.PushAsync(new Services("Bus", stop.StopName, stop.RouteId.ToString(), stop.Direction, stop.StopID.ToString(), stop.Sequence));
                    }
                    else 
                    {
                        await Navigation.PushAsync(new Schedule("Bus", TranslateExtension.Translate("FROM") + vm.stop1Name + " " + TranslateExtension.Translate("TO") + " " + stop.StopName, serviceId, stop.RouteId.ToString(), stop.Direction, stop1, tripId, stop.StopID.ToString(), stop.Sequence));
                    }
                }
                else
                {
                    // BusStop here is the view page; the model type of the same name is qualified
                    // above.
                    await Navigation.PushAsync(new BusStop(stop.RouteId, stop.StopID, routen, stop.StopName, stop.Direction, stop.Sequence, vm.Color));
                }

            }
            catch { }
        }
    }
}
