/*
 * Code-behind for the home screen. It binds a HomeViewModel and builds the list templates in code.
 * It restores the last selected tab from Application.Current.Properties and shows one of three
 * panels: nearby, history or favorites. Each time the page appears, it checks connectivity, may
 * refresh wallet passes in the background, and re-shows the remembered tab. Tap handlers read the
 * tapped item's type string ("Bus", "Mover", "Rail") and push the matching detail page, or swap
 * the app's root page. The fields `vm`, `lastab` and `lastrefreshed` are the state these handlers
 * share.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DallaTo.ViewModels;
using DallaTo.Services;
using DallaTo.Models;
using DallaTo.Helpers;

using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI.Controls;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Tasks.NetworkAnalysis;
using Esri.ArcGISRuntime.Symbology;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class HomePage : ContentPage
    {
        
        /// <summary>
        /// The binding context for the page. Every load and refresh goes through its commands, and
        /// `From`, `Destination` and `twhotline` are read from it directly.
        /// </summary>
        HomeViewModel vm;
        /// <summary>
        /// The selected tab is kept as a string: "0" nearby, "1" history, "2" favorites. The same
        /// strings come from the filter Picker's `SelectedIndex.ToString()` and are stored under
        /// the "HomeLastTab" property key.
        /// </summary>
        string lastab = "0";
        /// <summary>
        /// Starts at DateTime.MinValue, so on the first appearance `lastrefreshed.AddHours(1)` is
        /// earlier than now and the wallet passes are always loaded.
        /// </summary>
        DateTime lastrefreshed;
        private string[] icons = new string[] {"arrow_down_s_line",
             "arrow_right_s_line", "arrow_up_s_line"};

        public HomePage()
        {
            InitializeComponent();
            vm = new HomeViewModel();
            BindingContext = vm;
            // The factory runs once per history cell and passes this page as the only parent. The
            // template's resource lookup therefore searches the page's Resources before the
            // application's.
            HistoryResults.ItemTemplate = new DataTemplate(() => new HistoryItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate());
            // One DataTemplate is shared by the three favorites lists. Its factory still builds a
            // separate cell for every item.
            FavBusList.ItemTemplate = FavRailList.ItemTemplate = FavMoverList.ItemTemplate = CreateStopItemTemplate();

            // The stored value is an object, so it is converted with ToString. Any exception there
            // is swallowed and the tab stays at "0".
            if (Application.Current.Properties.ContainsKey("HomeLastTab")) {
                try { lastab = Application.Current.Properties["HomeLastTab"].ToString(); }
                catch { }
            }
            Footer.ActivePage = "home";

            //Clicks

            Button_SeeAllNearby.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // With location enabled, the full nearby route list is pushed onto the
                    // navigation stack. Otherwise the app's root page is replaced with its Transit
                    // page, which leaves this navigation stack.
                    if (vm.HasLocationOn)
                    {
                        Navigation.PushAsync(new MetrobusRoutes(false, 0));
                    }
                    else {
                        var app = (App)Application.Current;
                        app.MainPage = app.Transit;
                    }
                })
            });


            //Scrollto top
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Device.RuntimePlatform == "Android")
                {
                    // Runs on the main thread after construction and animates the scroll view back
                    // to its top.
                    await thescroll.ScrollToAsync(0, 0, true);
                }
                else
                {
                    await thescroll.ScrollToAsync(0, 0, true);
                }
            });
            
            // Alert checking is started once, when the page is constructed, not on every
            // appearance.
            RAlert.vm.CheckAlertsCommand.Execute(null);
        }

        /// <summary>
        /// Runs on every appearance. Any exception in the body is swallowed, so a failure part-way
        /// skips the remaining steps without notice.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {

                base.OnAppearing();

                // Without internet access, the ConnectionLost page is pushed and the method
                // returns early. The wallet refresh and the tab restore are skipped until the page
                // appears again.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    Navigation.PushAsync(new ConnectionLost());
                    return;
                }

                vm.CheckPopup();
               
                // The wallet check runs on a thread-pool thread, so the appearance does not wait
                // for the passes to load.
                Task.Run(delegate
                {
                    DateTime lasttime = DateTime.Now;
                    // Refreshes when the last refresh is more than an hour old, when no pass is
                    // active, or at any minute of the 2 o'clock hour. Example: last refresh 10:00,
                    // pass active; at 10:30 nothing happens, at 11:01 passes reload.
                    if (lastrefreshed.AddHours(1) < lasttime || !Wallet.vm.HasActive || lasttime.Hour == 2)
                    {
                        // The timestamp is set before the load command runs, so it records when
                        // the refresh began, not when it finished.
                        lastrefreshed = lasttime;
                        Wallet.vm.LoadActivePassesCommand.Execute(null);
                    }
                });
                
                // Re-applies the remembered tab, which also reloads that tab's data.
                showtab(lastab);
            }
            catch { }
            
        }


        /// <summary>
        /// Hides all three result panels and boxes, stores the tab in both the app properties and
        /// `lastab`, then shows only the requested one. Any value other than "0", "1" or "2" (for
        /// example "-1" from a Picker with no selection) leaves every panel hidden.
        /// </summary>
        void showtab(string tab)
        {
            NearByResults.IsVisible= false;    HistoryResults.IsVisible= false;FavResults.IsVisible= false;
            NearbyBox.IsVisible= false;     HistoryBox.IsVisible= false;     FavBox.IsVisible= false;
            Application.Current.Properties["HomeLastTab"] = tab;
            lastab = tab;
            switch (tab)
            {
                case "0":
                    // Nearby data loads on a background thread, so the panel becomes visible
                    // before its results arrive.
                    Task.Run(delegate
                    {
                        vm.LoadNearByCommand.Execute(null);
                    });
                    NearByResults.IsVisible = true; NearbyBox.IsVisible = true;
                    NearByResults.Focus();
                    // Help texts tell screen readers which of the three buttons is selected. Each
                    // case sets all three so the previous "selected" text is cleared.
                    AutomationProperties.SetHelpText(Button_Nearby, "nearby transit elements button, selected");
                    AutomationProperties.SetHelpText(Button_Favorites, "favorites button");
                    AutomationProperties.SetHelpText(Button_History, "history button");
                    break;
                case "1":
                    // History and favorites share one load command, which runs synchronously on
                    // the calling thread.
                    vm.LoadFavHistoryCommand.Execute(null);
                    HistoryResults.IsVisible = true; HistoryBox.IsVisible = true;
                    HistoryResults.Focus();
                    AutomationProperties.SetHelpText(Button_Nearby, "nearby transit elements button");
                    AutomationProperties.SetHelpText(Button_Favorites, "favorites button");
                    AutomationProperties.SetHelpText(Button_History, "history button, selected");
                    break;
                case "2":
                    vm.LoadFavHistoryCommand.Execute(null);
                    FavResults.IsVisible = true; FavBox.IsVisible = true;
                    FavResults.Focus();
                    AutomationProperties.SetHelpText(Button_Nearby, "nearby transit elements button");
                    AutomationProperties.SetHelpText(Button_Favorites, "favorites button, selected");
                    AutomationProperties.SetHelpText(Button_History, "history button");
                    break;
            }
        }




        /// <summary>
        /// Opens the account page on the navigation stack.
        /// </summary>
        void Profile_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new MyAccount());
        }

        void Current_Location_Button(object sender, EventArgs e)
        {
            // "My Location" is the sentinel that Directions_Clicked checks to use the device
            // position as the origin.
            vm.From = "My Location";
        }

        /// <summary>
        /// Only "0" reloads nearby data. Every other tab value reloads history and favorites.
        /// </summary>
        void Button_Refresh_Tapped(object sender, EventArgs e)
        {
            if (lastab == "0")
            {
                vm.LoadNearByCommand.Execute(null);
            }
            else
            {
                vm.LoadFavHistoryCommand.Execute(null);
            }
        }

        void NearbyButton_Tapped(object sender, EventArgs e)
        {
            showtab("0");
        }

        void HistoryButton_Tapped(object sender, EventArgs e)
        {
            showtab("1");
        }

        void Favorites_Tapped(object sender, EventArgs e)
        {
            showtab("2");
        }

        /// <summary>
        /// The order of the translated labels must match the tab strings: index 0 nearby, 1
        /// history, 2 favorites.
        /// </summary>
        void FilterLoad(object sender, EventArgs e)
        {
            ((Picker)sender).ItemsSource = new[] { "NEARBY".Translate(), "HISTORY".Translate(), "FAVORITES".Translate() };
        }

        void Filter_ActivateFilter(object sender, EventArgs e)
        {
            // The selected index becomes the tab string directly, e.g. index 2 becomes "2" for
            // favorites.
            showtab(((Picker)sender).SelectedIndex.ToString());
        }

        void Wallet_Tapped(object sender, EventArgs e)
        {
            // Only switches the app's root page to the Wallet when there is no active pass.
            // Otherwise the tap does nothing here.
            if (!Wallet.vm.HasActive)
            {
                var app = (App)Application.Current;
                app.MainPage = app.Wallet;
            }
        }

        void Button_GrantAccess_Clicked(object sender, EventArgs e)
        {
            // Reloads nearby data after the user grants access.
            vm.LoadNearByCommand.Execute(null);
        }


        /// <summary>
        /// Builds origin and destination strings and opens the trip planner page with them.
        /// </summary>
        async void Directions_Clicked(object sender, EventArgs e)
        {
            string origin = "";
            string destination;
            if (vm.From == "My Location")
            {
                Location loc = await DataStore.GetLocation();
                // Invariant culture keeps '.' as the decimal separator and ',' free as the pair
                // separator, e.g. "1.5,-2.25" even on a comma-decimal locale.
                origin = loc.Latitude.ToString(CultureInfo.InvariantCulture)+","+loc.Longitude.ToString(CultureInfo.InvariantCulture);
            }
            else {
                // A null origin or destination becomes an empty string before it is passed on.
                origin =  vm.From ?? "";
            }
            destination = vm.Destination ?? "";
            await Navigation.PushAsync(new HtmlPage(true, "TRIP PLANNER", "Trip Planner", origin, destination, null, null, null));
        }

        void Report_Clicked(object sender, EventArgs e)
        {
            // Opens the report page on the navigation stack.
            Navigation.PushAsync(new TransitWatch());
        }

        void Call_Hotline(object sender, EventArgs e)
        {
            // Dials only when a hotline number is present. NotSupportedException, raised where the
            // device cannot place calls, is caught so the tap has no effect.
            if (!string.IsNullOrEmpty(vm.twhotline)) {
                try
                {
                    PhoneDialer.Open(vm.twhotline);
                }
                catch (NotSupportedException)
                {
                }
            }
            
        }

        /// <summary>
        /// Opens a live map for the tapped nearby vehicle. "SCH" and "DLY" vehicle ids are treated
        /// as having no trackable vehicle: buses then pass a null vehicle id with the final flag
        /// true, and rail passes -1 plus the stop id.
        /// </summary>
        async void NearTapped(object sender, ItemTappedEventArgs e)
        {

            try
            {
                var vehicle = (HomeNearBy)e.Item;
                if (vehicle.type == "Bus")
                {
                    if (vehicle.vehicleid != "SCH" && vehicle.vehicleid != "DLY")
                    {
                        await Navigation.PushAsync(new BusRouteMap(0, vehicle.routeid, "Bus", false, false, 0, vehicle.direccion, vehicle.vehicleid, false));
                    }
                    else
                    {
                        await Navigation.PushAsync(new BusRouteMap(0, vehicle.routeid, "Bus", false, false, 0, vehicle.direccion, null, true));
                    }
                }
                else if (vehicle.type == "Mover")
                {
                    // Mover and live rail ids are parsed as integers. A non-numeric id throws, and
                    // the catch below ends the handler without navigating.
                    await Navigation.PushAsync(new MoverMap(Int32.Parse(vehicle.vehicleid), null));
                }
                else if (vehicle.type == "Rail")
                {
                    if (vehicle.vehicleid == "SCH" || vehicle.vehicleid == "DLY")
                    {
                        await Navigation.PushAsync(new TrainMap(-1, vehicle.stopid));
                    }
                    else
                    {
                        await Navigation.PushAsync(new TrainMap(Int32.Parse(vehicle.vehicleid), null));
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Opens the stop or station page for a tapped favorite or history entry. The checks are
        /// separate ifs, but one Type string can match only one of them.
        /// </summary>
        async void Route_Tapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var stop = (FavHistory)e.Item;
                if (stop.Type == "Bus")
                {
                    // The route id is passed both as-is and as a string, together with the stop
                    // id, name, direction, sequence and color of the saved entry.
                    await Navigation.PushAsync(new BusStop(stop.RouteID, stop.StopID, stop.RouteID.ToString(), stop.Name, stop.Direction, stop.StopSequence, stop.Color));
                }
                if (stop.Type == "Mover")
                {
                    await Navigation.PushAsync(new MoverStation(stop.StationID, stop.Name));
                }
                if (stop.Type == "Rail")
                {
                    await Navigation.PushAsync(new RailStation(stop.StationID, stop.Name));
                }
            }
            catch { }
        }

        /// <summary>
        /// Opens the route or station list for a tapped nearby entry. For Mover and Rail, `routeid`
        /// is passed as the station id and `routedescription` as its name.
        /// </summary>
        async void Nearby_Tapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var stop = (HomeNearBy)e.Item;
                if (stop.type == "Bus")
                {
                    // A bus route id is parsed as an integer. Failure is swallowed by the catch,
                    // so no page opens.
                    await Navigation.PushAsync(new RouteStops(Int32.Parse(stop.routeid), stop.routedescription, stop.color, false, null, null, null, 0, null));
                }
                if (stop.type == "Mover")
                {
                    await Navigation.PushAsync(new MoverStation(stop.routeid, stop.routedescription));
                }
                if (stop.type == "Rail")
                {
                    await Navigation.PushAsync(new RailStation(stop.routeid, stop.routedescription));
                }
            }
            catch { }
        }

        /// <summary>
        /// Saves the entered destination under the "WhereTo" preference, then reuses the directions
        /// handler. That handler is async void and not awaited, so this method returns at its first
        /// await.
        /// </summary>
        private void planatrip_Clicked(object sender, EventArgs e)
        {
            Preferences.Set("WhereTo", destinationEntry.Text);
            Directions_Clicked(sender, e);
        }

        /// <summary>
        /// Looks in the page's own Resources first, then falls back to the application-level
        /// dictionary.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds a favorites row: a colored side marker, a stack of route, name and direction
        /// labels, and a right arrow, wrapped in a rounded Frame inside a ViewCell.
        /// </summary>
        private DataTemplate CreateStopItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var colorMarker = new BoxView
                {
                    CornerRadius = new CornerRadius(5, 0, 5, 0),
                    WidthRequest = 11
                };
                AutomationProperties.SetIsInAccessibleTree(colorMarker, false);
                // The item's Color value goes through the "hexToColor" converter resource to
                // become the marker's background.
                colorMarker.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("Color", converter: (IValueConverter)FindResource("hexToColor")));

                var routeLabel = new Label
                {
                    Style = (Style)FindResource("stopLoc")
                };
                AutomationProperties.SetIsInAccessibleTree(routeLabel, true);
                routeLabel.SetBinding(Label.TextProperty, new Binding("RouteID"));
                // A single-condition MultiTrigger hides the route label whenever the bound RouteID
                // matches "0", so entries without a route show only name and direction.
                var hideWhenNoRoute = new MultiTrigger(typeof(Label));
                hideWhenNoRoute.Conditions.Add(new BindingCondition
                {
                    Binding = new Binding("RouteID"),
                    Value = "0"
                });
                hideWhenNoRoute.Setters.Add(new Setter
                {
                    Property = VisualElement.IsVisibleProperty,
                    Value = false
                });
                routeLabel.Triggers.Add(hideWhenNoRoute);

                var nameLabel = new Label
                {
                    Style = (Style)FindResource("stopLoc")
                };
                AutomationProperties.SetIsInAccessibleTree(nameLabel, true);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

                var directionLabel = new Label
                {
                    Style = (Style)FindResource("dirLoc"),
                    VerticalOptions = LayoutOptions.Center
                };
                AutomationProperties.SetIsInAccessibleTree(directionLabel, true);
                directionLabel.SetBinding(Label.TextProperty, new Binding("TranslatedDirection"));

                var infoStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(10, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.Start
                };
                infoStack.Children.Add(routeLabel);
                infoStack.Children.Add(nameLabel);
                infoStack.Children.Add(directionLabel);

                // The arrow and its container are given help texts so screen readers announce the
                // row as leading to more detail.
                var arrowImage = new Image
                {
                    Source = ImageSource.FromFile("arrow_right"),
                    HeightRequest = 30,
                    Margin = new Thickness(0, 0, 16, 0),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };
                AutomationProperties.SetIsInAccessibleTree(arrowImage, true);
                AutomationProperties.SetHelpText(arrowImage, "arrow pointing to the right");

                var arrowStack = new StackLayout
                {
                    Padding = new Thickness(0, 0, 3, 0),
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                AutomationProperties.SetIsInAccessibleTree(arrowStack, true);
                AutomationProperties.SetHelpText(arrowStack, "tap to access more details about this station or bus stop");
                arrowStack.Children.Add(arrowImage);

                var rowStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                rowStack.Children.Add(colorMarker);
                rowStack.Children.Add(infoStack);
                rowStack.Children.Add(arrowStack);

                // The Frame's minimum height of 90 and top margin of 5 give each row its card
                // spacing in the list.
                var frame = new Frame
                {
                    CornerRadius = 5,
                    MinimumHeightRequest = 90,
                    Padding = new Thickness(10),
                    Margin = new Thickness(0, 5, 0, 0),
                    BackgroundColor = Color.FromHex("#20262B"),
                    Content = rowStack
                };

                return new ViewCell { View = frame };
            });
        }

        private sealed partial class HistoryItemTemplate {
            /// <summary>
            /// The objects whose Resources are searched first when resolving styles and converters.
            /// HomePage passes itself here.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Builds the history row. It has the same layout as the favorites row plus a Type
            /// label, and the direction label collapses for rail and mover entries.
            /// </summary>
            internal object LoadDataTemplate() {
                // The RGB components equal #20262B (32/255, 38/255, 43/255), the same background
                // used by the favorites rows.
                var frame = new Frame {
                    CornerRadius = 5f,
                    MinimumHeightRequest = 90.0,
                    Padding = new Thickness(10.0),
                    Margin = new Thickness(0.0, 5.0, 0.0, 0.0),
                    BackgroundColor = new Color(0.12549020349979401, 0.14901961386203766, 0.16862745583057404, 1.0)
                };

                var rowLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

                var colorBox = new BoxView {
                    CornerRadius = new CornerRadius(5, 0, 5, 0),
                    WidthRequest = 11.0
                };
                AutomationProperties.SetIsInAccessibleTree(colorBox, false);
                colorBox.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("Color", converter: (IValueConverter)FindResource("hexToColor")));
                rowLayout.Children.Add(colorBox);

                var detailsLayout = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(10.0, 0.0, 0.0, 0.0),
                    HorizontalOptions = LayoutOptions.Start
                };

                var routeLabel = new Label();
                AutomationProperties.SetIsInAccessibleTree(routeLabel, true);
                routeLabel.SetBinding(Label.TextProperty, new Binding("RouteID"));
                routeLabel.Style = (Style)FindResource("stopLoc");
                var noRouteTrigger = new MultiTrigger(typeof(Label));
                noRouteTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("RouteID"), Value = "0" });
                noRouteTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                routeLabel.Triggers.Add(noRouteTrigger);
                detailsLayout.Children.Add(routeLabel);

                var nameLabel = new Label();
                AutomationProperties.SetIsInAccessibleTree(nameLabel, true);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                nameLabel.Style = (Style)FindResource("stopLoc");
                detailsLayout.Children.Add(nameLabel);

                var directionLabel = new Label();
                AutomationProperties.SetIsInAccessibleTree(directionLabel, true);
                directionLabel.SetBinding(Label.TextProperty, new Binding("TranslatedDirection"));
                directionLabel.Style = (Style)FindResource("dirLoc");
                directionLabel.VerticalOptions = LayoutOptions.Center;
                // Rail and Mover entries set the direction label's HeightRequest to 0, so only bus
                // entries show a direction. Each type needs its own trigger because a MultiTrigger
                // requires all of its conditions to hold.
                var railTrigger = new MultiTrigger(typeof(Label));
                railTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("Type"), Value = "Rail" });
                railTrigger.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 0.0 });
                directionLabel.Triggers.Add(railTrigger);
                var moverTrigger = new MultiTrigger(typeof(Label));
                moverTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("Type"), Value = "Mover" });
                moverTrigger.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 0.0 });
                directionLabel.Triggers.Add(moverTrigger);
                detailsLayout.Children.Add(directionLabel);

                // Shows the entry's type string under the name, styled by the "timeUnit" resource.
                var typeLabel = new Label();
                AutomationProperties.SetIsInAccessibleTree(typeLabel, true);
                typeLabel.SetBinding(Label.TextProperty, new Binding("Type"));
                typeLabel.Style = (Style)FindResource("timeUnit");
                detailsLayout.Children.Add(typeLabel);

                rowLayout.Children.Add(detailsLayout);

                var arrowLayout = new StackLayout {
                    Padding = new Thickness(0.0, 0.0, 3.0, 0.0),
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                AutomationProperties.SetIsInAccessibleTree(arrowLayout, true);
                AutomationProperties.SetHelpText(arrowLayout, "tap to access more details about this station or bus stop");

                var arrowImage = new Image {
                    Source = ImageSource.FromFile("arrow_right"),
                    HeightRequest = 30.0,
                    Margin = new Thickness(0.0, 0.0, 16.0, 0.0),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };
                AutomationProperties.SetIsInAccessibleTree(arrowImage, true);
                AutomationProperties.SetHelpText(arrowImage, "arrow pointing to the right");
                arrowLayout.Children.Add(arrowImage);

                rowLayout.Children.Add(arrowLayout);

                frame.Content = rowLayout;
                return new ViewCell { View = frame };
            }

            /// <summary>
            /// Returns the first match from any parent VisualElement's Resources, then from the
            /// application's Resources. If the key is found nowhere it returns null, so the style
            /// or converter casts in the template receive null instead of throwing.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        if (parent is VisualElement element && element.Resources != null
                            && element.Resources.TryGetValue(key, out var value)) {
                            return value;
                        }
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out var appValue)) {
                    return appValue;
                }
                return null;
            }
        }
    }

}
