/*
 * Shows arrival times for one stop, with a BusStopViewModel, built from the arrival parameters and
 * XML handler, as its binding context. The constructor clears the page content's gesture
 * recognizers and then wires tap commands on named buttons to private handlers. Most handlers log
 * an analytics event and then navigate, either through App.Instance.NavigateSubPages or
 * Navigation.PushAsync. The favorite handlers share the static Stored.sharedFavorites list and use
 * the view model's IsBusy flag to block re-entry. After saving, they emit the list over the view
 * model's socket when its State is 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DallaTo.Helpers;
using DallaTo.Mocks;
using DallaTo.Models;
using DallaTo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusStop : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and also assigned as BindingContext, so XAML bindings and
        /// the handlers below read the same instance.
        /// </summary>
        BusStopViewModel viewModel;
        
        public BusStop(XMLHandler mellanexXMLService, ArrivalParams arrivalParams)
        {
            InitializeComponent();

            viewModel = new BusStopViewModel(arrivalParams, mellanexXMLService);
            BindingContext = viewModel;

            // Walks backwards so removing an entry does not shift the indexes still to be visited;
            // every recognizer on the page content is gone before the button taps are added.
            for (var i = this.Content.GestureRecognizers.Count - 1; i >= 0; i--)
            {
                GestureRecognizer tap = (GestureRecognizer)this.Content.GestureRecognizers[i];
                this.Content.GestureRecognizers.Remove(tap);
            }

            // InvariantCulture keeps the timestamp text independent of the device's locale
            // settings.
            arrivalParams.Time = "" + DateTime.Now.ToString(CultureInfo.InvariantCulture);

            // Each command calls its handler with this page as sender and empty args, so handlers
            // written with event signatures can be reused as tap targets.
            Button_refresh.GestureRecognizers.Add(new TapGestureRecognizer {Command = new Command(() => ClickedRefresh(this, EventArgs.Empty))});
            Button_Globe.GestureRecognizers.Add(new TapGestureRecognizer {Command = new Command(() => ClickedMaps(this, EventArgs.Empty))});
            Button_Removefav.GestureRecognizers.Add(new TapGestureRecognizer {Command = new Command(() => RemoveFavorites(this, EventArgs.Empty))});
            Button_AddToFav.GestureRecognizers.Add(new TapGestureRecognizer {Command = new Command(() => AddFavorites(this, EventArgs.Empty))});
            Button_ServiceUpdates.GestureRecognizers.Add(new TapGestureRecognizer
                {Command = new Command(() => ClickedServiceUpdate(this, EventArgs.Empty))});
                
            Button_Map.GestureRecognizers.Add(new TapGestureRecognizer {Command = new Command(() => ClickedMap(this, EventArgs.Empty))});
            Button_Detail.GestureRecognizers.Add(new TapGestureRecognizer {Command = new Command(() => ClickedDetail(this, EventArgs.Empty))});
            Button_Schedule.GestureRecognizers.Add(new TapGestureRecognizer {Command = new Command(() => ClickedSchedule(this, EventArgs.Empty))});
            MessagingCenter.Unsubscribe<AppSocketService, string>(this, "UsersList");
            MessagingCenter.Unsubscribe<AppSocketService, string>(this, "Push");

            // A fresh UserSocketService is created here. When its socket State is 0 it is told to
            // connect; otherwise the direction and then the "busstop" stage are sent as two
            // messages in that order.
            var service = new UserSocketService();
            if (service._socket.State == 0)
            {
                service.Connect();
            }
            else
            {
                service.EventSendSocketMessage("busstopview", arrivalParams.Direction);
                service.EventSendSocketMessage("stage", "busstop");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var appSettings = new AppSettings();
            // Checked on every appearance, so the alert follows the current didAlertRun value
            // rather than the value at construction.
            RAlert.IsVisible = appSettings.didAlertRun;
        }

        protected override void OnDisappearing()
        {
            // Hidden on leaving so a visible alert is not shown until OnAppearing decides again.
            RAlert.IsVisible = false;
            base.OnDisappearing();
        }

        private void ClickedRefresh(object sender, EventArgs args)
        {
            viewModel.refreshTimes();
        }

        void ClickedMaps(object sender, EventArgs args)
        {

            App.Instance.NavigateSubPages("MapPage", null);
        }

        void ClickedServiceUpdate(object sender, EventArgs args)
        {
            var service = new AnalyticsService();
			service.TrackButtonConversions("event", "Service_Updates");

			App.Instance.NavigateSubPages("ServiceUpdates", null);
        }

        private async void ClickedMap(object sender, EventArgs args)
        {
            // Int32.Parse throws if StopId is null or not a plain integer, before any navigation
            // happens.
            await Navigation.PushAsync(new StopMap(viewModel.RouteNumber, Int32.Parse(viewModel.StopId)));
        }
        private async void ClickedDetail(object sender, EventArgs args)
        {
            var service = new AnalyticsService();
            service.TrackButtonConversions("event", "stopdetails", viewModel.StopId);
            // Passes the first Location of the route result; an empty Location array throws
            // IndexOutOfRangeException here, after the analytics event was already sent.
            await Navigation.PushAsync(new StopDetail(viewModel.RouteNumber, Int32.Parse(viewModel.StopId), viewModel.routeResult.Resultset.Location[0]));
        }
        
		async void ClickedSchedule(object sender, EventArgs args)
		{
            var service = new AnalyticsService();
            service.TrackButtonConversions("event", "View Schedule", viewModel.StopId);
            await App.Instance.NavigateSubPages("Schedule", null);
		}
        
        void OnRefresh(object sender, EventArgs args)
        {
            // Busy is cleared only in the callback given to RouteChosen, so it stays true for the
            // whole refresh.
            viewModel.Busy = true;

            viewModel.RouteChosen("refresh", () =>
            {
                viewModel.Busy = false;
            });
        }

        private async void AddFavorites(object sender, System.EventArgs args)
        {
            // A second tap while IsBusy is true returns at once; the flag is cleared at the end of
            // the method.
            if (viewModel.IsBusy)
            {
                return;
            }

            viewModel.IsBusy = true;
            const string tag = "addFavorite";
            
            if (viewModel.arrivalParams.Direction == null) {
              // A missing direction is stored back on the shared arrivalParams as "Straight Line",
              // not just used locally.
              viewModel.arrivalParams.Direction = "Straight Line";
            }
            
            // Picks a transit type by route number: "33" or "90" take the first value, "100",
            // "200" or "190" the second, any other number under four characters (e.g. "45") the
            // third, and longer ones (e.g. "1234") an empty string.
            string transitType ="";
            if (viewModel.arrivalParams.RouteNumber == "33" || viewModel.arrivalParams.RouteNumber == "90")
            {
              transitType = "MATAX_Line_90Ba_LRT";
            }
            else if (viewModel.arrivalParams.RouteNumber == "100" || viewModel.arrivalParams.RouteNumber == "200" || viewModel.arrivalParams.RouteNumber == "190" )
            {
              transitType = "MHX_Bordertown_LR";
            }
            else if (viewModel.arrivalParams.RouteNumber.Length < 4)
            {
              transitType = "MLRT_Lines_767Blu";
            }
            else {
              transitType = "";
            }
            var sign = viewModel.arrivalParams.RouteNumber;
            //Add Favorite
            if (Stored.sharedFavorites.Favorites == null)
            {
                // Creates the list on first use so the Add below does not hit a null list.
                Stored.sharedFavorites.Favorites = new List<Favorite>();
            }

            // No duplicate check is made, so each completed tap appends another entry for the same
            // line.
            Stored.sharedFavorites.Favorites.Add(new Favorite(transitType, sign, "Favorite"));
            // TextToast is set before the Toast sub-page is requested.
            Settings.TextToast = "BS_TOAST";
            var service = new AnalyticsService();
            service.TrackButtonConversions("event", "Add Bus Favorite", viewModel.StopId);
            App.Instance.NavigateSubPages("Toast", null);
            await Navigation.PushAsync(new Favourites());
            // Saved only after the Favourites page push completes; the socket emit then sends the
            // saved list.
            Stored.SaveFavorites();
            try
            {
                if (viewModel._socket.State == 1)
                {
                    viewModel._socket.EmitEvent("Favorites", Stored.GetFavorites());
                }
            }
            catch (Exception ex)
            {
                // Socket failures are logged with the tag and recorded as a breadcrumb, not
                // rethrown, so IsBusy is still reset below.
                ex.SocketErrors(tag);
                App.AddBreadcrumb(tag, ex.Message);
            }
            viewModel.IsBusy = false;
        }

        private async void RemoveFavorites(object sender, System.EventArgs args)
        {
            if (viewModel.IsBusy)
            {
                return;
            }

            viewModel.IsBusy = true;
            const string tag = "remFavorite";
            var sign = viewModel.arrivalParams.RouteNumber;

            if (Stored.sharedFavorites.Favorites != null)
            {
                // Removes every favorite whose Line equals the route number; with a null list
                // nothing is removed but the toast and navigation still run.
                Stored.sharedFavorites.Favorites.RemoveAll(r => r.Line == sign);
            }

            Settings.TextToast = "favourites_remove";
            App.Instance.NavigateSubPages("Toast", null);

            await Navigation.PushAsync(new Favourites());
           
            Stored.SaveFavorites();
            try
            {
                if (viewModel._socket.State == 1)
                {
                    viewModel._socket.EmitEvent("Favorites", Stored.GetFavorites());
                }
            }
            catch (Exception ex)
            {
                ex.SocketErrors(tag);
                App.AddBreadcrumb(tag, ex.Message);
            }
            viewModel.IsBusy = false;
        }

        public async void BackClicked(object sender, System.EventArgs args)
        {
            // Pops whatever page is on top of this page's navigation stack.
            await Navigation.PopAsync();
        }

		public async void StopClicked(object sender, ItemTappedEventArgs args)
        {

            // The tapped row is routed by content: a "stopDetails" type goes to vehicle details, a
            // row with MessageItems goes to alert handling, and any other row to the view model's
            // Navigate.
            if ((args.Item as BusTimes).arrivalParams.Type == "stopDetails")
            {
                var service = new AnalyticsService();
                service.TrackButtonConversions("event", "Clicked Vehicle Details", viewModel.StopId);
                await App.Instance.NavigateSubPages("VehicleDetails", null);
            }
            else if (((args.Item as BusTimes)).MessageItems != null)
            {
                var service = new AnalyticsService();
                service.TrackButtonConversions("event", "Clicked Vehicle Message", viewModel.StopId);

                var alert = (Alert) args.Item;
                // An alert without an ID is shown as a dialog, and the list selection is then
                // cleared so the same row can be tapped again.
                if (alert.ID == null)
                {
                    await DisplayAlert(alert.Header, alert.Text, "OK");
                    ((ListView) sender).SelectedItem = null;
                    
                }
                else
                {
                    // The service update parameters are stored on App.Instance before navigating,
                    // so the ServiceUpdates sub-page can read them.
                    App.Instance.ServiceUpdatesParams = new ServiceUpdatesParams
                    {
                        RouteNumber = viewModel.RouteNumber,
                        ColorName = viewModel.arrivalParams.ColorName,
                        RouteName = viewModel.RouteName,
                        Direction = viewModel.arrivalParams.Direction,
                        StopId = viewModel.StopId
                    };
                    App.Instance.NavigateSubPages("ServiceUpdates", null);
                }
            } else
            {
                var service = new AnalyticsService();
                service.TrackButtonConversions("event", "Clicked Vehicle Row", viewModel.StopId);

                // Row navigation is delegated to the view model, which receives the tapped item
                // cast with as.
                await viewModel.Navigate(args.Item as BusTimes);
            }
        }
   }
}
