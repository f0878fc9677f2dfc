/*
 * Builds a Metromover station page entirely in code: InitializeComponent creates the widget tree
 * and assigns the named fields, then the constructor creates the view model, runs its load
 * command, makes it the binding context and wires tap gestures on those fields to navigation or
 * view-model commands. InitializeComponent has to run before any gesture wiring, because until
 * then every field is null. Nearly all displayed data comes from bindings to the view model, and
 * the arrivals list's cells bind to each item of StationTracks. Each time the page appears, it
 * checks connectivity.
 */
using System;
using DallaTo.CustomComponents;
using DallaTo.Helpers;
using DallaTo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
//This page represents a Metromover Station.
namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoverStation : ContentPage
    {
        /// <summary>
        /// These fields stay null until InitializeComponent assigns them; the gesture wiring in the
        /// constructor dereferences them.
        /// </summary>
        Frame Button_Globe;
        Image InfoButton;
        ScrollView thescroll;
        StackLayout Button_refresh;
        Label UpdateTime;
        Frame Button_AddToFav;
        Frame Button_Removefav;
        Frame Button_ServiceUpdatesMover;
        Frame Button_Connecting;
        LetterSpacingLabel infosec;
        MoverStationViewModel vm;
        public MoverStation(string route, string title) {
            // Must come first, since the tap recognizers below are added to controls created here.
            InitializeComponent();
            vm = new MoverStationViewModel(route, title);
            // The load command runs before BindingContext is set, so the bindings read the view
            // model's current values when the context is assigned.
            vm.LoadStationCommand.Execute(null);
            BindingContext = vm;
            InfoButton.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command(async () => {
                    // The info icon scrolls the page until the station-info heading is centred,
                    // with animation.
                    await thescroll.ScrollToAsync(infosec, ScrollToPosition.Center, true);
                })
            });
            Button_Connecting.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command(async () => {
                    await Navigation.PushAsync(new ConnectingRoutes(route, title));
                })
            });
            Button_ServiceUpdatesMover.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command(async () => {
                    await Navigation.PushAsync(new ServiceUpdates(2, null));
                })
            });
            Button_Globe.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command(() => {
                    Navigation.PushAsync(new MoverMap(-1, vm.StationId));
                })
            });
            Button_Removefav.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command(() => {
                    vm.RemoveFavoriteCommand.Execute(null);
                })
            });
            Button_AddToFav.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command(() => {
                    vm.AddFavoriteCommand.Execute(null);
                })
            });
            Button_refresh.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command(() => {
                    vm.RefreshArrivalsCommand.Execute(null);
                })
            });
        }
        protected override void OnAppearing() {
            base.OnAppearing();
            // Any state other than full Internet access, including constrained or local-only
            // access, pushes the ConnectionLost page; the check repeats on every appearance, not
            // just the first.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet) {
                Navigation.PushAsync(new ConnectionLost());
                return;
            }
        }
        /// <summary>
        /// The tapped item is cast directly to MoverTracker, and its Time1_Train value is truncated
        /// to int and passed to MoverMap.
        /// </summary>
        async void StopClicked(object sender, ItemTappedEventArgs e) {
            Models.MoverTracker item = (Models.MoverTracker)e.Item;
            Navigation.PushAsync(new MoverMap((int)item.Time1_Train, null));
        }

        /// <summary>
        /// The local VisibilityTrigger builds a MultiTrigger with one binding condition that sets
        /// IsVisible when the bound value equals the given string. For example, an empty
        /// Station.Address matches "" and hides the whole address block. The add-favorite frame
        /// needs two triggers, hidden on "True" and shown on "False", while the remove frame binds
        /// IsVisible directly to IsFavorite, so exactly one of them shows.
        /// </summary>
        private void InitializeComponent()
        {
            MultiTrigger VisibilityTrigger(Type targetType, string path, string value, bool isVisible)
            {
                var trigger = new MultiTrigger(targetType);
                trigger.Conditions.Add(new BindingCondition { Binding = new Binding(path), Value = value });
                trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = isVisible });
                return trigger;
            }

            NavigationPage.SetHasNavigationBar(this, false);

            var pageLayout = new StackLayout
            {
                BackgroundColor = Color.FromRgb(32, 38, 43),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            // Top bar: back button, page title and map button
            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 20, 10, 0),
                BackgroundColor = Color.FromRgb(32, 38, 43),
                Spacing = 0
            };

            var backButton = new BackButton { TabIndex = 2 };
            AutomationProperties.SetIsInAccessibleTree(backButton, true);
            AutomationProperties.SetHelpText(backButton, "back button");
            header.Children.Add(backButton);

            var pageTitle = new LetterSpacingLabel
            {
                TabIndex = 1,
                LetterSpacing = 0.125f,
                Text = LocalizedText("MOVERSTATION"),
                Style = (Style)FindResource("headerTitle"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(19)
            };
            AutomationProperties.SetIsInAccessibleTree(pageTitle, true);
            header.Children.Add(pageTitle);

            Button_Globe = new Frame
            {
                TabIndex = 3,
                HorizontalOptions = LayoutOptions.End,
                Padding = new Thickness(10),
                BackgroundColor = Color.Transparent
            };
            AutomationProperties.SetIsInAccessibleTree(Button_Globe, true);
            AutomationProperties.SetHelpText(Button_Globe, "map button");

            var globeImage = new Image
            {
                Source = "icon_globe",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            AutomationProperties.SetIsInAccessibleTree(globeImage, false);
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
                globeImage.HeightRequest = 23;
            Button_Globe.Content = globeImage;
            header.Children.Add(Button_Globe);
            pageLayout.Children.Add(header);

            // Station name bar
            var titleBar = new StackLayout
            {
                BackgroundColor = Color.FromRgb(58, 68, 76),
                Orientation = StackOrientation.Horizontal
            };

            var titleRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(20),
                HorizontalOptions = LayoutOptions.Start
            };

            InfoButton = new Image
            {
                Source = "icon_info_dark",
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 21,
                WidthRequest = 21,
                Margin = new Thickness(0, 0, 10, 0)
            };
            AutomationProperties.SetIsInAccessibleTree(InfoButton, false);
            titleRow.Children.Add(InfoButton);

            var stationTitle = new LetterSpacingLabel
            {
                TabIndex = 4,
                LetterSpacing = 0.05f,
                FontFamily = (string)FindResource("OpenSans"),
                TextColor = Color.White,
                FontSize = 18,
                Margin = new Thickness(0, -5, 0, 0)
            };
            AutomationProperties.SetIsInAccessibleTree(stationTitle, true);
            stationTitle.SetBinding(Label.TextProperty, "Title");
            titleRow.Children.Add(stationTitle);

            titleBar.Children.Add(titleRow);
            pageLayout.Children.Add(titleBar);

            // Scrollable content
            thescroll = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var scrollContent = new StackLayout
            {
                BackgroundColor = Color.FromRgb(22, 25, 28),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            var content = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20),
                Spacing = 0
            };

            // Arrivals header with refresh button
            var arrivalsHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var arrivalsLabel = new LetterSpacingLabel
            {
                TabIndex = 5,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LetterSpacing = 0.125f,
                Style = (Style)FindResource("myTransit"),
                Text = LocalizedText("ARRIVALS"),
                Margin = new Thickness(0, 20, 0, 18)
            };
            AutomationProperties.SetIsInAccessibleTree(arrivalsLabel, true);
            arrivalsHeader.Children.Add(arrivalsLabel);

            Button_refresh = new StackLayout
            {
                TabIndex = 5,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End
            };
            AutomationProperties.SetIsInAccessibleTree(Button_refresh, true);
            AutomationProperties.SetHelpText(Button_refresh, "Button to refresh arrivals");

            UpdateTime = new Label
            {
                TabIndex = 5,
                Style = (Style)FindResource("timeUpdated")
            };
            AutomationProperties.SetIsInAccessibleTree(UpdateTime, true);
            UpdateTime.SetBinding(Label.TextProperty, "TimeUpdated");
            Button_refresh.Children.Add(UpdateTime);

            var refreshImage = new Image
            {
                Source = "icon_refresh",
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 18,
                HeightRequest = 14
            };
            AutomationProperties.SetIsInAccessibleTree(refreshImage, false);
            Button_refresh.Children.Add(refreshImage);

            arrivalsHeader.Children.Add(Button_refresh);
            content.Children.Add(arrivalsHeader);

            var busyIndicator = new ActivityIndicator
            {
                Color = Color.White,
                IsRunning = true
            };
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            content.Children.Add(busyIndicator);

            // Arrivals list
            var arrivalsList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                TabIndex = 6,
                SelectionMode = ListViewSelectionMode.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                BackgroundColor = Color.FromRgb(22, 25, 28),
                SeparatorVisibility = SeparatorVisibility.None
            };
            AutomationProperties.SetIsInAccessibleTree(arrivalsList, true);
            arrivalsList.SetBinding(ListView.ItemsSourceProperty, "StationTracks");
            arrivalsList.SetBinding(VisualElement.HeightRequestProperty, "ListHeight");
            arrivalsList.SetBinding(ListView.RefreshCommandProperty, "LoadStationCommand");
            arrivalsList.ItemTapped += StopClicked;

            arrivalsList.ItemTemplate = new DataTemplate(CreateStationCell);
            content.Children.Add(arrivalsList);

            var alertLabel = new Label
            {
                CharacterSpacing = 1,
                Style = (Style)FindResource("stopLoc"),
                LineHeight = 1.5,
                TabIndex = 20
            };
            AutomationProperties.SetIsInAccessibleTree(alertLabel, true);
            alertLabel.SetBinding(Label.TextProperty, "Alert");
            content.Children.Add(alertLabel);

            // Quick actions
            var quickActionsLabel = new LetterSpacingLabel
            {
                TabIndex = 20,
                LetterSpacing = 0.125f,
                Text = LocalizedText("QUICKACTIONS"),
                Style = (Style)FindResource("myTransit"),
                Margin = new Thickness(0, 20, 0, 18)
            };
            AutomationProperties.SetIsInAccessibleTree(quickActionsLabel, true);
            content.Children.Add(quickActionsLabel);

            Button_AddToFav = new Frame
            {
                TabIndex = 21,
                Style = (Style)FindResource("buttonBlue"),
                HeightRequest = 55,
                Margin = new Thickness(0, 0, 0, 15)
            };
            AutomationProperties.SetIsInAccessibleTree(Button_AddToFav, true);
            AutomationProperties.SetHelpText(Button_AddToFav, "add to favorites button");
            Button_AddToFav.Triggers.Add(VisibilityTrigger(typeof(Frame), "IsFavorite", "True", false));
            Button_AddToFav.Triggers.Add(VisibilityTrigger(typeof(Frame), "IsFavorite", "False", true));

            var addToFavLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            var addToFavLabel = new LetterSpacingLabel
            {
                LetterSpacing = 0.1875f,
                Text = LocalizedText("ADDTOFAVORITESBTN"),
                Style = (Style)FindResource("blueButtonText")
            };
            AutomationProperties.SetIsInAccessibleTree(addToFavLabel, false);
            addToFavLayout.Children.Add(addToFavLabel);
            addToFavLayout.Children.Add(CreateArrowImage());
            Button_AddToFav.Content = addToFavLayout;
            content.Children.Add(Button_AddToFav);

            Button_Removefav = new Frame
            {
                TabIndex = 22,
                Style = (Style)FindResource("buttonBlue"),
                HeightRequest = 55,
                Margin = new Thickness(0, 0, 0, 15)
            };
            AutomationProperties.SetIsInAccessibleTree(Button_Removefav, true);
            AutomationProperties.SetHelpText(Button_Removefav, "remove from favorites button");
            Button_Removefav.SetBinding(VisualElement.IsVisibleProperty, "IsFavorite");

            var removeFavLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            AutomationProperties.SetIsInAccessibleTree(removeFavLayout, false);
            var removeFavLabel = new LetterSpacingLabel
            {
                LetterSpacing = 0.1875f,
                Text = LocalizedText("REMOVEFAVORITE"),
                Style = (Style)FindResource("blueButtonText")
            };
            AutomationProperties.SetIsInAccessibleTree(removeFavLabel, false);
            removeFavLayout.Children.Add(removeFavLabel);
            removeFavLayout.Children.Add(CreateArrowImage());
            Button_Removefav.Content = removeFavLayout;
            content.Children.Add(Button_Removefav);

            Button_ServiceUpdatesMover = new Frame
            {
                TabIndex = 23,
                Style = (Style)FindResource("buttonBlue"),
                HeightRequest = 55,
                Margin = new Thickness(0, 0, 0, 15)
            };
            AutomationProperties.SetIsInAccessibleTree(Button_ServiceUpdatesMover, true);
            AutomationProperties.SetHelpText(Button_ServiceUpdatesMover, "metromover service updates button");

            var serviceUpdatesLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            AutomationProperties.SetIsInAccessibleTree(serviceUpdatesLayout, false);
            var serviceUpdatesLabel = new LetterSpacingLabel
            {
                LetterSpacing = 0.1875f,
                Text = LocalizedText("SERVICEUPDATES"),
                Style = (Style)FindResource("blueButtonText")
            };
            AutomationProperties.SetIsInAccessibleTree(serviceUpdatesLabel, false);
            serviceUpdatesLayout.Children.Add(serviceUpdatesLabel);
            serviceUpdatesLayout.Children.Add(CreateArrowImage());
            Button_ServiceUpdatesMover.Content = serviceUpdatesLayout;
            content.Children.Add(Button_ServiceUpdatesMover);

            Button_Connecting = new Frame
            {
                TabIndex = 23,
                Style = (Style)FindResource("buttonBlue"),
                HeightRequest = 55,
                Margin = new Thickness(0, 0, 0, 15)
            };
            AutomationProperties.SetIsInAccessibleTree(Button_Connecting, true);
            AutomationProperties.SetHelpText(Button_Connecting, "connecting routes button");

            var connectingLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            var connectingLabel = new LetterSpacingLabel
            {
                LetterSpacing = 0.1875f,
                Text = LocalizedText("CONNECTINGTROUTESBTN"),
                Style = (Style)FindResource("blueButtonText")
            };
            AutomationProperties.SetIsInAccessibleTree(connectingLabel, false);
            connectingLayout.Children.Add(connectingLabel);
            connectingLayout.Children.Add(CreateArrowImage());
            Button_Connecting.Content = connectingLayout;
            content.Children.Add(Button_Connecting);

            content.Children.Add(new FindMover());
            scrollContent.Children.Add(content);

            // Station information
            var stationInfo = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Margin = new Thickness(0, 20, 0, 0),
                Padding = new Thickness(20, 20, 20, 40),
                Spacing = 0
            };

            var infoHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40
            };
            var infoImage = new Image
            {
                Source = "icon_info",
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 21,
                WidthRequest = 21,
                Margin = new Thickness(0, 0, 10, 0)
            };
            AutomationProperties.SetIsInAccessibleTree(infoImage, false);
            infoHeader.Children.Add(infoImage);

            infosec = new LetterSpacingLabel
            {
                TextColor = Color.Black,
                TabIndex = 81,
                LetterSpacing = 0.1875f,
                Text = LocalizedText("STATIONINFO"),
                VerticalOptions = LayoutOptions.Center,
                FontFamily = (string)FindResource("OpenSansBold"),
                FontSize = 18,
                FontAttributes = FontAttributes.Bold
            };
            AutomationProperties.SetIsInAccessibleTree(infosec, true);
            infoHeader.Children.Add(infosec);
            stationInfo.Children.Add(infoHeader);

            var separator = new BoxView
            {
                Style = (Style)FindResource("SeparatorNotice"),
                Margin = new Thickness(0, 0, 0, 10)
            };
            AutomationProperties.SetIsInAccessibleTree(separator, false);
            stationInfo.Children.Add(separator);

            // Address
            var addressLayout = new StackLayout { Spacing = 0 };
            addressLayout.Triggers.Add(VisibilityTrigger(typeof(StackLayout), "Station.Address", "", false));
            addressLayout.Children.Add(CreateSectionHeader("ADDRESS", 82, 0));
            addressLayout.Children.Add(CreateInfoLabel("Station.Address", 83, true));

            var cityLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            cityLayout.Children.Add(CreateInfoLabel("Station.City", 84, false));
            cityLayout.Children.Add(CreateInfoLabel("Station.State", 85, false));
            cityLayout.Children.Add(CreateInfoLabel("Station.Zip", 86, false));
            addressLayout.Children.Add(cityLayout);
            stationInfo.Children.Add(addressLayout);

            // Places of interest
            var placesLayout = new StackLayout { Spacing = 0 };
            placesLayout.Triggers.Add(VisibilityTrigger(typeof(StackLayout), "Station.PlacesOfInterest", "", false));
            placesLayout.Children.Add(CreateSectionHeader("PLACESINTEREST", 89, 5));
            placesLayout.Children.Add(CreateInfoLabel("Station.PlacesOfInterest", 90, true));
            stationInfo.Children.Add(placesLayout);

            // Connections
            var connectionLayout = new StackLayout { Spacing = 0 };
            connectionLayout.Triggers.Add(VisibilityTrigger(typeof(StackLayout), "Station.ConnectingOther", "", false));
            connectionLayout.Children.Add(CreateSectionHeader("CONNECTING", 91, 5));
            connectionLayout.Children.Add(CreateInfoLabel("Station.ConnectingOther", 92, true));
            stationInfo.Children.Add(connectionLayout);

            // Other information
            var otherLayout = new StackLayout { Spacing = 0 };
            otherLayout.Triggers.Add(VisibilityTrigger(typeof(StackLayout), "Station.Other", "", false));
            otherLayout.Children.Add(CreateSectionHeader("OTHERINFO", 93, 10));
            var otherLabel = CreateInfoLabel("Station.Other", 94, true);
            otherLabel.FontAttributes = FontAttributes.Italic;
            otherLayout.Children.Add(otherLabel);
            stationInfo.Children.Add(otherLayout);

            scrollContent.Children.Add(stationInfo);
            thescroll.Content = scrollContent;
            pageLayout.Children.Add(thescroll);
            pageLayout.Children.Add(new FooterMenu());

            Content = pageLayout;
        }

        /// <summary>
        /// A new image is returned on each call because a view can only have one parent, and each
        /// quick-action button needs its own arrow.
        /// </summary>
        private static Image CreateArrowImage()
        {
            var arrow = new Image
            {
                Source = "arrow_right",
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            AutomationProperties.SetIsInAccessibleTree(arrow, false);
            return arrow;
        }

        private LetterSpacingLabel CreateSectionHeader(string textKey, int tabIndex, double topMargin)
        {
            var label = new LetterSpacingLabel
            {
                TextColor = Color.Black,
                TabIndex = tabIndex,
                LetterSpacing = 0.1875f,
                Text = LocalizedText(textKey),
                VerticalOptions = LayoutOptions.Center,
                FontFamily = (string)FindResource("OpenSansBold"),
                FontSize = 14,
                FontAttributes = FontAttributes.Bold
            };
            // Zero leaves the default margin: ADDRESS passes 0, and PLACESINTEREST passes 5, which
            // gives a top margin of 5.
            if (topMargin != 0)
                label.Margin = new Thickness(0, topMargin, 0, 0);
            AutomationProperties.SetIsInAccessibleTree(label, true);
            return label;
        }

        /// <summary>
        /// Multi-line fields pass fillWidth true; city, state and zip pass false so they stay
        /// narrow and sit side by side in one row.
        /// </summary>
        private static Label CreateInfoLabel(string bindingPath, int tabIndex, bool fillWidth)
        {
            var label = new Label
            {
                TabIndex = tabIndex,
                TextColor = Color.Black
            };
            AutomationProperties.SetIsInAccessibleTree(label, true);
            label.SetBinding(Label.TextProperty, bindingPath);
            if (fillWidth)
                label.HorizontalOptions = LayoutOptions.FillAndExpand;
            return label;
        }

        private static string LocalizedText(string key)
        {
            // Resolves the key through TranslateExtension with a null service provider and casts
            // the result to string.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        /// <summary>
        /// The ListView calls this factory for each cell; every binding path here resolves against
        /// one item of StationTracks. With RecycleElement caching, cells are reused, so any
        /// per-item content must come through bindings rather than being set once.
        /// </summary>
        private ViewCell CreateStationCell()
        {
            var colorBar = new BoxView
            {
                CornerRadius = new CornerRadius(5, 0, 5, 0),
                WidthRequest = 11
            };
            AutomationProperties.SetIsInAccessibleTree(colorBar, false);
            // The item's Color value goes through the hexToColor converter to become the bar's
            // background.
            colorBar.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("Color", converter: (IValueConverter)FindResource("hexToColor")));

            var loopLabel = new LetterSpacingLabel();
            AutomationProperties.SetIsInAccessibleTree(loopLabel, true);
            loopLabel.LetterSpacing = 0.125f;
            loopLabel.SetBinding(Label.TextProperty, "LoopName");
            loopLabel.Style = (Style)FindResource("stopLoc");

            var directionLabel = new LetterSpacingLabel();
            AutomationProperties.SetIsInAccessibleTree(directionLabel, true);
            directionLabel.LetterSpacing = 0.125f;
            directionLabel.SetBinding(Label.TextProperty, "Direction");
            directionLabel.Style = (Style)FindResource("dirLoc");

            var nameStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(10, 18, 0, 17),
                HorizontalOptions = LayoutOptions.Start
            };
            nameStack.Children.Add(loopLabel);
            nameStack.Children.Add(directionLabel);

            var estimateLabel = new Label();
            estimateLabel.SetBinding(Label.TextProperty, "Estimate1");
            AutomationProperties.SetIsInAccessibleTree(estimateLabel, true);
            estimateLabel.Style = (Style)FindResource("timeToArrival");
            estimateLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;

            var unitLabel = new LetterSpacingLabel();
            AutomationProperties.SetIsInAccessibleTree(unitLabel, true);
            unitLabel.LetterSpacing = 0.125f;
            unitLabel.Text = "MIN";
            unitLabel.Style = (Style)FindResource("timeUnit");
            unitLabel.HorizontalOptions = LayoutOptions.Center;
            unitLabel.Margin = new Thickness(0, -1, 0, 0);

            var timeStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            timeStack.Children.Add(estimateLabel);
            timeStack.Children.Add(unitLabel);

            var arrow = new Image();
            AutomationProperties.SetIsInAccessibleTree(arrow, false);
            arrow.Source = ImageSource.FromFile("arrow_right");
            arrow.HorizontalOptions = LayoutOptions.End;
            arrow.HeightRequest = 30;
            arrow.Margin = new Thickness(0, 0, 16, 0);
            arrow.VerticalOptions = LayoutOptions.Center;

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            row.Children.Add(colorBar);
            row.Children.Add(nameStack);
            row.Children.Add(timeStack);
            row.Children.Add(arrow);

            // The row sits in a rounded frame with zero padding, so the colour bar runs flush to
            // the frame's left edge.
            var frame = new Frame
            {
                CornerRadius = 5f,
                MinimumHeightRequest = 50,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 5, 0, 5),
                BackgroundColor = Color.FromRgb(32, 38, 43),
                Content = row
            };

            return new ViewCell { View = frame };
        }

        /// <summary>
        /// Page resources are checked first, then application resources. A missing key returns
        /// null, and the callers' casts then yield a null style, font or converter.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
