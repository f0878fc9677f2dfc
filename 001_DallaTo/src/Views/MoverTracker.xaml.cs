/*
 * Shows mover stations on a page with two tabs, nearby and all routes, backed by one
 * MoverTrackerViewModel. The constructor creates the view model before InitializeComponent so the
 * XAML bindings see it, then wires tap gestures to the sort commands, the tab switcher and a map
 * page. Tapping a station pushes either a route-information page or a station page, depending on
 * the flag passed at construction. Each time the page appears without internet access, a
 * connection-lost page is pushed over it.
 */
using DallaTo.CustomComponents;
using DallaTo.Helpers;
using DallaTo.Models;
using DallaTo.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoverTracker : ContentPage
    {
        MoverTrackerViewModel vm;
        /// <summary>
        /// Set once in the constructor, this picks what a station tap opens: RouteInformation when
        /// true, the MoverStation page when false.
        /// </summary>
        bool showinfo;

        public MoverTracker(bool isinfo=false, int tab=0)
        {
            showinfo = isinfo;
            vm = new MoverTrackerViewModel();
            BindingContext = vm;
            // Only the default tab loads data here; for any other tab, showtab loads its list on
            // demand once the controls exist.
            if (tab == 0) vm.LoadAllCommand.Execute(null);

            InitializeComponent();
            SortButton.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    vm.SortByName.Execute(null);
                })
            });
            SortButton2.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    vm.SortByDistance.Execute(null);
                })
            });

            Button_Nearby.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    showtab(0);
                })
            });

            Button_AllRoutes.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    showtab(1);
                })
            });

            Button_Globe.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new MoverMap(-1));
                })
            });

            // This has to follow InitializeComponent, because showtab touches named controls that
            // do not exist before it.
            if (tab > 0) showtab(tab);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
                return;
            }
        }

        /// <summary>
        /// Every list and box is hidden first, so a tab value other than 0 or 1 leaves them all
        /// hidden. Each case reloads only when its list is null or empty, so switching back and
        /// forth does not fetch again.
        /// </summary>
        void showtab(int tab)
        {
            NearByResults.IsVisible = false;
            AllResults.IsVisible = false;
            NearByBox.IsVisible = false;
            AllBox.IsVisible = false;
            switch (tab)
            {
                case 0:
                    NearByResults.IsVisible = true;
                    NearByBox.IsVisible = true;
                    if (vm.NearBy == null || vm.NearBy.Count == 0) vm.LoadAllCommand.Execute(null);
                    NearByResults.Focus();
                    // The help texts tell screen-reader users which tab button is the selected
                    // one.
                    AutomationProperties.SetHelpText(Button_Nearby, "near by routes button, selected");
                    AutomationProperties.SetHelpText(Button_AllRoutes, "all routes button");
                    return;
                case 1:
                    AllResults.IsVisible = true;
                    AllBox.IsVisible = true;
                    if (vm.AllRoutes == null || vm.AllRoutes.Count == 0) vm.LoadAllCommand.Execute(null);
                    AllResults.Focus();
                    AutomationProperties.SetHelpText(Button_Nearby, "near by routes button");
                    AutomationProperties.SetHelpText(Button_AllRoutes, "all routes button, selected");
                    return;
            }
        }

        async void RouteTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast assumes the list items are Models.MoverStation. The full name keeps it
            // apart from the MoverStation page pushed below.
            Models.MoverStation tappedItem = (Models.MoverStation)e.Item;
            if (showinfo) await Navigation.PushAsync(new RouteInformation("Mover", -1, tappedItem.StationID));
            else await Navigation.PushAsync(new MoverStation(tappedItem.StationID, tappedItem.Station));
        }
        /// <summary>
        /// This does the same as RouteTapped, but for taps in the nearby list.
        /// </summary>
        async void NearByTapped(object sender, ItemTappedEventArgs e)
        {
            Models.MoverStation tappedItem = (Models.MoverStation)e.Item;
            if (showinfo) await Navigation.PushAsync(new RouteInformation("Mover", -1, tappedItem.StationID));
            else await Navigation.PushAsync(new MoverStation(tappedItem.StationID, tappedItem.Station));
        }
    }
}
