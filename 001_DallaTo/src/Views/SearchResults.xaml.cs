/*
 * Builds a transit search results page that shows its results in four lists: bus, rail, mover and
 * arrival times. Either constructor creates a SearchResultsViewModel, from an ArcGIS geocoding
 * suggestion or from a type and an optional stop id, and then calls init. init binds the page to
 * that view model, gives each list an item template built in code, and runs the search when there
 * are no results yet. The tap handlers cast the tapped item to the list's model type and push a
 * detail page. The templates look up styles and converters by key, first in this page's resources
 * and then in the application's resources.
 */
using DallaTo.CustomComponents;
using DallaTo.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchResults : ContentPage
    {
        /// <summary>
        /// Set once by a constructor before init runs. init binds the page to it, and TimesClicked
        /// reads its stopId.
        /// </summary>
        SearchResultsViewModel vm;
        /// <summary>
        /// InitializeComponent has to run before init, because init assigns templates to BusList,
        /// RailList, MoverList and TimesList. Those fields are filled in from the XAML by
        /// InitializeComponent.
        /// </summary>
        public SearchResults(Esri.ArcGISRuntime.Tasks.Geocoding.SuggestResult s,string type)
        {
            InitializeComponent();
            vm = new SearchResultsViewModel(s,type);
            init();
           
        }

        /// <summary>
        /// Runs every time the page is shown, not just the first time, so the check repeats when
        /// the user comes back from a pushed page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Any state other than Internet counts as no connection, including a local-only or
            // unknown network.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                // The push is not awaited, so OnAppearing returns before the ConnectionLost page
                // is on the stack.
                Navigation.PushAsync(new ConnectionLost());
            }
        }
        /// <summary>
        /// stopid defaults to null. TimesClicked later parses the view model's stop id with
        /// int.Parse when an arrival row is tapped.
        /// </summary>
        public SearchResults(string type, string stopid = null)
        {
            InitializeComponent();
            vm = new SearchResultsViewModel(type,stopid);
            init();
       
        }
        /// <summary>
        /// Shared by both constructors. It must run after vm is set, because its first step binds
        /// the page to vm.
        /// </summary>
        void init()
        {
            // The page is bound before the search command runs, so results the search puts into
            // the view model can reach the lists through their bindings.
            BindingContext = vm;
            // The factory runs once per cell and creates a new BusResultTemplate each time. Its
            // parentValues holds this page, so the template's resource lookup searches this page's
            // resources before the application's.
            BusList.ItemTemplate = new DataTemplate(() => new BusResultTemplate { parentValues = new object[] { this } }.LoadDataTemplate());
            RailList.ItemTemplate = CreateSearchResultTemplate();
            MoverList.ItemTemplate = CreateStationTemplate();
            TimesList.ItemTemplate = new DataTemplate(CreateResultCell);
            // A search only starts when Results is null or empty. If the view model already has
            // results, they are shown as they are.
            if (vm.Results == null || vm.Results.Count == 0)
            {
                vm.SearchCommand.Execute(null);
            }
        }

        /// <summary>
        /// The tapped item must be a HomeNearBy. Its routeid string is parsed with int.Parse, which
        /// throws FormatException if the text is not a whole number.
        /// </summary>
        private async void NearByTapped(object sender, ItemTappedEventArgs e)
        {
            Models.HomeNearBy n =(Models.HomeNearBy) e.Item;
            await Navigation.PushAsync(new RouteInformation("Bus", int.Parse(n.routeid), null));
           
        }
        /// <summary>
        /// The tapped rail item must be a TrainStation. Its StationID and Station go straight to
        /// the RailStation page.
        /// </summary>
        private async void NearByTappedRail(object sender, ItemTappedEventArgs e)
        {
            Models.TrainStation n = (Models.TrainStation)e.Item;
            await Navigation.PushAsync(new RailStation(n.StationID,n.Station));

        }

        /// <summary>
        /// Same pattern as the rail handler, using MoverStation items and the MoverStation page.
        /// </summary>
        private async void NearByTappedMover(object sender, ItemTappedEventArgs e)
        {
            Models.MoverStation n = (Models.MoverStation)e.Item;
            await Navigation.PushAsync(new MoverStation(n.StationID, n.Station));

        }

        /// <summary>
        /// Tapped items must be BusTracker values. RouteID is cast to int, RouteName is passed
        /// twice, and -1 and the route Color are forwarded unchanged.
        /// </summary>
        private async void TimesClicked(object sender, ItemTappedEventArgs e)
        {
            Models.BusTracker b = (Models.BusTracker)e.Item;
            await Navigation.PushAsync(new BusStop((int)b.RouteID, int.Parse(vm.stopId), b.RouteName, b.RouteName, b.Direction, -1, b.Color));
        }

        private sealed partial class BusResultTemplate {
            /// <summary>
            /// Searched in array order by this class's FindResource. An entry that is neither a
            /// VisualElement nor an Application contributes no resources and is skipped.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Builds one bus row: a frame holding a color bar, a column with route description,
            /// direction and head sign, a column with the time and a fixed "MIN" label, and an
            /// arrow. The labels bind to color, routedescription, direccion, HeadSign and TimeStr
            /// on each item.
            /// </summary>
            internal object LoadDataTemplate() {
                var viewCell = new ViewCell();

                var frame = new Frame();
                frame.SetValue(Frame.CornerRadiusProperty, 5f);
                frame.SetValue(Layout.PaddingProperty, new Thickness(0));
                frame.SetValue(VisualElement.MinimumHeightRequestProperty, 50d);
                frame.SetValue(View.MarginProperty, new Thickness(0, 10, 0, 0));
                frame.SetValue(VisualElement.BackgroundColorProperty, new Color(0.125490203499794d, 0.14901961386203766d, 0.16862745583057404d, 1d));

                var stackLayout1 = new StackLayout();
                stackLayout1.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);

                var boxView = new BoxView();
                boxView.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
                // CornerRadius takes top-left, top-right, bottom-left and bottom-right in that
                // order. Rounding only the two left corners by 5 makes the bar fit the frame's
                // radius of 5 on the left edge.
                boxView.SetValue(BoxView.CornerRadiusProperty, new CornerRadius(5, 0, 5, 0));
                boxView.SetValue(VisualElement.WidthRequestProperty, 11d);
                // The hex color text goes through the "hexToColor" converter. If that key is
                // missing, FindResource throws, so every bus cell would fail to be created.
                boxView.SetBinding(VisualElement.BackgroundColorProperty, new Binding("color", converter: (IValueConverter)FindResource("hexToColor")));
                stackLayout1.Children.Add(boxView);

                var routeDescriptionStackLayout = new StackLayout();
                routeDescriptionStackLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Vertical);
                routeDescriptionStackLayout.SetValue(View.MarginProperty, new Thickness(10, 18, 0, 17));
                routeDescriptionStackLayout.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);

                var routeDescriptionLabel = new LetterSpacingLabel();
                routeDescriptionLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                routeDescriptionLabel.LetterSpacing = 0.125f;
                routeDescriptionLabel.SetBinding(Label.TextProperty, new Binding("routedescription"));
                routeDescriptionLabel.Style = (Style)FindResource("stopLoc");
                routeDescriptionStackLayout.Children.Add(routeDescriptionLabel);

                var directionStackLayout = new StackLayout();
                directionStackLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);

                var directionLabel = new LetterSpacingLabel();
                directionLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                directionLabel.LetterSpacing = 0.3125f;
                directionLabel.SetBinding(Label.TextProperty, new Binding("direccion"));
                directionLabel.Style = (Style)FindResource("dirLoc");
                directionLabel.VerticalOptions = LayoutOptions.Center;
                directionLabel.Opacity = 0.6d;
                directionStackLayout.Children.Add(directionLabel);
                routeDescriptionStackLayout.Children.Add(directionStackLayout);

                var headSignLabel = new LetterSpacingLabel();
                headSignLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                headSignLabel.LetterSpacing = 0.0625f;
                headSignLabel.SetBinding(Label.TextProperty, new Binding("HeadSign"));
                headSignLabel.Style = (Style)FindResource("toLoc");
                routeDescriptionStackLayout.Children.Add(headSignLabel);
                stackLayout1.Children.Add(routeDescriptionStackLayout);

                var timeAndDuration = new StackLayout();
                timeAndDuration.SetValue(Layout.PaddingProperty, new Thickness(0, 0, 3, 0));
                timeAndDuration.SetValue(StackLayout.OrientationProperty, StackOrientation.Vertical);
                timeAndDuration.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                timeAndDuration.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);

                var timeLabel = new Label();
                timeLabel.SetBinding(Label.TextProperty, new Binding("TimeStr"));
                // The Small size is set directly on the label. A value set directly takes
                // precedence over a FontSize setter in the "timeToArrival" style applied below.
                timeLabel.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Small, timeLabel));
                timeLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                timeLabel.Style = (Style)FindResource("timeToArrival");
                timeLabel.HorizontalOptions = LayoutOptions.End;
                timeAndDuration.Children.Add(timeLabel);

                var timeUnitLabel = new LetterSpacingLabel();
                timeUnitLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                timeUnitLabel.LetterSpacing = 0.125f;
                // The unit is a fixed text rather than a binding, so every bus row shows minutes
                // whatever TimeStr holds.
                timeUnitLabel.SetValue(Label.TextProperty, "MIN");
                timeUnitLabel.Style = (Style)FindResource("timeUnit");
                timeUnitLabel.HorizontalOptions = LayoutOptions.End;
                // The negative top margin pulls the unit label up by one unit, closer to the time
                // above it.
                timeUnitLabel.SetValue(View.MarginProperty, new Thickness(0, -1, 0, 0));
                timeAndDuration.Children.Add(timeUnitLabel);
                stackLayout1.Children.Add(timeAndDuration);

                var arrowStackLayout = new StackLayout();
                arrowStackLayout.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
                arrowStackLayout.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);

                var image = new Image();
                image.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
                image.SetValue(Image.SourceProperty, ImageSource.FromFile("arrow_right"));
                image.SetValue(VisualElement.HeightRequestProperty, 30d);
                image.SetValue(View.MarginProperty, new Thickness(0, 0, 16, 0));
                image.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                arrowStackLayout.Children.Add(image);
                stackLayout1.Children.Add(arrowStackLayout);

                frame.SetValue(ContentView.ContentProperty, stackLayout1);
                viewCell.View = frame;
                return viewCell;
            }

            /// <summary>
            /// Returns the first match found while walking parentValues. If none matches, it falls
            /// back to Application.Current. If that also fails, it throws KeyNotFoundException,
            /// unlike the page-level lookups, which return null.
            /// </summary>
            private object FindResource(string key) {
                foreach (var parent in parentValues) {
                    // Reads Resources from a VisualElement or from an Application. The
                    // null-conditional operators leave resources null for any other kind of entry.
                    ResourceDictionary resources = (parent as VisualElement)?.Resources ?? (parent as Application)?.Resources;
                    if (resources != null && resources.TryGetValue(key, out var value))
                        return value;
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }

        /// <summary>
        /// Rail rows have no color bar. They show the station name, a distance and its unit, and an
        /// arrow. Styles come from FindStyle, so a missing key leaves the style unset instead of
        /// throwing.
        /// </summary>
        private DataTemplate CreateSearchResultTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();

                // Unlike the bus and time rows, this frame sets no CornerRadius or Padding, and
                // its top margin is 5 instead of 10.
                var frame = new Frame
                {
                    MinimumHeightRequest = 50d,
                    Margin = new Thickness(0d, 5d, 0d, 0d),
                    BackgroundColor = Xamarin.Forms.Color.FromHex("#20262B")
                };

                var rowLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                var stationLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };

                var stationLabel = new LetterSpacingLabel();
                AutomationProperties.SetIsInAccessibleTree(stationLabel, true);
                stationLabel.LetterSpacing = 0.125f;
                stationLabel.SetBinding(Label.TextProperty, "Station");
                stationLabel.Style = FindStyle("transitNum");
                stationLayout.Children.Add(stationLabel);
                rowLayout.Children.Add(stationLayout);

                var distanceLayout = new StackLayout
                {
                    Padding = new Thickness(0d, 0d, 3d, 0d),
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };

                var distanceLabel = new Label();
                AutomationProperties.SetIsInAccessibleTree(distanceLabel, true);
                // The named size is resolved for the Label type in general rather than for this
                // label instance, as is done in the bus template.
                distanceLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                distanceLabel.SetBinding(Label.TextProperty, "DistanceText");
                distanceLabel.Style = FindStyle("timeToArrival");
                distanceLabel.HorizontalOptions = LayoutOptions.End;
                distanceLayout.Children.Add(distanceLabel);

                var unitLabel = new LetterSpacingLabel();
                AutomationProperties.SetIsInAccessibleTree(unitLabel, true);
                unitLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(LetterSpacingLabel));
                unitLabel.LetterSpacing = 0.125f;
                unitLabel.SetBinding(Label.TextProperty, "DistanceUnit");
                unitLabel.Style = FindStyle("timeUnit");
                unitLabel.HorizontalOptions = LayoutOptions.End;
                unitLabel.Margin = new Thickness(0d, -1d, 0d, 0d);
                distanceLayout.Children.Add(unitLabel);
                rowLayout.Children.Add(distanceLayout);

                var arrowImage = new Image
                {
                    Source = ImageSource.FromFile("arrow_right")
                };
                AutomationProperties.SetIsInAccessibleTree(arrowImage, false);
                arrowImage.HorizontalOptions = LayoutOptions.End;
                arrowImage.HeightRequest = 30d;
                arrowImage.Margin = new Thickness(0d, 0d, 16d, 0d);
                arrowImage.VerticalOptions = LayoutOptions.Center;
                rowLayout.Children.Add(arrowImage);

                frame.Content = rowLayout;
                cell.View = frame;
                return cell;
            });
        }

        /// <summary>
        /// Passed as a method group to the DataTemplate in init, so it runs once per arrival row.
        /// It binds Color, VehicleName, Headsign, Direction and Estimate.
        /// </summary>
        private ViewCell CreateResultCell()
        {
            var colorBar = new BoxView
            {
                CornerRadius = new CornerRadius(5, 0, 5, 0),
                WidthRequest = 11
            };
            AutomationProperties.SetIsInAccessibleTree(colorBar, false);
            // The page-level FindResource returns null for a missing key. Casting null to
            // IValueConverter gives a binding with no converter.
            colorBar.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("Color", converter: (IValueConverter)FindResource("hexToColor")));

            // All three text lines use the same letter spacing. Headsign and Direction share the
            // "dirLoc" style.
            var vehicleLabel = CreateSpacedLabel("VehicleName", "stopLoc");
            var headsignLabel = CreateSpacedLabel("Headsign", "dirLoc");
            var directionLabel = CreateSpacedLabel("Direction", "dirLoc");

            var textStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(10, 18, 0, 17),
                HorizontalOptions = LayoutOptions.Start
            };
            textStack.Children.Add(vehicleLabel);
            textStack.Children.Add(headsignLabel);
            textStack.Children.Add(directionLabel);

            var estimateLabel = new Label();
            AutomationProperties.SetIsInAccessibleTree(estimateLabel, true);
            estimateLabel.SetBinding(Label.TextProperty, "Estimate");
            // A missing key yields a null style. A value that exists but is not a Style makes this
            // cast throw InvalidCastException.
            estimateLabel.Style = (Style)FindResource("timeToArrival");
            // Unlike the bus row, the estimate is centered inside its column and not aligned to
            // the end.
            estimateLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;

            var unitLabel = new LetterSpacingLabel();
            AutomationProperties.SetIsInAccessibleTree(unitLabel, true);
            unitLabel.LetterSpacing = 0.125f;
            unitLabel.Text = "MIN";
            unitLabel.Style = (Style)FindResource("timeUnit");
            unitLabel.HorizontalOptions = LayoutOptions.Center;
            unitLabel.Margin = new Thickness(0, -1, 0, 0);

            var estimateStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            estimateStack.Children.Add(estimateLabel);
            estimateStack.Children.Add(unitLabel);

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
                Orientation = StackOrientation.Horizontal
            };
            row.Children.Add(colorBar);
            row.Children.Add(textStack);
            row.Children.Add(estimateStack);
            row.Children.Add(arrow);

            var frame = new Frame
            {
                CornerRadius = 5f,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 10, 0, 0),
                MinimumHeightRequest = 50,
                BackgroundColor = Color.FromRgb(32, 38, 43),
                Content = row
            };

            return new ViewCell { View = frame };
        }

        /// <summary>
        /// Creates a label that is visible to accessibility, spaced at 0.125, with Text bound to
        /// the given path and the style looked up by key. It uses the page-level FindResource, so a
        /// missing key gives a null style.
        /// </summary>
        private LetterSpacingLabel CreateSpacedLabel(string path, string styleKey)
        {
            var label = new LetterSpacingLabel();
            AutomationProperties.SetIsInAccessibleTree(label, true);
            label.LetterSpacing = 0.125f;
            label.SetBinding(Label.TextProperty, path);
            label.Style = (Style)FindResource(styleKey);
            return label;
        }

        /// <summary>
        /// Checks this page's Resources and then the application's, and returns null when neither
        /// has the key. This is the fallback for CreateResultCell and CreateSpacedLabel, not for
        /// the bus template's own lookup.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        /// <summary>
        /// Mover rows show the same content as rail rows, bound to Station, DistanceText and
        /// DistanceUnit, but the tree is built leaves first and the children are added at the end.
        /// </summary>
        private DataTemplate CreateStationTemplate()
        {
            return new DataTemplate(() =>
            {
                var stationLabel = new LetterSpacingLabel();
                AutomationProperties.SetIsInAccessibleTree(stationLabel, true);
                stationLabel.LetterSpacing = 0.125f;
                stationLabel.SetBinding(Label.TextProperty, "Station");
                stationLabel.Style = FindStyle("transitNum");

                var stationLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                stationLayout.Children.Add(stationLabel);

                var distanceLabel = new Label();
                AutomationProperties.SetIsInAccessibleTree(distanceLabel, true);
                distanceLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                distanceLabel.SetBinding(Label.TextProperty, "DistanceText");
                distanceLabel.Style = FindStyle("timeToArrival");
                distanceLabel.HorizontalOptions = LayoutOptions.End;

                var unitLabel = new LetterSpacingLabel();
                AutomationProperties.SetIsInAccessibleTree(unitLabel, true);
                // The named size is resolved for the LetterSpacingLabel type, while the distance
                // label above is sized for Label.
                unitLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(LetterSpacingLabel));
                unitLabel.LetterSpacing = 0.125f;
                unitLabel.SetBinding(Label.TextProperty, "DistanceUnit");
                unitLabel.Style = FindStyle("timeUnit");
                unitLabel.HorizontalOptions = LayoutOptions.End;
                unitLabel.Margin = new Thickness(0, -1, 0, 0);

                var distanceLayout = new StackLayout
                {
                    Padding = new Thickness(0, 0, 3, 0),
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                distanceLayout.Children.Add(distanceLabel);
                distanceLayout.Children.Add(unitLabel);

                var arrowImage = new Image
                {
                    Source = ImageSource.FromFile("arrow_right"),
                    HorizontalOptions = LayoutOptions.End,
                    HeightRequest = 30,
                    Margin = new Thickness(0, 0, 16, 0),
                    VerticalOptions = LayoutOptions.Center
                };
                AutomationProperties.SetIsInAccessibleTree(arrowImage, false);

                var rowLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                rowLayout.Children.Add(stationLayout);
                rowLayout.Children.Add(distanceLayout);
                rowLayout.Children.Add(arrowImage);

                var frame = new Frame
                {
                    MinimumHeightRequest = 50,
                    Margin = new Thickness(0, 5, 0, 0),
                    BackgroundColor = Color.FromHex("#20262B"),
                    Content = rowLayout
                };

                return new ViewCell { View = frame };
            });
        }

        /// <summary>
        /// Same search order as the page-level FindResource. The "as Style" conversion returns null
        /// both for a missing key and for a value that is not a Style, so callers never get an
        /// exception from this lookup.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            // value is the object variable declared by the out parameter above and is reused for
            // the application lookup.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
