/*
 * Runs the STS transit page. Taps on the mover, bus and rail buttons swap the app's main page for
 * the matching transit page and unwind its navigation stack, and the STS Connect button pushes an
 * HTML page. The view model is bound once and starts loading info in the background during
 * construction. Each time the page appears, it shows a connection-lost page when offline, or else
 * reloads nearby data and rider alerts off the UI thread.
 */
using DallaTo.Helpers;
using DallaTo.ViewModels;
using Plugin.Geolocator;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Net;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransitSTS : ContentPage
    {

        /// <summary>
        /// Created once in the constructor and reused by OnAppearing, so both loads fill the same
        /// bound instance.
        /// </summary>
        TransitPageViewModel vm;
        public TransitSTS()
        {
            InitializeComponent();
            vm = new TransitPageViewModel();
            BindingContext = vm;

            Footer.ActivePage = "transit";

            App app = Application.Current as App;
            Button_Mover.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Sets the main page to the app's mover page, then unwinds that page's stack
                    // to its root; neither pop is awaited.
                    app.MainPage = app.Transitmover;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
                })
            });
            Button_Bus.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    app.MainPage = app.Transit;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
                })
            });
            Button_Rail.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    app.MainPage = app.Transitrail;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
                })
            });
            
            button_STSConnect.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => {
                    Navigation.PushAsync(new HtmlPage(true, "STS CONNECT", "STS Connect", null, null, null, null, null));
                })
            });

            // Runs on a thread-pool thread so the constructor returns without waiting for the
            // load.
            Task.Run(() => vm.LoadInfoCommand.Execute(null));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Checked on every appearance, so coming back while offline pushes ConnectionLost and
            // skips loading.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                //Connection to internet is not available
                Navigation.PushAsync(new ConnectionLost());
            }
            else
            {
                Task.Run(() =>
                {
                    vm.LoadNearByCommand.Execute(null);
                    vm.LoadRiderAlertsCommand.Execute(null);
                });
            }
        }
    }
}
