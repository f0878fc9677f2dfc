using System;

using Xamarin.Forms;
using DallaTo.Data;
using DallaTo.Helpers;
using Xamarin.Essentials;

namespace DallaTo.Views
{
	public partial class SearchResults : ContentPage
	{
        bool Streetview = false;

		public SearchResults ()
		{
			InitializeComponent ();
		}

        public async void NearByTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var search = (SearchResult)e.Item;
                if (search.NearBy && Streetview)
                    await Navigation.PushModalAsync(new MapView(search, ((SearchResultsViewModel)BindingContext).SelectCommand, true));
                else
                    ((SearchResultsViewModel)BindingContext).SelectCommand.Execute(search);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error doing NearByTapped");
            }
        }

		public async void NearByTappedRail(object sender, ItemTappedEventArgs e)
		{
			try
			{
                var search = (RailResult)e.Item;
                if (((SearchResultsViewModel)BindingContext).ActPage.ActivityType == Enums.Activities.testing_trains)
                    ((SearchInputViewModel)((SearchResultsViewModel)BindingContext).ActPage.BindingContext).RailCallout(search);
                else
                    ((SearchResultsViewModel)BindingContext).SelectCommandRail.Execute(search);
                ((ListView)sender).SelectedItem = null;
            }
			catch (Exception ex)
			{
				Logger.Log(ex, "Error doing NearByTappedRail");
			}
		}

		public async void NearByTappedMover(object sender, ItemTappedEventArgs e)
		{
			try
			{
                var search = (MoverResult)e.Item;
                if (((SearchResultsViewModel)BindingContext).ActPage.ActivityType == Enums.Activities.testing_movers)
					await Navigation.PushModalAsync(new MapView(search, TimeHelper.DrawMover(search.HeadsignVariant, search.ServiceDay), false));
				else
					((SearchResultsViewModel)BindingContext).SelectCommandMover.Execute(search);
			}
			catch (Exception ex)
			{
				Logger.Log(ex, "Error doing NearByTappedMover");
			}
            ((ListView)sender).SelectedItem = null;
		}

		public async void TimesClicked(object sender, ItemTappedEventArgs e)
		{
			try
			{
				BusTimeResult SearchTime = (BusTimeResult)e.Item;
                if (SearchTime.BusLineFilled != "Demand-Response")
                {
                    var st = new SearchResult(((SearchResultsViewModel)BindingContext).SearchRes, SearchTime);
                    if ((Streetview) && (((SearchResultsViewModel)BindingContext).ActPage.ActivityType == Enums.Activities.testing_map_streetview))
                    {
                        ((SearchResultsViewModel)BindingContext).ActPage.StreetViewJSON.Markers = ((SearchResultsViewModel)BindingContext).SearchRes.StreetViewJSON.Markers;
                        ((SearchResultsViewModel)BindingContext).ActPage.StreetViewJSON.panometry = JSON.Panoramas[SearchTime.Stop.stop_id];
                        ((SearchResultsViewModel)BindingContext).ActPage.StreetViewJSON.panometry.height = 37;
                        var newStreetView = new MapView(st, ((SearchResultsViewModel)BindingContext).ActPage.StreetViewJSON.panometry, true);
                        await Navigation.PushModalAsync(newStreetView);
                    }
                    else
                        await Navigation.PushModalAsync(new MapView(st, ((SearchResultsViewModel)BindingContext).SelectCommand, true));
                }
                else
                {
                    Page page;
                    if (Config.AppSettings.Language == "EN")
                        page = new BrowserView("https://www.transit-booking.example/ParaTransit_Web/EN/RealTimePickupD.aspx");
                    else
                        page = new BrowserView("https://www.transit-booking.example/ParaTransit_Web/ES/RealTimePickupS.aspx");
                    await Navigation.PushModalAsync(page);
                }

                ((ListView)sender).SelectedItem = null;
            }
			catch (Exception ex)
			{
				Logger.Log(ex, "Error doing Times Clicked");
			}
		}
	}
}
