using System;
using DallaTo.CustomComponents;
using DallaTo.Models;
using DallaTo.Objects;
using DallaTo.ViewModels;
using Xamarin.Forms;

namespace DallaTo.Views
{
    public partial class TransitPage : ContentPage
    {
        public TransitPage()
        {
            InitializeComponent();
            this.Footer.footer = this;
            this.Footer.BarColor = "#002950";
            this.Footer.tabClick("BusStop");
            ((App)Application.Current).IDtemp = 0; // request information from all transit agencies for this page.
            ad1.AddHtmlAd("1647735474807");
            ad2.AddHtmlAd("1565817736262");

            // setup the footer highlight to the currnet page
            Footer.setButtonHighlight("Footer_BusStop");
            ((App)App.Current).checkLoadEvents();
        }

        private static DataTemplate CreateNearbyItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var tile = new NearByTile { TabIndex = 14 };
                tile.SetBinding(BindableObject.BindingContextProperty, ".");
                return new ViewCell { View = tile };
            });
        }

        async void onExitHelp(object sender, EventArgs arts)
        {
            overlayViz(false);
        }
        void overlayViz(bool status)
        {
        }
        void onClickTransit(object sender, EventArgs args)
        {
            var stack = (StackLayout)sender;
            foreach(var item in FilterMenu.Children)
            {
                ((StackLayout)item).Padding = new Thickness(0, 5, 0, 5);
                ((BoxView)((StackLayout)item).Children[2]).BackgroundColor = Xamarin.Forms.Color.White;
            }
            ((StackLayout)sender).Padding = new Thickness(0, 0, 0, 5);
            ((ImageButton)((StackLayout)sender).Children[1]).Source = ((ImageButton)((StackLayout)sender).Children[1]).Source;
            ((BoxView)((StackLayout)sender).Children[2]).BackgroundColor = (Xamarin.Forms.Color)App.Current.Resources["Color_MELVARIA_Red"];
            if (stack.StyleId.Equals("Button_Bus"))
            {
                ((LocalData)Application.Current.Properties["LocalData"]).SelectedListBusType = "Bus";
                ((LocalData)Application.Current.Properties["LocalData"]).SetKey("SelectedListBusType", "Bus");
            }
            if (stack.StyleId.Equals("Button_Rail"))
            {
                ((LocalData)Application.Current.Properties["LocalData"]).SelectedListBusType = "Rail";
                ((LocalData)Application.Current.Properties["LocalData"]).SetKey("SelectedListBusType", "Rail");
            }
            if (stack.StyleId.Equals("Button_Mover"))
            {
                ((LocalData)Application.Current.Properties["LocalData"]).SelectedListBusType = "Mover";
                ((LocalData)Application.Current.Properties["LocalData"]).SetKey("SelectedListBusType", "Mover");
            }
            if (stack.StyleId.Equals("Button_Sts"))
            {
                ((LocalData)Application.Current.Properties["LocalData"]).SelectedListBusType = "Sts";
                ((LocalData)Application.Current.Properties["LocalData"]).SetKey("SelectedListBusType", "Sts");
            }
            pageInit();
        }

        private void onButton_ServiceUpdates(object sender, EventArgs e)
        {
            (((App)Application.Current).pageRoot).DisplayPage(new PageServiceUpdates());
        }
        private void onButton_RiderAlerts(object sender, EventArgs e)
        {
            (((App)Application.Current).pageRoot).DisplayPage(new PageRiderAlerts());
        }

        private void onRouteInfo(object sender, EventArgs e)
        {
            (((App)Application.Current).pageRoot).DisplayPage(new PageRouteInformation());
        }
        private void onRefreshClick(object sender, EventArgs e)
        {
            pageInit();
        }
        private void onSystemMapClick(object sender, EventArgs e)
        {
            ((App)Application.Current).JumpToTopOfStack();
        }
        private void onBusTrackerClick(object sender, EventArgs e)
        {
            (((App)Application.Current).pageRoot).DisplayPage(new BusTracker());
        }
        private void onSeeAllNearby(object sender, EventArgs e)
        {
            
            ((App)Application.Current).dataManager.activeTransitListType = DataManager.TransitListType.NearBy;
            (((App)Application.Current).pageRoot).DisplayPage(new PageSelector((LocalData)Application.Current.Properties["LocalData"], "TransitPage"));
        }
        void linkGooglePlay(object sender, EventArgs args) {
            (((App)Application.Current).pageRoot).DisplayPage(new PageWeb() { EntryUri = new Uri((string)(((StackLayout)sender).AutomationId)) });
        }
        DataGopher downloader;
        
        void initNearby(LocalData local)
        {
            // pre-cache the nearby until we deprecate the full nearby display
            var dm2 = ((App)Application.Current).dataManager;
            downloader = new DataGopher(dm2);
            downloader.setCurrentLocation(local.CurrentLocation);
            downloader.download("http://transit.example/api/route/nearbyRoutes.php?key=YOUR_API_KEY&DeviceId=YOUR_DEVICE_ID&lat={0}&lng={1}&radius={2}", 5000);
            downloader.onSuccessfulDownload = (Action<string>)((ss) =>
            {
                downloader.ProcessTransit(null, null);
            });
            downloader.StartPolling(5000);
        }
        async void pageInit()
        {
            var dm = ((App)Application.Current).dataManager;
            
            downloader = new DataGopher(dm);
            // don't fire off a nearby request unless it's the current page.
            if(((App)Application.Current).pageRoot.CurrentPage is BusStopPage)
            {
                ((App)App.Current).pageRoot.IsBusy = true;
                if (LocalData.Current.CurrentLocation != new Plugin.Geolocator.Abstractions.Position())
                {
                    initNearby(LocalData.Current);
                }
            }

            // fire this off. when it's completed I'm hoping we would have had a location to evaluate too.
            _ = dm.tabRequestCache(((App)Application.Current).Get_DataLoadState());
            // wait for the location to send back some activity
            await ((App)Application.Current).dataManager.evaluateLocation();
            downloader.StartPolling();
        }

        public static async void LoadCachedNearby(DownloadManager dm)
        {
            // this sets initial state from cached data.
            DateTime start = DateTime.Now;
            DownloadManager.DataLoadState loadState = dm.Get_DataLoadState();
            while (loadState == DownloadManager.DataLoadState.Loading)
            {
                System.Threading.Thread.Sleep(100);
                loadState = dm.Get_DataLoadState();
                if ((DateTime.Now - start).TotalSeconds > 10) // something went wrong. the cache is gone.
                {
                    return;
                }
            }
            switch (loadState)
            {
                case DownloadManager.DataLoadState.FinishedSuccess:
                    await dm.processNearbyDataWithFilter();
                    break;

                case DownloadManager.DataLoadState.FinishedWithErrors:
                    break;
            }
            ((App)(App.Current)).ListDataLoading = false;
            return;
        }

        public static async void LoadCachedParkNRide(DownloadManager dm)
        {
            // this sets initial state from cached data.
            DateTime start = DateTime.Now;
            DownloadManager.DataLoadState loadState = dm.Get_DataLoadState();
            while (loadState == DownloadManager.DataLoadState.Loading)
            {
                System.Threading.Thread.Sleep(100);
                loadState = dm.Get_DataLoadState();
                if ((DateTime.Now - start).TotalSeconds > 10) // something went wrong. the cache is gone.
                {
                    return;
                }
            }
            switch (loadState)
            {
                case DownloadManager.DataLoadState.FinishedSuccess:
                    await dm.processParkAndRideListData();
                    await dm.processParkAndRideMvrListData();
                    break;

                case DownloadManager.DataLoadState.FinishedWithErrors:
                    break;
            }
            return;
        }

    }
}
