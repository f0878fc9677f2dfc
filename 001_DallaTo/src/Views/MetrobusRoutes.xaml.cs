/*
 * Shows a page with two switchable lists of bus routes, one of nearby routes and one of all
 * routes, both bound to a view model created here. Tapping either tab button calls showtab, which
 * shows one list, loads its data the first time it is empty and updates the screen-reader help
 * text. Tapping a route opens either its information page or its stops page, depending on the flag
 * given to the constructor.
 */
using System;
using DallaTo.Models;
using DallaTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MetrobusRoutes : ContentPage
    {
        /// <summary>
        /// Set once in the constructor; chooses which page a route tap opens.
        /// </summary>
        bool showInfo;
        MetrobusRoutesViewModel vm;

        public MetrobusRoutes(bool isInfo = false, int tab = 0)
        {
            this.showInfo = isInfo;
            this.vm = new MetrobusRoutesViewModel();
            this.BindingContext = this.vm;

            // The nearby list is the tab shown by default, so its data is requested up front, and
            // only when nothing is loaded yet.
            if (vm.NearBy == null || vm.NearBy.Count == 0)
            {
                this.vm.LoadNearByCommand.Execute(null);
            }

            // The named elements used below are assigned by this call, so they are null before it.
            InitializeComponent();

            this.Button_Nearby.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => showtab(0))
            });
            this.Button_AllRoutes.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => showtab(1))
            });

            // Tab 0 is the layout the page starts with, so only other values switch; for example,
            // 1 opens on all routes, and any value other than 0 or 1 leaves both lists hidden.
            if (tab > 0)
            {
                this.showtab(tab);
            }
        }

        private void showtab(int tab) {

            // Everything is hidden first, so after the switch only the chosen list and its box are
            // visible.
            this.NearByResults.IsVisible = false;
            this.AllResults.IsVisible = false;

            this.NearByBox.IsVisible = false;
            this.AllBox.IsVisible = false;

            switch (tab)
            {
                case 0:

                    this.NearByResults.IsVisible = true;
                    this.NearByBox.IsVisible = true;

                    // Loading only when the list is empty means returning to a tab does not fetch
                    // again.
                    if (vm.NearBy == null || vm.NearBy.Count == 0)
                    {
                        this.vm.LoadNearByCommand.Execute(null);
                    }

                    NearByResults.Focus();

                    AutomationProperties.SetHelpText(Button_Nearby, "near by routes button, selected");
                    AutomationProperties.SetHelpText(Button_AllRoutes, "all routes button");

                    break;
                case 1:

                    this.AllResults.IsVisible = true;
                    this.AllBox.IsVisible = true;

                    if (vm.AllRoutes == null || vm.AllRoutes.Count == 0)
                    {
                        this.vm.LoadAllCommand.Execute(null);
                    }

                    AllResults.Focus();

                    AutomationProperties.SetHelpText(Button_Nearby, "near by routes button");
                    AutomationProperties.SetHelpText(Button_AllRoutes, "all routes button,selected");


                    break;
            }
        }


        async void RouteTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast assumes the list holds Route items; any other item type throws here.
            Route route = (Route)e.Item;

            if (this.showInfo)
            {
                await Navigation.PushAsync(new RouteInformation("Bus", route.RouteID));
            }
            else
            {
                await Navigation.PushAsync(new RouteStops(route.RouteID,
                    route.RouteAlias,
                    route.RouteColor));
            }
        }


        async void NearByTapped(object sender, ItemTappedEventArgs e)
        {
            NearByModel route = (NearByModel)e.Item;

            if (this.showInfo)
            {
                await Navigation.PushAsync(new RouteInformation("Bus", route.route));
            }
            else
            {
                await Navigation.PushAsync(new RouteStops(route.route,
                    route.alias,
                    route.RouteColor));
            }
        }
    }
}
