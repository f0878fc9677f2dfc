/*
 * Shows service updates on three tabs (bus, rail and mover) through a ServiceUpdatesViewModel that
 * the constructor builds with an optional route and asks to load its lists before the first tab is
 * shown. Tapping a tab header calls showtab, which hides every result list and tab bar, shows the
 * chosen pair, records the tab in the view model and updates the accessibility help text. Tapping
 * an update opens its HTML in an HtmlPage with a dark style appended. Appearing without internet
 * access pushes a ConnectionLost page.
 */
using DallaTo.CustomComponents;
using DallaTo.Models;
using DallaTo.Services;
using DallaTo.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceUpdates : ContentPage
    {
        ServiceUpdatesViewModel vm;
        /// <summary>
        /// A null tab opens the bus tab (0). A non-null route hides the filter menu.
        /// </summary>
        public ServiceUpdates(int? tab, string route = null)
        {
            InitializeComponent();
            vm = new ServiceUpdatesViewModel(route);
            BindingContext = vm;

            Button_Bus.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Xamarin.Forms.Command(() => { showtab(0); }) });
            Button_Rail.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Xamarin.Forms.Command(() => { showtab(1); }) });
            Button_Mover.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Xamarin.Forms.Command(() => { showtab(2); }) });

            // The raw tab, which may be null, goes to the load command before showtab runs, so
            // loading starts before any list is made visible.
            vm.LoadListsCommand.Execute(tab);
            if (route != null) { FilterMenu.IsVisible = false; }
            showtab(tab ?? 0);
        }

        async void ServiceTapped(object sender, ItemTappedEventArgs e)
        {
            // Only iOS gets the 40px body font. It is appended after the dark style block, so both
            // rules reach the HtmlPage.
            var style = Device.RuntimePlatform == Device.iOS ? "<style>body{font-size:40px}</style>" : "";
            ServiceUpdateModel item = ((ServiceUpdateModel)e.Item);
            await Navigation.PushAsync(new HtmlPage (false, "UPDATE DETAILS", item.ServiceUpdate + "<style>body { background-color:#20262b;color:white;font-family:Arial } </style>" + style));
        }


        void showtab(int tab)
        {
            // The tab is stored before vm.ShowTab is called in the switch, so the view model works
            // on the newly chosen tab. NoData is cleared on every switch.
            vm.tab = tab;
            vm.NoData = false;
            BusResults.IsVisible = false;
            RailResults.IsVisible = false;
            MoverResults.IsVisible = false;
            Button_BusBar.IsVisible = false;
            Button_RailBar.IsVisible = false;
            Button_MoverBar.IsVisible = false;

            // Any value other than 0, 1 or 2 leaves every list and bar hidden and records no
            // counter.
            switch (tab)
            {
                case 0:
                    // This also counts the initial tab the constructor shows, not only taps.
                    DataStore.AppCounter("Service Updates", "Bus");
                    BusResults.IsVisible = true;
                    vm.ShowTab();
                    Button_BusBar.IsVisible = true;
                    AutomationProperties.SetHelpText(Button_Bus, "metrobus service updates button, active");
                    AutomationProperties.SetHelpText(Button_Rail, "metrorail service updates button");
                    AutomationProperties.SetHelpText(Button_Mover, "metromover service updates button");
                    break;
                case 1:
                    DataStore.AppCounter("Service Updates", "Rail");
                    RailResults.IsVisible = true;
                    Button_RailBar.IsVisible = true;
                    vm.ShowTab();
                    AutomationProperties.SetHelpText(Button_Bus, "metrobus service updates button");
                    AutomationProperties.SetHelpText(Button_Rail, "metrorail service updates button, active");
                    AutomationProperties.SetHelpText(Button_Mover, "metromover service updates button");
                    break;
                case 2:
                    DataStore.AppCounter("Service Updates", "Mover");
                    Button_MoverBar.IsVisible = true;
                    MoverResults.IsVisible = true;
                    vm.ShowTab();
                    AutomationProperties.SetHelpText(Button_Bus, "metrobus service updates button");
                    AutomationProperties.SetHelpText(Button_Rail, "metrorail service updates button");
                    AutomationProperties.SetHelpText(Button_Mover, "metromover service updates button, active");
                    break;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var HasInternet = Connectivity.NetworkAccess == NetworkAccess.Internet;
            if (!HasInternet)
            {
                // The push is not awaited, and it repeats each time the page reappears while still
                // offline.
                Navigation.PushAsync(new ConnectionLost());
            }
        }

    }
}
