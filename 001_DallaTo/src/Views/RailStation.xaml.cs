/*
 * Arrival board for one rail station. The constructor creates a RailStationViewModel for the route
 * and title, starts loading, binds it and gives both arrival lists one row template built in code.
 * The tap recognizers scroll to the info section, run the favourite and refresh commands, or push
 * connecting routes, schedules, service updates and the train map. Tapping an arrival opens the
 * train map on that train, or on the station for scheduled and delayed rows. Each appearing
 * offline pushes ConnectionLost, and leaving the page sets the view model's CanContinue to false.
 */
using DallaTo.CustomComponents;
using DallaTo.Models;
using DallaTo.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace DallaTo.Views
{

    public partial class RailStation : ContentPage
    {
        // ViewModel
        RailStationViewModel vm;

        public RailStation(string route, string title)
        {
            InitializeComponent();

            // Create an instance of the  ViewModel
            vm = new RailStationViewModel(route, title);
            // Loading starts before the view model is bound; the bindings read its values when
            // BindingContext is set next.
            vm.LoadStationCommand.Execute(null);

            // bind the ViewModel to UI
            BindingContext = vm;
            // ArrivalsList and ArrivalsList2 share one DataTemplate, so CreateStationCell runs for
            // each cell either list creates.
            ArrivalsList.ItemTemplate = ArrivalsList2.ItemTemplate = new DataTemplate(CreateStationCell);

            // scroll to the info section
            InfoButton.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // Centres the info section in the scroll view, with animation.
                    await thescroll.ScrollToAsync(infosec, ScrollToPosition.Center, true);
                })
            });

            // connecting routes clicked
            Button_Connecting.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // The route argument is passed on as the station id here and as the Services
                    // id below.
                    await Navigation.PushAsync(new ConnectingRoutes(route, title));
                })
            });

            // schedule clicked
            Button_Schedule.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // Rail schedules carry no direction, stop id or sequence: null, null and 0.
                    await Navigation.PushAsync(new Services("Rail", title, route, null, null, 0));
                })
            });

            // service updates clicked
            Button_ServiceUpdatesRail.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // Passes 1 and no route id, where the bus stop page passes 0 and its route id.
                    await Navigation.PushAsync(new ServiceUpdates(1, null));
                })
            });

            // train tracker clicked
            Button_Globe.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Passes -1 with the route string, the same form StopClicked uses with
                    // vm.StationID for "SCH" and "DLY" rows.
                    Navigation.PushAsync(new TrainMap(-1, route));
                })
            });

            // remove favorite clicked
            Button_Removefav.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    vm.RemoveFavoriteCommand.Execute(null);
                })
            });

            Button_AddToFav.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    vm.AddFavoriteCommand.Execute(null);
                })
            });

            Button_refresh.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Refresh runs RefreshArrivalsCommand, not the LoadStationCommand used at
                    // start-up.
                    vm.RefreshArrivalsCommand.Execute(null);
                })
            });
        }

        private async void StopClicked(object sender, ItemTappedEventArgs e)
        {
            // get HomeNearBy from the event param e
            HomeNearBy item = (HomeNearBy)e.Item;

            // Only "SCH" and "DLY" open the map without a train. Any other vehicleid goes through
            // int.Parse, so it must be an integer string or a FormatException is thrown.
            if (item.vehicleid == "SCH" || item.vehicleid == "DLY")
            {
                // show the train map with no train selected
                Navigation.PushAsync(new TrainMap(-1, vm.StationID));
            }
            else
            {
                // show the train map with a train selected
                Navigation.PushAsync(new TrainMap(int.Parse(item.vehicleid), null));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // if we have lost internet connection, then tell the user so and leave the page
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
                return;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Runs on every disappearing, including when another page such as the train map is
            // pushed on top of this one.
            if (vm != null)
                vm.CanContinue = false;
        }

        /// <summary>
        /// Looks in the page's resources first, otherwise in the application dictionary through its
        /// indexer.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds one arrival row bound to a HomeNearBy: lowercase color, routedescription and
        /// direccion, plus HeadSign and TimeStr. Binding paths are case-sensitive, so these names
        /// must match the model exactly.
        /// </summary>
        private ViewCell CreateStationCell()
        {
            var colorBar = new BoxView
            {
                CornerRadius = new CornerRadius(5, 0, 5, 0),
                WidthRequest = 11
            };
            AutomationProperties.SetIsInAccessibleTree(colorBar, false);
            // The hex colour string goes through the converter registered as hexToColor.
            colorBar.SetBinding(VisualElement.BackgroundColorProperty, new Binding("color", converter: (IValueConverter)FindResource("hexToColor")));

            var routeLabel = new LetterSpacingLabel
            {
                LetterSpacing = 0.0625f,
                Style = (Style)FindResource("blueButtonText")
            };
            AutomationProperties.SetIsInAccessibleTree(routeLabel, true);
            routeLabel.SetBinding(Label.TextProperty, "routedescription");

            var headSignLabel = new LetterSpacingLabel
            {
                LetterSpacing = 0.125f,
                Style = (Style)FindResource("stopLoc")
            };
            AutomationProperties.SetIsInAccessibleTree(headSignLabel, true);
            headSignLabel.SetBinding(Label.TextProperty, "HeadSign");

            // Hidden unless one of the two triggers below matches.
            var airportIcon = new Image
            {
                Source = "icon_mia",
                IsVisible = false
            };
            AutomationProperties.SetIsInAccessibleTree(airportIcon, true);

            // A MultiTrigger applies its setter only while every condition holds: direccion equal
            // to "Northbound" and routedescription equal to "Orange Line". An Orange Line row
            // headed "Southbound", or any other line headed "Northbound", keeps the icon hidden.
            var northboundTrigger = new MultiTrigger(typeof(Image));
            northboundTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("direccion"), Value = "Northbound" });
            northboundTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("routedescription"), Value = "Orange Line" });
            northboundTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            airportIcon.Triggers.Add(northboundTrigger);

            // Same test for "Departing Northbound". Values are compared as exact strings, so any
            // other wording or casing leaves the icon hidden.
            var departingTrigger = new MultiTrigger(typeof(Image));
            departingTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("direccion"), Value = "Departing Northbound" });
            departingTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("routedescription"), Value = "Orange Line" });
            departingTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            airportIcon.Triggers.Add(departingTrigger);

            var headSignRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            headSignRow.Children.Add(headSignLabel);
            headSignRow.Children.Add(airportIcon);

            // FillAndExpand lets the route text take the width left beside the time block and the
            // arrow.
            var routeInfo = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(10, 5, 0, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            routeInfo.Children.Add(routeLabel);
            routeInfo.Children.Add(headSignRow);

            var timeLabel = new Label
            {
                Style = (Style)FindResource("timeToArrival"),
                HorizontalOptions = LayoutOptions.End
            };
            AutomationProperties.SetIsInAccessibleTree(timeLabel, true);
            timeLabel.SetBinding(Label.TextProperty, "TimeStr");

            // Fixed "MIN" unit under the time.
            var unitLabel = new LetterSpacingLabel
            {
                LetterSpacing = 0.125f,
                Text = "MIN",
                Style = (Style)FindResource("timeUnit"),
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, -1, 0, 0)
            };
            AutomationProperties.SetIsInAccessibleTree(unitLabel, true);

            var timeInfo = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            timeInfo.Children.Add(timeLabel);
            timeInfo.Children.Add(unitLabel);

            var arrow = new Image
            {
                Source = "arrow_right",
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 30,
                Margin = new Thickness(0, 0, 16, 0),
                VerticalOptions = LayoutOptions.Center
            };
            AutomationProperties.SetIsInAccessibleTree(arrow, false);

            // Left to right: colour bar, route and headsign, time, arrow.
            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            row.Children.Add(colorBar);
            row.Children.Add(routeInfo);
            row.Children.Add(timeInfo);
            row.Children.Add(arrow);

            // Color.FromRgb(32, 38, 43) is #20262B, the bus rows' card colour; the margin of 5
            // above and below spaces the cards.
            var card = new Frame
            {
                MinimumHeightRequest = 50,
                CornerRadius = 5,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 5, 0, 5),
                BackgroundColor = Color.FromRgb(32, 38, 43),
                Content = row
            };

            return new ViewCell { View = card };
        }
    }
}
