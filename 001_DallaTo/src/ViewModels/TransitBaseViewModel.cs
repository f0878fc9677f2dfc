/*
 * Finds up to three nearby bus, rail and mover stops around the device for a home view, and
 * reports load state through bindable properties. LoadNearByCommand runs ExecuteLoadNearByCommand,
 * which gets the location, fetches API data, queries nearby stops with the "All" filter and splits
 * the result by type. Each list also sets a layout height from its item count. NearByError and
 * OffRadius tell the view which state to show. IsBusy is cleared on every exit path.
 */
using DallaTo.Helpers;
using DallaTo.Models;
using DallaTo.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
	public class TransitBaseViewModel : BaseViewModel
    {
		public Command LoadNearByCommand { get; set; }
        public Command LoadRiderAlertsCommand { get; set; }
        /// <summary>
        /// Set true when the nearby query returns null and false on any non-null result, even an
        /// empty one.
        /// </summary>
        bool offradius;
        public bool OffRadius 
        { 
            get => offradius; set => SetProperty(ref offradius, value);
        }
        public List<RiderAlert> AllRiderAlerts;
        public List<ServiceUpdateModel> AllServiceUpdates;
        string alertsbuscount;
        public string AlertsBusCount
        {
            get => alertsbuscount;
            set => SetProperty(ref alertsbuscount, value);
        }
        string alertsrailcount;
        public string AlertsRailCount
        {
            get => alertsrailcount;
            set => SetProperty(ref alertsrailcount, value);
        }
        string alertsmovercount;
        public string AlertsMoverCount
        {
            get => alertsmovercount;
            set => SetProperty(ref alertsmovercount, value);
        }

        /// <summary>
        /// Each load replaces these collections rather than editing them, so bindings get one
        /// change notification per list.
        /// </summary>
        ObservableCollection<HomeNearBy> nearbybus;
        ObservableCollection<HomeNearBy> nearbyrail;
		ObservableCollection<HomeNearBy> nearbymover;

		string dateUpdated;
		public string TimeUpdated
		{
			get => dateUpdated;
			set => SetProperty(ref dateUpdated, value);
		}
		public ObservableCollection<HomeNearBy> NearByBus
		{
			get => nearbybus;
			set => SetProperty(ref nearbybus, value);
		}
		public ObservableCollection<HomeNearBy> NearByRail
		{
			get => nearbyrail;
			set => SetProperty(ref nearbyrail, value);
		}
		public ObservableCollection<HomeNearBy> NearByMover
		{
			get => nearbymover;
			set => SetProperty(ref nearbymover, value);
		}

        /// <summary>
        /// Layout heights come from the item count: 140 per bus or rail row and 120 per mover row,
        /// so two buses give 280.
        /// </summary>
        int busHeight;
        public int NearByBusHeight
        {
            get => busHeight;
            set => SetProperty(ref busHeight, value);
        }
        int railHeight;
        public int NearByRailHeight
        {
            get => railHeight;
            set => SetProperty(ref railHeight, value);
        }
        int moverHeight;
        public int NearByMoverHeight
        {
            get => moverHeight;
            set => SetProperty(ref moverHeight, value);
        }
        bool nearByError;
        public bool NearByError
        {
            get => nearByError;
            set => SetProperty(ref nearByError, value);
        }

        /// <summary>
        /// NearByError starts true and the heights start at zero, so the view shows the error state
        /// until a load succeeds.
        /// </summary>
        public TransitBaseViewModel()
		{
            NearByError = true;
            NearByBusHeight = 0;
            NearByMoverHeight = 0;
            NearByRailHeight = 0;
            LoadNearByCommand = new Command(async () => await ExecuteLoadNearByCommand());
            LoadRiderAlertsCommand = new Command(async () => await ExecuteLoadRiderAlerts());
        }

        private async Task ExecuteLoadRiderAlerts()
        {
        }
        /// <summary>
        /// Does nothing unless HasLocationOn is true. IsBusy is still reset in the finally block.
        /// This method never sets IsBusy to true.
        /// </summary>
        private async Task ExecuteLoadNearByCommand()
        {
            try
            {
				if (HasLocationOn)
				{
                    Xamarin.Essentials.Location location = await DataStore.GetLocation();
                    // The API data fetch and the network call run inside Task.Run. Only the
                    // location is read before it starts.
                    List<HomeNearBy> nearby = await Task.Run(async () =>
					{
						double lat = location.Latitude;
						double lon = location.Longitude;
						ApiData api = await DataStore.GetApiData();
						return await ApiClient.GetNearByHome(lat, lon, "All", api);
					});
					// A null result sets only OffRadius. The earlier collections, heights and
					// NearByError stay as they were.
					if (nearby != null)
					{
						OffRadius = false;
						// Type is matched exactly, and Take(3) caps each list. If no items match,
						// the count is 0 and the height is 0, yet NearByError still becomes false.
						NearByBus = new ObservableCollection<HomeNearBy>(nearby.Where(a => a.type == "Bus").Take(3));
                        NearByBusHeight = nearbybus.Count() * 140;
                        NearByMover = new ObservableCollection<HomeNearBy>(nearby.Where(a => a.type == "Mover").Take(3));
                        NearByMoverHeight = nearbymover.Count() * 120;
                        NearByRail = new ObservableCollection<HomeNearBy>(nearby.Where(a => a.type == "Rail").Take(3));
                        NearByRailHeight = nearbyrail.Count() * 140;

                        NearByError = false;
                    }
					else
					{
						OffRadius = true;
					}
					// Set whether or not the result was null, but skipped when an exception is
					// thrown.
					TimeUpdated = TranslateExtension.Translate("UPDATED") + DateTime.Now.ToLongTimeString();

				}
            }
            catch (Exception)
            {
                // Any failure collapses all three lists to zero height and flags the error. The
                // collections themselves are kept.
                NearByBusHeight = 0;
                NearByRailHeight = 0;
                NearByMoverHeight = 0;
                NearByError = true;
            }
            finally
			{
				IsBusy = false;
			}
		}
	}
}
