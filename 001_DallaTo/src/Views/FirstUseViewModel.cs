/*
 * A view model that starts the app once SelectedPosition is set to 5. Starting asks for
 * location-when-in-use permission through DataStore and shows an alert if it is not granted. It
 * then makes Home the main page, or makes Transit the main page if the request throws.
 */
using System;
using System.Threading.Tasks;
using DallaTo.ViewModels;
using DallaTo.Services;

using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Security;
using Esri.ArcGISRuntime.Portal;
using Esri.ArcGISRuntime.Tasks.Geocoding;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace DallaTo.Views {
    public class FirstUseViewModel : BaseViewModel
    {
       
        private int pos = 0;
        public Command StartCommand;
        public int SelectedPosition
        {
            get => pos;
            set
            {
                SetProperty(ref pos, value);
                // The check runs after SetProperty and outside its result, so setting 5 again
                // starts again even when the value is unchanged.
                if (pos == 5) StartCommand.Execute(null);
            }
        }

        public FirstUseViewModel()
        {
            StartCommand = new Command(async () => await Start_Clicked());
        }

        //Function to check for necessary permissions
        public async Task<PermissionStatus> CheckAndRequestLocationPermission()
        {
            PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (status == PermissionStatus.Granted)
                return status;

            // On iOS a denied permission is returned as is, without asking again.
            if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
                return status;

            Permissions.ShouldShowRationale<Permissions.LocationWhenInUse>();

            status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            return status;
        }

        async Task Start_Clicked()
        {
            App app = App.Current as App;

            try
            {
                PermissionStatus status = await DataStore.CheckAndRequestPermissionAsync<Permissions.LocationWhenInUse>(new Permissions.LocationWhenInUse());
                // A refusal only produces the alert; the code still goes on to the Home page.
                if (status != PermissionStatus.Granted)
                {
                    await app.MainPage.DisplayAlert("Location",
                        "Access to Location is necesary for most functionalities on this app. Please grant them in your device settings",
                        "Ok");
                }

                // The main page is replaced before the pops, so both pops work on the new page's
                // navigation stack, and neither pop is awaited.
                app.MainPage = app.Home;
                app.MainPage.Navigation.PopAsync();
                app.MainPage.Navigation.PopToRootAsync();
            }
            catch
            {
                await app.MainPage.DisplayAlert("Error",
                    "There was an error requesting location services. Please ensure that your location settings allows requesting permissions for initial use. ",
                    "Ok");

                // Any exception from the permission request or the alert lands here and shows the
                // Transit page instead of Home.
                app.MainPage = app.Transit;
                app.MainPage.Navigation.PopAsync();
                app.MainPage.Navigation.PopToRootAsync();
            }
        }
    }
}
