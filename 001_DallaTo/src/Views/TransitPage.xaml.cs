/*
 * Builds the transit hub page: the constructor creates one TransitPageViewModel, binds it, assigns
 * item templates to the nearby and park-and-ride lists, and attaches tap recognizers that either
 * push pages or swap the application's main page. Data loading runs in Task.Run: the constructor
 * starts the info load, and each OnAppearing starts the nearby, rider-alert and park-and-ride
 * loads, unless there is no internet access, in which case a ConnectionLost page is pushed
 * instead. NearTapped opens a bus route map for tapped bus items. Park-and-ride cells are built in
 * code, with styles taken from page resources or, failing that, from application resources.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using DallaTo.ViewModels;
using Xamarin.Essentials;
using DallaTo.Models;
using DallaTo.Helpers;
using DallaTo.CustomComponents;

namespace DallaTo.Views
{
    public partial class TransitPage : ContentPage
    {
        /// <summary>
        /// Shared by the tap handlers, OnAppearing and the Task.Run loads; it is created once per
        /// page instance.
        /// </summary>
        TransitPageViewModel vm;
        public TransitPage()
        {
            InitializeComponent();

            vm = new TransitPageViewModel();
            BindingContext = vm;
            Footer.ActivePage = "transit";
            NearByList.ItemTemplate = CreateNearbyItemTemplate();
            // Uses an instance method rather than a static factory because the cell builder reads
            // this page's Resources through GetResourceStyle.
            ParkRideList.ItemTemplate = new DataTemplate(LoadParkRideCellTemplate);

            // Cast with 'as', so this is null when the current application is not an App; the
            // rail, mover and STS handlers capture it.
            App app = (Application.Current as App);

            Button_SystemMap.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new HtmlPage(true, "METROBUS".Translate() + " " + "SYSTEMMAP".Translate(), "System Map Metrobus"));
                }) 
            });

            Button_Rail.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Replaces the root page with a page held by App, then starts both pops on
                    // that page's navigation stack without awaiting them, so its stack is reset to
                    // the root.
                    app.MainPage = app.Transitrail;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
                })
            });

            Button_Mover.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    app.MainPage = app.Transitmover;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
                })
            });

            Button_Sts.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    app.MainPage = app.Transitsts;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
                })
            });

            button_BusTracker.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The second argument is 0 when location is on and 1 when it is off; See All
                    // below always passes 0, and Route Info differs only in passing true first.
                    Navigation.PushAsync(new MetrobusRoutes(false, vm.HasLocationOn ? 0 : 1));
                })
            });

            Button_SeeAllNearby.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new MetrobusRoutes(false, 0));
                })
            });

            button_RouteInfo.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new MetrobusRoutes(true, vm.HasLocationOn ? 0 : 1));
                })
            });

            Button_Refresh.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Refresh reruns only the nearby load, not the alerts or park-and-ride loads.
                    vm.LoadNearByCommand.Execute(null);
                })
            });

            Button_ServiceUpdates.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new ServiceUpdates(0));
                })
            });

            Button_RiderAlertsBus.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new Alert_Global(0));
                })
            });

            Button_SeeAllParknRide.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new ParkAndRides());
                })
            });

            // Runs on the thread pool and is not awaited, so the constructor returns before the
            // info load finishes.
            Task.Run(() =>
            {
                 vm.LoadInfoCommand.Execute(null);              
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Checked on every appearance; without internet the three loads below are skipped
            // entirely.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
                return;
            }
            // The three commands run one after another inside a single background task.
            Task.Run(() =>
            {
                vm.LoadNearByCommand.Execute(null);
                vm.LoadRiderAlertsCommand.Execute(null);
                vm.GetNearParkRidesCommand.Execute(null);
            });
        }

        async void NearTapped(object sender, ItemTappedEventArgs e)
        {
            // Any exception is caught and ignored, including the null reference raised when the
            // item is not a HomeNearBy.
            try
            {
                HomeNearBy obj = e.Item as HomeNearBy;
                // Only items whose type is "Bus" navigate; tapping any other type does nothing.
                if (obj.type == "Bus")
                {
                    // For the vehicle ids "SCH" and "DLY", the map gets null in place of the
                    // vehicle id and an extra true argument.
                    if (obj.vehicleid != "SCH" && obj.vehicleid != "DLY")
                        await Navigation.PushAsync(new BusRouteMap(0, obj.routeid, "Bus", false, false, 0, obj.direccion, obj.vehicleid));
                    else
                        await Navigation.PushAsync(new BusRouteMap(0, obj.routeid, "Bus", false, false, 0, obj.direccion, null, true));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each tile's BindingContext is bound to the whole list item ("."), so the NearByTile
        /// receives the item itself rather than a single property.
        /// </summary>
        private static DataTemplate CreateNearbyItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var tile = new NearByTile { TabIndex = 14 };
                tile.SetBinding(BindableObject.BindingContextProperty, ".");
                return new ViewCell { View = tile };
            });
        }

        /// <summary>
        /// Returns object so it matches DataTemplate's Func&lt;object&gt; constructor. The layout
        /// is a frame holding a horizontal row, with the name and description column on the left
        /// and the distance column on the right.
        /// </summary>
        private object LoadParkRideCellTemplate()
        {
            var cell = new ViewCell();

            var frame = new Frame
            {
                MinimumHeightRequest = 50d,
                Margin = new Thickness(0d, 0d, 0d, 5d),
                BackgroundColor = Color.FromRgb(32, 38, 43)
            };

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var parkRideInfo = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0d, 0d, 0d, 0d),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Start
            };

            var nameLabel = new LetterSpacingLabel();
            AutomationProperties.SetIsInAccessibleTree(nameLabel, true);
            nameLabel.LetterSpacing = 0.125f;
            // Name, Description and DistanceToMe are read from each park-and-ride item bound to
            // the cell.
            nameLabel.SetBinding(Label.TextProperty, "Name");
            nameLabel.Style = GetResourceStyle("stopLoc");
            parkRideInfo.Children.Add(nameLabel);

            var descriptionLabel = new LetterSpacingLabel();
            AutomationProperties.SetIsInAccessibleTree(descriptionLabel, true);
            descriptionLabel.LetterSpacing = 0.0625f;
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            descriptionLabel.Style = GetResourceStyle("toLoc");
            parkRideInfo.Children.Add(descriptionLabel);

            row.Children.Add(parkRideInfo);

            var distanceInfo = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                MinimumWidthRequest = 100d,
                VerticalOptions = LayoutOptions.Center
            };

            var distanceLabel = new Label();
            AutomationProperties.SetIsInAccessibleTree(distanceLabel, true);
            // The font size is set locally before the style is applied; in Xamarin.Forms a locally
            // set value takes precedence over a style setter.
            distanceLabel.FontSize = Device.GetNamedSize(NamedSize.Small, distanceLabel);
            distanceLabel.SetBinding(Label.TextProperty, "DistanceToMe");
            distanceLabel.Style = GetResourceStyle("timeToArrival");
            distanceLabel.HorizontalOptions = LayoutOptions.End;
            distanceInfo.Children.Add(distanceLabel);

            var unitLabel = new LetterSpacingLabel();
            AutomationProperties.SetIsInAccessibleTree(unitLabel, true);
            unitLabel.FontSize = Device.GetNamedSize(NamedSize.Small, unitLabel);
            unitLabel.LetterSpacing = 0.125f;
            // The unit text is fixed as "MI" and is not bound to the item.
            unitLabel.Text = "MI";
            unitLabel.Style = GetResourceStyle("timeUnit");
            unitLabel.HorizontalOptions = LayoutOptions.End;
            // The negative top margin pulls the unit label one unit up toward the distance value.
            unitLabel.Margin = new Thickness(0d, -1d, 0d, 0d);
            distanceInfo.Children.Add(unitLabel);

            row.Children.Add(distanceInfo);

            frame.Content = row;
            cell.View = frame;
            return cell;
        }

        private Style GetResourceStyle(string key)
        {
            // Page resources are searched first. If the key is missing there, the application
            // dictionary indexer throws for an absent key, and the cast fails if the value is not
            // a Style.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Style)value;
            return (Style)Application.Current.Resources[key];
        }
    }
}
