/*
 * Arrival board for one bus stop on one route. The constructor creates a BusStopViewModel, asks
 * the RAlert component's view model to check the route, starts loading arrivals and binds the
 * page. The arrivals list gets a row template built in code from page or application styles. Each
 * tap recognizer either runs a view model command or pushes a page for the map, schedule, service
 * updates or route details. Tapping an arrival opens the bus map on that vehicle, and each
 * appearing without Internet pushes ConnectionLost.
 */
using System;
using Xamarin.Forms;
using DallaTo.ViewModels;
using DallaTo.Helpers;
using DallaTo.Services;
using DallaTo.Models;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using DallaTo.CustomComponents;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusStop : ContentPage
    {
        BusStopViewModel vm;
     
        public BusStop(int route, int stopid, string title, string routename, string direction, int seq, string color)
        {
            InitializeComponent();
            // The shown title is the translated "ROUTE" word, a space, then the given title; for
            // example, title "21" ends in " 21".
            vm = new BusStopViewModel(route, stopid,routename, $"{TranslateExtension.Translate("ROUTE")} {title}", direction, seq, color);
            // RAlert's own view model receives the route number as text.
            RAlert.vm.CheckForRouteCommand.Execute(route.ToString());
            // Loading starts before BindingContext is set; the bindings read whatever the view
            // model holds when they attach on the next line.
            vm.LoadStationCommand.Execute(null);
            BindingContext = vm;
            ArrivalsList.ItemTemplate = CreateArrivalTemplate();

            // vm.RouteId is read at tap time, while the schedule handler below uses the
            // constructor's route, title, direction, stop id and seq captured here.
            Button_Map.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => await Navigation.PushAsync(new HtmlPage(true, TranslateExtension.Translate("ROUTE"), "Metrobus Route Map", vm.RouteId.ToString())))
            });
            
            Button_refresh.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => vm.LoadStationCommand.Execute(null))
            });
            Button_Schedule.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => await Navigation.PushAsync(new Services("Bus", title, route.ToString(), direction, stopid.ToString(), seq)))
            });
            // Opens the bus map with this stop's id and direction; StopClicked instead passes -1,
            // null and a vehicle name.
            Button_Globe.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Navigation.PushAsync(new BusRouteMap(vm.RouteId, null, "Bus", false, false, stopid, direction)))
            });
            // Passes 0 and the route id, where the rail station page passes 1 and null.
            Button_ServiceUpdates.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Navigation.PushAsync(new ServiceUpdates(0, vm.RouteId.ToString())))
            });

            Button_Removefav.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command( () => vm.RemoveFavoriteCommand.Execute(null))
            });
            
            Button_AddToFav.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => vm.AddFavoriteCommand.Execute(null))
            });
            
            Button_Detail.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Navigation.PushAsync(new RouteInformation("Bus" ,vm.RouteId)))
            });
        }
        /// <summary>
        /// e.Item must be a BusTracker, or the cast throws InvalidCastException.
        /// </summary>
        async void StopClicked(object sender, ItemTappedEventArgs e)
        {
            var b = (BusTracker)e.Item;
            Navigation.PushAsync(new BusRouteMap(vm.RouteId, null, "Bus", false, false, -1, null, b.VehicleName));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Checked on each appearing, so coming back to this page while offline also pushes
            // ConnectionLost on top of it.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
                return;
            }
        }

        /// <summary>
        /// Builds only the XAML: no view model, binding context, row template or tap handlers are
        /// set up.
        /// </summary>
        public BusStop ()
        {
            InitializeComponent ();
        }

        /// <summary>
        /// Looks in the page's resources first; on a miss it goes straight to the application
        /// dictionary's indexer.
        /// </summary>
        private object LookupResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// The factory runs once per created cell, so every row gets fresh views whose bindings
        /// resolve against that row's BusTracker: Color, VehicleName, Headsign and Estimate.
        /// </summary>
        private DataTemplate CreateArrivalTemplate()
        {
            return new DataTemplate(() =>
            {
                var colorStrip = new BoxView
                {
                    CornerRadius = new CornerRadius(5, 0, 5, 0),
                    WidthRequest = 11
                };
                // The colour strip and arrow are decorative and hidden from screen readers; the
                // four labels stay in the accessible tree.
                AutomationProperties.SetIsInAccessibleTree(colorStrip, false);
                // The route colour string goes through the converter registered as hexToColor.
                colorStrip.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("Color", converter: (IValueConverter)LookupResource("hexToColor")));

                var vehicleLabel = new LetterSpacingLabel
                {
                    LetterSpacing = 0.125f,
                    Style = (Style)LookupResource("stopLoc")
                };
                AutomationProperties.SetIsInAccessibleTree(vehicleLabel, true);
                vehicleLabel.SetBinding(Label.TextProperty, "VehicleName");

                var headsignLabel = new LetterSpacingLabel
                {
                    LetterSpacing = 0.125f,
                    Style = (Style)LookupResource("dirLoc")
                };
                AutomationProperties.SetIsInAccessibleTree(headsignLabel, true);
                headsignLabel.SetBinding(Label.TextProperty, "Headsign");

                var nameStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(10, 18, 0, 17),
                    HorizontalOptions = LayoutOptions.Start,
                    Children = { vehicleLabel, headsignLabel }
                };

                var estimateLabel = new Label
                {
                    Style = (Style)LookupResource("timeToArrival"),
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                AutomationProperties.SetIsInAccessibleTree(estimateLabel, true);
                estimateLabel.SetBinding(Label.TextProperty, "Estimate");

                // Fixed "MIN" text, placed under the estimate.
                var unitLabel = new LetterSpacingLabel
                {
                    LetterSpacing = 0.125f,
                    Text = "MIN",
                    Style = (Style)LookupResource("timeUnit"),
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, -1, 0, 0)
                };
                AutomationProperties.SetIsInAccessibleTree(unitLabel, true);

                // EndAndExpand takes the row's spare width and pushes the time block toward the
                // arrow.
                var timeStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { estimateLabel, unitLabel }
                };

                var arrow = new Image
                {
                    Source = "arrow_right",
                    HorizontalOptions = LayoutOptions.End,
                    HeightRequest = 30,
                    Margin = new Thickness(0, 0, 16, 0),
                    VerticalOptions = LayoutOptions.Center
                };
                AutomationProperties.SetIsInAccessibleTree(arrow, false);

                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { colorStrip, nameStack, timeStack, arrow }
                };

                // #20262B is the same colour as the rail rows' Color.FromRgb(32, 38, 43): 0x20 =
                // 32, 0x26 = 38, 0x2B = 43. The top margin of 10 spaces the cards apart.
                var card = new Frame
                {
                    CornerRadius = 5f,
                    Padding = new Thickness(0),
                    Margin = new Thickness(0, 10, 0, 0),
                    MinimumHeightRequest = 50,
                    BackgroundColor = Color.FromHex("#20262B"),
                    Content = row
                };

                return new ViewCell { View = card };
            });
        }
    }
}
