using Esri.ArcGISRuntime.Location;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Mapping.Popups;
using Esri.ArcGISRuntime.Navigation;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.Geometry;
using DallaTo.Helpers;
using DallaTo.Resx;
using DallaTo.Services;
using DallaTo.ViewModels;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    /// <summary>
    /// Represents the app's main page, with a listing of stops and services with any alert information.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Provides a binding context to represent the most recent data.
        /// </summary>
        public HomeViewModel HomePageModel { get; set; }      

        /// <summary>
        /// Accesses the previous selection index.
        /// </summary>
        protected int 
            previousIndex = 0;

        /// <summary>
        /// Gets the viewmodel counterpart to this view model.
        /// </summary>
        public HomeViewModel ViewModel => this.BindingContext as HomeViewModel;

        /// <summary>
        /// Called by Xamarin.Forms to create this instance.
        /// </summary>
        public HomePage()
        {          
            InitializeComponent();

            // Resolved from DependencyService rather than BindingContext, so it is not necessarily
            // the same instance the ViewModel property returns.
            HomePageModel = DependencyService.Get<HomeViewModel>();
        }

        /// <summary>
        /// Gets or sets an identifier for the dataset.
        /// </summary>
        public static string DatasetID { get; set; }

        Label _lblMessage;

        /// <summary>
        /// Gets or sets an instance of the main app control.
        /// </summary>
        public static AppShell AppShell { get; set; }

        /// <summary>
        /// A chained call to configure the collection view and refresh the location data.
        /// </summary>
        /// <param name="width">Device with in pixels.</param>
        /// <param name="height">Device height in pixels.</param>
        protected override async void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // OnSizeAllocated runs many times per layout. Reconfigure only when the width or
            // orientation changes, or on the first pass, before the label has been cached.
            if (width != _CurrentWidth || _CurrentOrientation != DeviceDisplay.MainDisplayInfo.Orientation || _lblMessage == null)
            {
                _CurrentWidth = width;
                _CurrentOrientation = DeviceDisplay.MainDisplayInfo.Orientation;

                // The label is looked up through StopLocationsView and cached, so the check above
                // skips later passes with the same size.
                _lblMessage = StopLocationsView.FindByName<Label>("lblMessage");
                // Hidden while data loads. OnDisappearing shows it again when no stop locations
                // are loaded.
                _lblMessage.IsVisible = false;

                // Landscape spaces items 20 units apart; portrait uses no spacing.
                if (_CurrentOrientation == DisplayOrientation.Landscape)
                    StopLocationsView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 20 };
                else
                    StopLocationsView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 0 };             

                // In an async void override an escaping exception cannot reach a caller, so
                // failures are shown as an alert.
                try
                {
                    await LocationData(false);
                }
                catch (Exception ex)
                {
                    await this.DisplayAlert(UIText.lblTransitSystems, $"{UIText.ErrorMsgText} - {ex.Message}", UIText.OKText);
                }
            }
        }

        /// <summary>
        /// Manages display orentation.
        /// </summary>
        private DisplayOrientation _CurrentOrientation;

        /// <summary>
        /// Manages window size.
        /// </summary>
        private double _CurrentWidth;

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // An empty or missing list gets a visible message instead of a scroll bar. The label
            // fades in over 500 ms.
            if(HomePageModel.TransitStopLocations == null || HomePageModel.TransitStopLocations.Count == 0)
            {
                StopLocationsView.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
                _lblMessage = StopLocationsView.FindByName<Label>("lblMessage");
                _lblMessage.IsVisible = true;
                _lblMessage.FadeTo(1, 500);
            }
        }

        /// <summary>
        /// Performs any post-render configuration.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // A non-forced load, so the view model may serve its most recent data.
            await LocationData(false);

            // The "enableMenuItems" message is sent only once a shell instance has been assigned.
            if (AppShell != null)
            {
                MyMessage myMessageHome = new MyMessage();
                myMessageHome.Title = "enableMenuItems";
                MessagingCenter.Send(this, "enableMenuItems", myMessageHome);
            }
        }

        /// <summary>
        /// A chained call to force a refresh.
        /// </summary>
        private async void RefreshHomePageData()
        {
            await LocationData(true);
        }

        /// <summary>
        /// Drives a data refresh.
        /// </summary>
        public async void RefreshHomePageData_Button()
        {
            await LocationData(true);
        }

        /// <summary>
        /// Refreshes all data gathered from the service endpoints.
        /// </summary>
        /// <param name="forceRefresh">Paramter to bypass most recent data.</param>
        /// <returns></returns>
        async Task LocationData(bool forceRefresh)
        {
            try
            {
                // The update must finish before ItemsSource is assigned, so the view binds to the
                // refreshed collection. forceRefresh set to true bypasses the most recent data.
                await HomePageModel.UpdateLocations(forceRefresh);

                StopLocationsView.ItemsSource = HomePageModel.TransitStopLocations;

                // Restores the scroll bar that OnDisappearing hides when the list is empty.
                StopLocationsView.VerticalScrollBarVisibility = ScrollBarVisibility.Default;

                System.Threading.Thread.Sleep(500);

                // The label stays null until OnSizeAllocated or OnDisappearing has looked it up.
                if (_lblMessage != null)
                    _lblMessage.IsVisible = false;
            }
            catch (Exception ex)
            {
                await this.DisplayAlert(UIText.lblTransitSystems, $"{UIText.ErrorMsgText} - {ex.Message}", UIText.OKText);
            }
        }

        /// <summary>
        /// Provides a reload page action.
        /// </summary>
        /// <param name="sender">Sending object.</param>
        /// <param name="e">Event parameters.</param>
        void OnRefreshLocations(object sender, EventArgs e)
        {
            // The command wraps a forced refresh; the page then also runs a non-forced load.
            HomePageModel.RefreshCommand(new 
            Command(RefreshHomePageData));

            LocationData(false);
        }
    }
}
