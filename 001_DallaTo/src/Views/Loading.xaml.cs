/*
 * Startup screen that checks connectivity, starts a location lookup and background fetches of
 * update and named settings data, then after three seconds replaces the main page with the App's
 * Home page.
 */
using System;
using System.Threading.Tasks;
using DallaTo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Loading : ContentPage
    {

        public Loading()
        {
            InitializeComponent();
            // start is not awaited, so the constructor returns at once while the sequence runs.
            start();
        }


        async Task start()
        {
            // Without internet access the ConnectionLost page is pushed and no data loading or
            // page switch happens.
            if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
                return;
            }

            DataStore.GetLocation();

            // The fetches run one after another on the thread pool, but nothing awaits this task,
            // so Home can appear before they finish.
            Task.Run(async () => {
                await DataStore.CheckMobileUpdates();
                await DataStore.GetAdditionalInfo("Rewards");
                await DataStore.GetAdditionalInfo("Link_iOS_EOC");
                await DataStore.GetAdditionalInfo("Link_iOS_Transitapp");
                await DataStore.GetAdditionalInfo("Link_Android_EOC");
                await DataStore.GetAdditionalInfo("Link_Android_TransitApp");
                await DataStore.GetAdditionalInfo("SafetyHotline");
            });
            await Task.Delay(3000);

            var app = Application.Current as App;
            // After Home becomes the main page, the two pops return its navigation stack to the
            // root page.
            app.MainPage = app.Home;

            app.MainPage.Navigation.PopAsync();
            app.MainPage.Navigation.PopToRootAsync();
       
           
        }
    }
}
