/*
 * Builds the rider alerts page entirely in code, with a header, a three-tab filter strip and one
 * alert list per transit mode, all bound to an AlertViewModel. The tab constructor creates the
 * view model, wires taps on each tab to showtab, starts loading the lists and then opens the
 * requested tab. showtab is the single place that decides which results section and which
 * underline bar are visible. The two item templates set how alerts look: the dark template is used
 * for the bus list, and the yellow card template for the rail and mover lists.
 */
using System;
using DallaTo.CustomComponents;
using DallaTo.Helpers;
using DallaTo.Services;
using DallaTo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Alert_Global : ContentPage
    {
        /// <summary>
        /// Set only by the tab constructor; the parameterless constructor leaves it null and sets
        /// no BindingContext, so nothing bound in the lists resolves on that path.
        /// </summary>
        AlertViewModel vm;
        /// <summary>
        /// Each of these UI fields is assigned inside InitializeComponent, so they are null until
        /// it has run; both constructors call it first for that reason.
        /// </summary>
        StackLayout FilterMenu;
        StackLayout Button_Bus;
        BoxView Button_BusBar;
        StackLayout Button_Rail;
        BoxView Button_RailBar;
        StackLayout Button_Mover;
        BoxView Button_MoverBar;
        StackLayout BusResults;
        StackLayout RailResults;
        StackLayout MoverResults;

        /// <summary>
        /// A null tab falls back to the bus tab (0), and an index other than 0, 1 or 2 leaves every
        /// section hidden because showtab has no default case.
        /// </summary>
        public Alert_Global(int? tab)
        {
            InitializeComponent();

            vm = new AlertViewModel();
            BindingContext = vm;
            // The closures capture a fixed index per tab, so tapping Rail always calls showtab(1)
            // no matter which tab is currently shown.
            Button_Bus.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { showtab(0); }) });
            Button_Rail.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { showtab(1); }) });
            Button_Mover.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { showtab(2); }) });
            // BindingContext has to be set before this runs, so that the lists, their empty-state
            // triggers and the refresh indicator pick up the view model's changes.
            vm.LoadListsCommand.Execute(null);
            // Runs after the lists are requested, so the first DataStore.AppCounter call and the
            // focus change happen once the page is built.
            showtab(tab ?? 0);

        }

        /// <summary>
        /// Builds the same layout and hides the navigation bar, but adds no tap handlers, so the
        /// tabs do nothing when tapped on this path.
        /// </summary>
        public Alert_Global()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Fills the named fields by hand and sets Content, so showtab and the click handlers
        /// depend on this having run first.
        /// </summary>
        void InitializeComponent()
        {
            var pageColor = Color.FromHex("#20262B");
            var resultsColor = Color.FromHex("#16191C");
            double iconWidth = Device.RuntimePlatform == Device.iOS ? 80d
                : Device.RuntimePlatform == Device.Android ? 40d : -1d;

            var root = new StackLayout
            {
                BackgroundColor = pageColor,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 20, 10, 0),
                BackgroundColor = pageColor,
                Spacing = 0
            };

            var backButton = new BackButton { TabIndex = 2 };
            AutomationProperties.SetIsInAccessibleTree(backButton, true);
            AutomationProperties.SetHelpText(backButton, "back button");
            header.Children.Add(backButton);

            var title = new LetterSpacingLabel
            {
                TabIndex = 1,
                LetterSpacing = 0.125f,
                Text = Translate("RIDERALERTS"),
                Style = GetStyle("headerTitle"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(19)
            };
            AutomationProperties.SetIsInAccessibleTree(title, true);
            header.Children.Add(title);
            root.Children.Add(header);

            FilterMenu = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                BackgroundColor = Color.FromHex("#3A444C")
            };

            var tabsGrid = new Grid();
            AutomationProperties.SetIsInAccessibleTree(tabsGrid, true);
            tabsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(84) });
            tabsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(6) });
            tabsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tabsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tabsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Button_Bus = CreateTab("icon_bus", "BUS", true, 3, "metrobus rider alerts button, selected", 0, iconWidth);
            tabsGrid.Children.Add(Button_Bus);
            Button_BusBar = CreateBar(0, true);
            Button_BusBar.HeightRequest = 6;
            tabsGrid.Children.Add(Button_BusBar);

            Button_Rail = CreateTab("icon_rail", "RAIL", false, 4, "metrorail rider alerts button", 1, iconWidth);
            tabsGrid.Children.Add(Button_Rail);
            Button_RailBar = CreateBar(1, false);
            tabsGrid.Children.Add(Button_RailBar);

            Button_Mover = CreateTab("icon_mover", "MOVER", false, 5, "metromover rider alerts button", 2, iconWidth);
            tabsGrid.Children.Add(Button_Mover);
            Button_MoverBar = CreateBar(2, false);
            tabsGrid.Children.Add(Button_MoverBar);

            FilterMenu.Children.Add(tabsGrid);
            root.Children.Add(FilterMenu);

            var results = new StackLayout
            {
                BackgroundColor = resultsColor,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0
            };

            BusResults = CreateResults("NORIDERBUS", "HasBus", "BusAlerts", 7,
                CreateDarkAlertItemTemplate(), resultsColor);
            results.Children.Add(BusResults);

            RailResults = CreateResults("NORIDERRAIL", "HasRail", "RailAlerts", 100,
                CreateAlertItemTemplate(), resultsColor);
            RailResults.IsVisible = false;
            results.Children.Add(RailResults);

            MoverResults = CreateResults("NORIDERMOVER", "HasMover", "MoverAlerts", 200,
                CreateAlertItemTemplate(), resultsColor);
            MoverResults.IsVisible = false;
            results.Children.Add(MoverResults);

            root.Children.Add(results);
            root.Children.Add(new FooterMenu());

            Content = root;
        }

        /// <summary>
        /// Looks up the localized text for key through the app's TranslateExtension, called with no
        /// service provider.
        /// </summary>
        static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        /// <summary>
        /// Reads only application-level resources; the ResourceDictionary indexer throws for a
        /// missing key, unlike FindStyle, which returns null.
        /// </summary>
        static Style GetStyle(string key)
        {
            return (Style)Application.Current.Resources[key];
        }

        /// <summary>
        /// Places the tab in row 0 of the tabs grid at the given column; labelInTree puts only the
        /// bus label in the accessibility tree, so the other tabs are announced through their help
        /// text alone.
        /// </summary>
        static StackLayout CreateTab(string icon, string textKey, bool labelInTree, int tabIndex, string helpText, int column, double iconWidth)
        {
            var tab = new StackLayout
            {
                TabIndex = tabIndex,
                Padding = new Thickness(0, 16, 0, 0),
                HeightRequest = 90,
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
            AutomationProperties.SetIsInAccessibleTree(tab, true);
            AutomationProperties.SetHelpText(tab, helpText);
            Grid.SetColumn(tab, column);
            Grid.SetRow(tab, 0);

            var image = new Image
            {
                Source = icon,
                VerticalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = iconWidth
            };
            AutomationProperties.SetIsInAccessibleTree(image, false);
            tab.Children.Add(image);

            var label = new LetterSpacingLabel
            {
                LetterSpacing = 0.25f,
                Text = Translate(textKey),
                VerticalOptions = LayoutOptions.EndAndExpand,
                Style = GetStyle("metrobusCopy"),
                Margin = new Thickness(0, 5, 0, 10)
            };
            AutomationProperties.SetIsInAccessibleTree(label, labelInTree);
            tab.Children.Add(label);

            return tab;
        }

        /// <summary>
        /// The bar sits in row 1 (height 6) under the tab in the same column, and its visibility
        /// marks which tab is selected. Only the bus bar starts visible, which matches the default
        /// tab.
        /// </summary>
        static BoxView CreateBar(int column, bool visible)
        {
            var bar = new BoxView
            {
                IsVisible = visible,
                BackgroundColor = Color.FromHex("#1077BB")
            };
            AutomationProperties.SetIsInAccessibleTree(bar, false);
            Grid.SetColumn(bar, column);
            Grid.SetRow(bar, 1);
            return bar;
        }

        /// <summary>
        /// Builds a section holding an empty-state label and a pull-to-refresh ListView. Every path
        /// is resolved against the inherited BindingContext, so hasAlertsPath and alertsPath must
        /// name properties of the view model.
        /// </summary>
        static StackLayout CreateResults(string noAlertsKey, string hasAlertsPath, string alertsPath, int listTabIndex, DataTemplate itemTemplate, Color backgroundColor)
        {
            var section = new StackLayout();

            var noAlertsLabel = new Label
            {
                IsVisible = false,
                Style = GetStyle("myTransit"),
                Margin = new Thickness(5, 20, 10, 5),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                TabIndex = 14,
                Text = Translate(noAlertsKey)
            };
            // The label starts hidden and is shown only while the bound flag equals false; a null
            // or unresolved binding does not match, so the label stays hidden.
            var noAlertsTrigger = new MultiTrigger(typeof(Label));
            noAlertsTrigger.Conditions.Add(new BindingCondition { Binding = new Binding(hasAlertsPath), Value = false });
            noAlertsTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            noAlertsLabel.Triggers.Add(noAlertsTrigger);
            section.Children.Add(noAlertsLabel);

            var alertsList = new ListView
            {
                TabIndex = listTabIndex,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                BackgroundColor = backgroundColor,
                SeparatorVisibility = SeparatorVisibility.None,
                SelectionMode = ListViewSelectionMode.None,
                IsPullToRefreshEnabled = true,
                ItemTemplate = itemTemplate
            };
            // Every section binds the same RefreshCommand and IsBusy, so pulling down on any one
            // list refreshes through the one shared command.
            alertsList.SetBinding(ListView.ItemsSourceProperty, alertsPath);
            AutomationProperties.SetIsInAccessibleTree(alertsList, true);
            alertsList.SetBinding(ListView.RefreshCommandProperty, "RefreshCommand");
            // OneWay means the view model alone ends the spinner: the list sets IsRefreshing when
            // pulled, but that value never flows back to IsBusy.
            alertsList.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);
            section.Children.Add(alertsList);

            return section;
        }

        /// <summary>
        /// Unlike showtab, this changes the bars' colors and not their IsVisible, and it records no
        /// AppCounter call. A bar that showtab has hidden stays hidden after this runs.
        /// </summary>
        void Button_Bus_Clicked(System.Object sender, System.EventArgs e)
        {
            BusResults.IsVisible = true;
            RailResults.IsVisible = false;
            MoverResults.IsVisible = false;
            // The cast unboxes the resource directly, so a missing "metrobusBlue" key or a
            // non-Color value throws here.
            Button_BusBar.BackgroundColor = (Color)Application.Current.Resources["metrobusBlue"];
            Button_RailBar.BackgroundColor = Color.FromHex("#505357");
            Button_MoverBar.BackgroundColor = Color.FromHex("#505357");
            AutomationProperties.SetHelpText(Button_Bus, "metrobus rider alerts button, selected");
            AutomationProperties.SetHelpText(Button_Rail, "metrorail rider alerts button");
            AutomationProperties.SetHelpText(Button_Mover, "metromover rider alerts button");
        }

        /// <summary>
        /// Mirrors Button_Bus_Clicked with the rail section and bar selected; the other two bars
        /// get the gray #505357.
        /// </summary>
        void Button_Rail_Clicked(System.Object sender, System.EventArgs e)
        {
            BusResults.IsVisible = false;
            RailResults.IsVisible = true;
            MoverResults.IsVisible = false;
            Button_BusBar.BackgroundColor = Color.FromHex("#505357");
            Button_RailBar.BackgroundColor = (Color)Application.Current.Resources["metrobusBlue"];
            Button_MoverBar.BackgroundColor = Color.FromHex("#505357");
            AutomationProperties.SetHelpText(Button_Bus, "metrobus rider alerts button");
            AutomationProperties.SetHelpText(Button_Rail, "metrorail rider alerts button, selected");
            AutomationProperties.SetHelpText(Button_Mover, "metromover rider alerts button");
        }

        /// <summary>
        /// Mirrors Button_Bus_Clicked with the mover section and bar selected.
        /// </summary>
        void Button_Mover_Clicked(System.Object sender, System.EventArgs e)
        {
            BusResults.IsVisible = false;
            RailResults.IsVisible = false;
            MoverResults.IsVisible = true;
            Button_BusBar.BackgroundColor = Color.FromHex("#505357");
            Button_RailBar.BackgroundColor = Color.FromHex("#505357");
            Button_MoverBar.BackgroundColor = (Color)Application.Current.Resources["metrobusBlue"];
            AutomationProperties.SetHelpText(Button_Bus, "metrobus rider alerts button");
            AutomationProperties.SetHelpText(Button_Rail, "metrorail rider alerts button");
            AutomationProperties.SetHelpText(Button_Mover, "metromover rider alerts button, selected");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            base.OnAppearing();
            // Any state other than full Internet access counts as offline here, including
            // local-only or constrained access. In that case a ConnectionLost page is pushed every
            // time this page appears.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                // The push is not awaited, so OnAppearing returns before the navigation finishes.
                Navigation.PushAsync(new ConnectionLost());
            }
        }

        /// <summary>
        /// Hides all three sections and bars first, so exactly one pair is visible after a valid
        /// index. For example, showtab(1) leaves only RailResults and Button_RailBar visible.
        /// </summary>
        private void showtab(int tab)
        {
            BusResults.IsVisible = false;
            RailResults.IsVisible = false;
            MoverResults.IsVisible = false;
            Button_BusBar.IsVisible = false;
            Button_RailBar.IsVisible = false;
            Button_MoverBar.IsVisible = false;

            switch (tab)
            {
                case 0:
                    // Records the tab view each time the tab is shown, including the first showing
                    // from the constructor.
                    DataStore.AppCounter("Rider Alerts", "Bus");
                    BusResults.IsVisible = true;
                    Button_BusBar.IsVisible = true;
                    // Moves focus to the newly shown section, and the help text below marks only
                    // the selected tab as "selected" for screen readers.
                    BusResults.Focus();
                    AutomationProperties.SetHelpText(Button_Bus, "metrobus rider alerts button, selected");
                    AutomationProperties.SetHelpText(Button_Rail, "metrorail rider alerts button");
                    AutomationProperties.SetHelpText(Button_Mover, "metromover rider alerts button");
                    break;

                case 1:
                    DataStore.AppCounter("Rider Alerts", "Rail");
                    RailResults.IsVisible = true;
                    Button_RailBar.IsVisible = true;
                    RailResults.Focus();
                    AutomationProperties.SetHelpText(Button_Bus, "metrobus rider alerts button");
                    AutomationProperties.SetHelpText(Button_Rail, "metrorail rider alerts button, selected");
                    AutomationProperties.SetHelpText(Button_Mover, "metromover rider alerts button");
                    break;

                case 2:
                    DataStore.AppCounter("Rider Alerts", "Mover");
                    Button_MoverBar.IsVisible = true;
                    MoverResults.IsVisible = true;
                    MoverResults.Focus();
                    AutomationProperties.SetHelpText(Button_Bus, "metrobus rider alerts button");
                    AutomationProperties.SetHelpText(Button_Rail, "metrorail rider alerts button");
                    AutomationProperties.SetHelpText(Button_Mover, "metromover rider alerts button, selected");
                    break;
            }
        }

        /// <summary>
        /// Builds a rail or mover cell: a yellow strip with rounded top corners sits directly above
        /// a square-cornered yellow Frame, so the pair reads as one card rounded only at the top.
        /// </summary>
        private DataTemplate CreateAlertItemTemplate()
        {
            // The lambda runs once per cell the ListView creates, so every cell gets its own views
            // and bindings on its item.
            return new DataTemplate(() =>
            {
                var headerStrip = new BoxView
                {
                    BackgroundColor = Color.FromHex("#FFC934"),
                    CornerRadius = new CornerRadius(5, 5, 0, 0),
                    HeightRequest = 10
                };

                // DateStr, TimeStr and Message are read from each list item, not from the view
                // model.
                var dateLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Style = FindStyle("AlertText")
                };
                AutomationProperties.SetIsInAccessibleTree(dateLabel, true);
                dateLabel.SetBinding(Label.TextProperty, "DateStr");

                var timeLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    Style = FindStyle("AlertText")
                };
                AutomationProperties.SetIsInAccessibleTree(timeLabel, true);
                timeLabel.SetBinding(Label.TextProperty, "TimeStr");

                var dateTimeRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                dateTimeRow.Children.Add(dateLabel);
                dateTimeRow.Children.Add(timeLabel);

                var alertIcon = new Image
                {
                    Source = "icon_alert",
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 25, 0, 20)
                };
                AutomationProperties.SetIsInAccessibleTree(alertIcon, false);

                var messageLabel = new Label
                {
                    Style = FindStyle("FaqQuestionText"),
                    TextColor = Color.FromHex("#16191C"),
                    HorizontalTextAlignment = TextAlignment.Center
                };
                AutomationProperties.SetIsInAccessibleTree(messageLabel, true);
                messageLabel.SetBinding(Label.TextProperty, "Message");

                var cardContent = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };
                cardContent.Children.Add(dateTimeRow);
                cardContent.Children.Add(alertIcon);
                cardContent.Children.Add(messageLabel);

                var card = new Frame
                {
                    CornerRadius = 0,
                    Padding = new Thickness(20, 10, 20, 25),
                    Margin = new Thickness(0),
                    BackgroundColor = Color.FromHex("#FFC934"),
                    HasShadow = false,
                    Content = cardContent
                };

                // Spacing 0 keeps the strip and the frame touching, so no gap breaks the card
                // shape.
                var root = new StackLayout
                {
                    Margin = new Thickness(20),
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 0
                };
                root.Children.Add(headerStrip);
                root.Children.Add(card);

                return new ViewCell { View = root };
            });
        }

        /// <summary>
        /// Builds a bus cell. It adds a Route line between the date row and the message, and it
        /// keeps every label in the accessibility tree.
        /// </summary>
        private DataTemplate CreateDarkAlertItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var dateLabel = new Label();
                dateLabel.SetBinding(Label.TextProperty, "DateStr");
                dateLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                dateLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                dateLabel.Style = FindStyle("FaqQuestion");

                var timeLabel = new Label();
                timeLabel.SetBinding(Label.TextProperty, "TimeStr");
                timeLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                timeLabel.HorizontalOptions = LayoutOptions.End;
                timeLabel.Style = FindStyle("FaqQuestion");

                var header = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0.0, 0.0, 0.0, 20.0)
                };
                header.Children.Add(dateLabel);
                header.Children.Add(timeLabel);

                var routeLabel = new Label();
                routeLabel.SetBinding(Label.TextProperty, "Route");
                routeLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                routeLabel.Style = FindStyle("FaqQuestion");

                var messageLabel = new Label();
                messageLabel.SetBinding(Label.TextProperty, "Message");
                messageLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                messageLabel.Style = FindStyle("FaqQuestionText");
                messageLabel.Margin = new Thickness(0.0, 5.0, 0.0, 3.0);

                var content = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };
                content.Children.Add(header);
                content.Children.Add(routeLabel);
                content.Children.Add(messageLabel);

                var card = new Frame
                {
                    CornerRadius = 5F,
                    Padding = new Thickness(14.0, 24.0, 14.0, 24.0),
                    Margin = new Thickness(0.0, 0.0, 0.0, 20.0),
                    BackgroundColor = new Color(0.125490203499794, 0.14901961386203766, 0.16862745583057404, 1.0),
                    HasShadow = false,
                    Content = content
                };

                return new ViewCell { View = card };
            });
        }

        /// <summary>
        /// Checks the page's own resources first, then the application's, and returns null if
        /// neither has the key. A value that is not a Style also comes back as null through the as
        /// cast, so the label keeps its default look.
        /// </summary>
        private Style FindStyle(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as Style;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
