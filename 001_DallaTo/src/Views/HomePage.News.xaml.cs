/*
 * Code-behind for the home page that shows upcoming events as HTML, opens a list of nearby stops
 * on tap and routes map pin taps to detail pages. The view model is bound to the page, and the tap
 * handler reads its NearbyStops. Pin taps pick a station or bus stop page by the pin's Tag.
 */
using System;
using Essentials = Xamarin.Essentials;
using DallaTo.CustomComponents;
using DallaTo.Service;
using DallaTo.Models;
using DallaTo.Helpers;
using FormsImage = Xamarin.Forms.Image;
using Plugin.Media;
using DallaTo.SQLite;
using Newtonsoft.Json.Linq;
using DallaTo.Service.OpenTripPlanner;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// The same instance is the BindingContext and the source of NearbyStops, so replacing it
        /// would split what the page shows from what the tap handler reads.
        /// </summary>
        HomeViewModel viewModel = new HomeViewModel();
        public GestureRecognizer NBSGesture { get; set; }
        public HomePage()
        {
            InitializeComponent();
            BindingContext = viewModel;

            // get upcoming events
            htmlNewsSource.Html = DataService.GetUpcomingEvents();

            // Wraps the handler in a command so the recognizer can be attached to a view, passing
            // this page as sender and empty arguments.
            NBSGesture = new TapGestureRecognizer()
            {
                Command = new Command(() => showNBStopAsync(this, EventArgs.Empty))
            };
        }
        public async void showNBStopAsync(object sender, EventArgs e)
        {
            // An empty list shows a localized info alert instead of opening an empty page.
            if (viewModel.NearbyStops.Count != 0)
            {
                await App.Current.MainPage.Navigation.PushAsync(new NearbyStopPage(viewModel.NearbyStops), true);
            }
            else
            {
                await DisplayAlert(Helper.LangResources.GetValueByKey("Info"), Helper.LangResources.GetValueByKey("NoNearbyLocation"), "OK");
            }
        }
        
        protected void OnPushPinClicked(object sender, EventArgs e)
        {
            // Pins without a string Tag are ignored. The tag "station" loads a Station by pin Id,
            // and any other tag loads a StationDetail by its "Id" column.
            if (sender is CustomPushPin pushPin && pushPin.Tag is string tag)
            {
                if (tag.Equals("station"))
                {
                    //send to StationDetailsView
                    Station station = dbService.GetStation(pushPin.Id);
                    Navigation.PushAsync(new StationDetailPage(station));
                }
                else
                {
                    //send to BusStopDetailsView
                    StationDetail detail = (StationDetail)dbService.GetDataWithOneConstraint<StationDetail>("Id", pushPin.Id);
                    Navigation.PushAsync(new BusStationDetailPage(detail));
                }
            }
        }
    }
}
