/*
 * Shows live arrivals for one bus stop on a route and keeps that stop's favorite state. The
 * constructor fixes the route, stop, direction, sequence and color, which LoadStationCommand
 * passes to ApiClient.GetBusTracker. A non-empty result fills BusTimes and ListHeight, and in the
 * background records the stop in the favorites/history store and reads IsFavorite back.
 * AddFavoriteCommand and RemoveFavoriteCommand write the same stop key and change IsFavorite only
 * when the store reports success. Every command swallows exceptions, so a failure leaves the
 * earlier values showing.
 */
using DallaTo.Helpers;
using DallaTo.Models;
using DallaTo.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
    public class BusStopViewModel : BaseViewModel
	{
		/// <summary>
		/// Sent as the last argument of every tracker request. It is "yes" until the first request
		/// returns without throwing and "no" after that, whatever that request returned.
		/// </summary>
		string track = "yes";
		bool asc;
		bool isfavorite;
		int stopid;
		int sequence;
		public int RouteId,listheight;
		string direction;
		string color;
		string rname;
		string time;
		string tdir;
		ObservableCollection<BusTracker> bustracks;
		public string TranslatedDirection
		{
			get
			{
				return tdir;
			}
			set
			{
				SetProperty(ref tdir, value);
			}
		}

		public string RouteName
		{
			get
			{
				return rname;
			}
			set
			{
				SetProperty(ref rname, value);
			}
		}
		public string TimeUpdated
		{
			get
			{
				return time;
			}
			set
			{
				SetProperty(ref time, value);
			}
		}
		public string Color
		{
			get
			{
				return color;
			}
			set
			{
				SetProperty(ref color, value);
			}
		}
		public string Direction
		{
			get
			{
				return direction;
			}
			set
			{
				SetProperty(ref direction, value);
				// Runs on every assignment, including the one in the constructor. A null direction
				// makes ToUpper throw; that is caught, and TranslatedDirection keeps its old
				// value.
				try
				{
					TranslatedDirection = TranslateExtension.Translate(direction.ToUpper());
                }
				catch
				{

				}
			}
		}


		public int Sequence
		{
			get
			{
				return sequence;
			}
			set
			{
				SetProperty(ref sequence, value);
			}
		}
		public ObservableCollection<BusTracker> BusTimes
		{
			get
			{
				return bustracks;
			}
			set
			{
				SetProperty(ref bustracks, value);
			}
		}
		public int StopID
		{
			get
			{
				return stopid;
			}
			set
			{
				SetProperty(ref stopid, value);
			}
		}
		public int ListHeight
        {
			get
            {
				return listheight;
            }
			set
            {
				SetProperty(ref listheight, value);
            }
        }
		public bool IsFavorite
		{
			get
			{
				return isfavorite;
			}
			set
			{
				SetProperty(ref isfavorite, value);
			}
		}
		public Command LoadStationCommand { get; set; }
		public Command AddFavoriteCommand { get; set; }
		public Command RemoveFavoriteCommand { get; set; }

		public BusStopViewModel(int routeid,int stopid,string title,string routename,string dir, int seq,string color)
		{
			RouteName = routename;
			RouteId = routeid;
			Color = color;
			Direction = dir;
			StopID = stopid;
			Sequence = seq;
			Title = title;
			LoadStationCommand = new Command(async () => await ExecuteLoadStationCommand());
			AddFavoriteCommand = new Command(async () => await AddFavorite());
			RemoveFavoriteCommand = new Command(async () => await RemoveFavorite());
		}

		bool hasAlert;
		public bool HasAlert
		{
			get
			{
				return hasAlert;
			}
			set
			{
				SetProperty(ref hasAlert, value);
			}
		}
		HtmlWebViewSource messagealert;
		public HtmlWebViewSource Alert
		{
			get
			{
				return messagealert;
			}
			set
			{
				SetProperty(ref messagealert, value);
			}
		}
		async Task ExecuteLoadStationCommand()
		{
			try
			{
				IsBusy = true;
				// The API settings are read from DataStore before the request, and both run on a
				// pool thread.
				var res = await Task.Run(async () => await ApiClient.GetBusTracker(RouteId, direction, stopid, await DataStore.GetApiData(),track));
				// Reached only when the request did not throw, so a failed first call sends "yes"
				// again next time.
				track = "no";
				if (res == null) return;
				TimeUpdated = TranslateExtension.Translate("UPDATED") + DateTime.Now.ToLongTimeString();
				if (res.Any())
				{
					var fav = new FavHistory { RouteID = RouteId, Direction = direction, IsFavorite = "N", StopID = stopid, StopSequence = sequence, Type = "Bus", Name = Title, Color = color };
                    // Not awaited, so arrivals are shown without waiting for the history write.
                    // IsFavorite is set back on the main thread once the store answers.
                    Task.Run(async () =>
                    {
                        await DataStore.UpdateFavHistory(fav);
                        var isfav = await DataStore.IsFavorite(fav);
                        Device.BeginInvokeOnMainThread(() => IsFavorite = isfav);
                    });
                    foreach (var item in res)
                    {
                        item.Color = color;
                    }
					BusTimes = new ObservableCollection<BusTracker>(res);
					// Each row is 90 units tall, so three arrivals give 270.
					ListHeight = res.Count * 90;
				}

			}
			catch
			{

			}
			finally
			{
				IsBusy = false;
			}
		}
		async Task AddFavorite()
		{
			try
			{
				// Uses the same key fields as the history entry in ExecuteLoadStationCommand, but
				// with IsFavorite "Y".
				var fav = new FavHistory { RouteID = RouteId, Direction = direction, IsFavorite = "Y", StopID = stopid, StopSequence = sequence, Type = "Bus", Name = Title, Color = color };
				if (await DataStore.UpdateFavHistory(fav))
				{
					IsFavorite = true;
				}
			}
			catch
			{

			}
		}
		async Task RemoveFavorite()
		{
			try
			{
				var fav = new FavHistory { RouteID = RouteId, Direction = direction, IsFavorite = "Y", StopID = stopid, StopSequence = sequence, Type = "Bus", Name = Title, Color = color };
				if (await DataStore.DeleteFavorite(fav))
				{
					IsFavorite = false;
				}
			}
			catch
			{

			}
		}
	}
}
