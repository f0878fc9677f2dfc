/*
 * Builds the Metromover transit page entirely in code and connects its taps to navigation. The
 * constructor first builds the layout, then makes a TransitPageViewModel the binding context, so
 * the bound labels, nearby list and refresh state read from it. Afterwards it attaches tap
 * handlers. Mode buttons replace the application's root page with the bus, rail or STS page held
 * on App, while quick links push detail pages onto this page's navigation stack. Mover info is
 * loaded once in the background at construction. Nearby movers and rider alerts are reloaded each
 * time the page appears with internet access.
 */
using DallaTo.CustomComponents;
using DallaTo.Helpers;
using DallaTo.Models;
using DallaTo.Services;
using DallaTo.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    public partial class TransitMover : ContentPage
    {
        /// <summary>
        /// These controls are assigned only inside InitializeComponent, so they stay null until it
        /// has run.
        /// </summary>
        private StackLayout FilterMenu;
        private StackLayout Button_Bus;
        private BoxView Button_BusBar;
        private StackLayout Button_Rail;
        private BoxView Button_RailBar;
        private StackLayout Button_Mover;
        private BoxView Button_MoverBar;
        private StackLayout Button_Sts;
        private BoxView Button_StsBar;
        private ScrollView TheScroll;
        private Frame button_MoverTracker;
        private Frame Button_SystemMapMover;
        private Frame Button_RiderAlertsMover;
        private Frame Button_ServiceUpdatesMover;
        private Frame Button_ServiceFacilities;
        private AdSlotHtml ad1;
        private AdSlotHtml ad2;
        private FooterMenu Footer;
        TransitPageViewModel vm;

        public TransitMover()
        {
            // Must come first: the tap wiring and Footer.ActivePage below use fields that
            // InitializeComponent assigns, and would throw NullReferenceException otherwise.
            InitializeComponent();
            vm = new TransitPageViewModel();
            // The bindings created in InitializeComponent (NearByMover, AlertsMoverCount,
            // MetromoverInfo, IsBusy) start resolving against vm from this point.
            BindingContext = vm;
            // Marks the transit tab as the current one in the footer menu.
            Footer.ActivePage = "transit";

            App app = (App)App.Current;
            Button_SystemMapMover.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // The page title joins two translated strings with a space.
                    await Navigation.PushAsync(new HtmlPage(true, "METROMOVER".Translate() + " " + "SYSTEMMAP".Translate(), "System Map Metromover", null));
                })
            });

            Button_Rail.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Replaces the whole root page with the rail page kept on App instead of
                    // pushing it. The two pops that follow are started without awaiting and return
                    // that page's stack toward its root.
                    app.MainPage = app.Transitrail;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
                })
            });

            Button_Bus.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Same switch as the rail button, targeting the bus page.
                    app.MainPage = app.Transit;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
               })
            });

            Button_Sts.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Same switch as the rail button, targeting the STS page.
                    app.MainPage = app.Transitsts;
                    app.MainPage.Navigation.PopAsync();
                    app.MainPage.Navigation.PopToRootAsync();
                })
            });

            button_MoverTracker.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // The second argument is 0 only when vm.HasLocationOn equals true; any other
                    // value gives 1.
                    Navigation.PushAsync(new MoverTracker(false, (vm.HasLocationOn == true) ? 0 : 1));
                })
            });

            Button_ServiceUpdatesMover.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {

                    await Navigation.PushAsync(new ServiceUpdates(2));

                })
            });
            Button_ServiceFacilities.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new Facilities(1));
                })
            });
            Button_RiderAlertsMover.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new Alert_Global(2));
                })
            });

            // Runs the info load on a thread-pool thread, so the constructor returns without
            // waiting for it.
            Task.Run(() =>
            {
                vm.LoadInfoCommand.Execute(null);
            });
        }

        protected override void OnAppearing()
        {

            base.OnAppearing();

            // Without internet access the ConnectionLost page is pushed and both loads are
            // skipped. The check runs again on every appearance.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
                return;
            }

            // Runs on each appearance, so returning from a pushed page reloads the nearby movers
            // and rider alerts. The nearby list can also rerun LoadNearByCommand through
            // pull-to-refresh.
            Task.Run(() =>
            {
                vm.LoadNearByCommand.Execute(null);
                vm.LoadRiderAlertsCommand.Execute(null);
            });

        }

        /// <summary>
        /// Called when the page is no longer visible.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Handles taps on the nearby list. The handler is async void, so the catch is the only
        /// place its errors end up.
        /// </summary>
        private async void NearTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var near = (HomeNearBy)e.Item;
                // Only items whose type is exactly "Mover" open a map. Other items do nothing.
                if (near.type == ("Mover"))
                {
                    // A vehicleid that int.Parse cannot read throws, and the empty catch absorbs
                    // it, so the tap has no effect.
                    await Navigation.PushAsync(new MoverMap(int.Parse(near.vehicleid)));
                }
            }
            catch (Exception)
            {

            }
        }

        // Row template of the tile list: each item is shown as a nearby tile bound to the item itself
        private static DataTemplate CreateNearByTileTemplate()
        {
            // The ListView calls this factory for each cell it creates. The "." binding makes each
            // tile's binding context the list item itself.
            return new DataTemplate(() =>
            {
                var tile = new NearByTile();
                tile.SetBinding(BindableObject.BindingContextProperty, ".");
                return new ViewCell { View = tile };
            });
        }

        #region layout

        /// <summary>
        /// Builds the page layout: header, transit mode bar, quick links, nearby movers, mover info, ads and footer.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            // Header
            var header = new LetterSpacingLabel
            {
                TabIndex = 1,
                LetterSpacing = 0.125f,
                Text = Translate("METROMOVER"),
                Style = (Style)Resource("headerTitle"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(19)
            };
            AutomationProperties.SetIsInAccessibleTree(header, true);

            var headerBar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 20, 10, 0),
                Spacing = 0,
                BackgroundColor = Color.FromHex("#20262B"),
                Children = { header }
            };

            // Transit mode bar
            Button_Bus = CreateModeButton(2, "metrobus button", "icon_bus", null, "BUS", 0);
            Button_BusBar = CreateModeBar(0, false);
            Button_BusBar.HeightRequest = 6;
            Button_Rail = CreateModeButton(3, "metrorail button", "icon_rail", "metrorail icon", "RAIL", 1);
            Button_RailBar = CreateModeBar(1, false);
            Button_Mover = CreateModeButton(4, "metromover button, selected", "icon_mover", "metromover icon", "MOVER", 2);
            Button_MoverBar = CreateModeBar(2, true);
            Button_Sts = CreateModeButton(5, "sts button", "icon_sts", "sts icon", "STS", 3);
            Button_StsBar = CreateModeBar(3, false);

            var modeGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = 84 },
                    new RowDefinition { Height = 6 }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children =
                {
                    Button_Bus, Button_BusBar,
                    Button_Rail, Button_RailBar,
                    Button_Mover, Button_MoverBar,
                    Button_Sts, Button_StsBar
                }
            };

            FilterMenu = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                BackgroundColor = Color.FromHex("#3A444C"),
                Children = { modeGrid }
            };

            // Quick links
            var quickLinksTitle = new LetterSpacingLabel
            {
                TabIndex = 6,
                LetterSpacing = 0.125f,
                Text = Translate("QUICKLINKS"),
                Style = (Style)Resource("myTransit"),
                Margin = new Thickness(0, 20, 0, 18)
            };
            AutomationProperties.SetIsInAccessibleTree(quickLinksTitle, true);

            button_MoverTracker = CreateQuickLink(7, "mover tracker button", new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Children = { CreateQuickLinkLabel("MOVERTRACKER"), CreateArrow() }
            });

            Button_SystemMapMover = CreateQuickLink(8, "metromover map button",
                CreateQuickLinkRow(CreateQuickLinkLabel("SYSTEMMAP"), CreateArrow()));

            var alertsCount = new LetterSpacingLabel
            {
                LetterSpacing = 0.1875f,
                Style = (Style)Resource("blueButtonText")
            };
            AutomationProperties.SetIsInAccessibleTree(alertsCount, false);
            alertsCount.SetBinding(Label.TextProperty, "AlertsMoverCount");

            Button_RiderAlertsMover = CreateQuickLink(9, "metromover rider alerts button",
                CreateQuickLinkRow(CreateQuickLinkLabel("RIDERALERTS"), alertsCount, CreateArrow()));

            Button_ServiceUpdatesMover = CreateQuickLink(10, "metromover service updates button",
                CreateQuickLinkRow(CreateQuickLinkLabel("SERVICEUPDATES"), CreateArrow()));

            var elevatorsArrow = CreateArrow();
            AutomationProperties.SetHelpText(elevatorsArrow, "arrow pointing right");

            Button_ServiceFacilities = CreateQuickLink(10, "ELEVATORS AND ESCALATORS button",
                CreateQuickLinkRow(CreateQuickLinkLabel("ELEVATORSESCALATORS"), elevatorsArrow));

            // Nearest movers
            var nearestTitle = new Label
            {
                Text = Translate("NEARESTMETROMOVER"),
                Style = (Style)Resource("myTransit"),
                TabIndex = 70,
                HorizontalOptions = LayoutOptions.Start
            };
            AutomationProperties.SetIsInAccessibleTree(nearestTitle, true);

            var hideWhenNoneNearby = new MultiTrigger(typeof(Label));
            hideWhenNoneNearby.Conditions.Add(new BindingCondition { Binding = new Binding("NearByMoverHeight"), Value = "0" });
            hideWhenNoneNearby.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            nearestTitle.Triggers.Add(hideWhenNoneNearby);

            var nearByList = new ListView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                TabIndex = 71,
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None,
                BackgroundColor = Color.FromHex("#16191C"),
                SeparatorVisibility = SeparatorVisibility.None,
                IsPullToRefreshEnabled = true,
                ItemTemplate = CreateNearByTileTemplate()
            };
            AutomationProperties.SetIsInAccessibleTree(nearByList, true);
            nearByList.SetBinding(ListView.ItemsSourceProperty, "NearByMover");
            nearByList.SetBinding(VisualElement.HeightRequestProperty, "NearByMoverHeight");
            nearByList.SetBinding(ListView.RefreshCommandProperty, "LoadNearByCommand");
            nearByList.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);
            nearByList.ItemTapped += NearTapped;

            var nearBySection = new StackLayout
            {
                Children = { nearestTitle, nearByList }
            };

            ad1 = new AdSlotHtml
            {
                TabIndex = 79,
                RequestedHeight = 100,
                RequestedWidth = 320,
                SlotID = "YOUR_AD_SLOT_ID_1"
            };
            AutomationProperties.SetIsInAccessibleTree(ad1, true);
            AutomationProperties.SetHelpText(ad1, "advertising");

            var links = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#16191C"),
                Padding = new Thickness(20),
                Spacing = 0,
                Children =
                {
                    quickLinksTitle,
                    button_MoverTracker,
                    Button_SystemMapMover,
                    Button_RiderAlertsMover,
                    Button_ServiceUpdatesMover,
                    Button_ServiceFacilities,
                    nearBySection,
                    ad1,
                    new CustomComponents.FindMover()
                }
            };

            // Mover info
            var infoIcon = new Image
            {
                Source = "icon_info",
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 21,
                WidthRequest = 21,
                Margin = new Thickness(0, 0, 10, 0)
            };
            AutomationProperties.SetIsInAccessibleTree(infoIcon, false);

            var infoTitle = new LetterSpacingLabel
            {
                TextColor = Color.Black,
                TabIndex = 80,
                LetterSpacing = 0.1875f,
                Text = Translate("MOVERINFO"),
                VerticalOptions = LayoutOptions.Center,
                FontFamily = (string)Resource("OpenSansBold"),
                FontSize = 14,
                FontAttributes = FontAttributes.Bold
            };
            AutomationProperties.SetIsInAccessibleTree(infoTitle, true);

            var infoHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40,
                Children = { infoIcon, infoTitle }
            };

            var infoSeparator = new BoxView
            {
                Style = (Style)Resource("SeparatorNotice"),
                Margin = new Thickness(0, 0, 0, 10)
            };
            AutomationProperties.SetIsInAccessibleTree(infoSeparator, false);

            var infoText = new Label
            {
                TextColor = Color.Black,
                FontFamily = "OpenSans",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TabIndex = 81
            };
            AutomationProperties.SetIsInAccessibleTree(infoText, true);
            infoText.SetBinding(Label.TextProperty, "MetromoverInfo");

            var infoSection = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Padding = new Thickness(20, 20, 20, 40),
                Children = { infoHeader, infoSeparator, infoText }
            };

            ad2 = new AdSlotHtml
            {
                TabIndex = 82,
                SlotID = "YOUR_AD_SLOT_ID_2",
                RequestedWidth = 300,
                RequestedHeight = 250
            };
            AutomationProperties.SetIsInAccessibleTree(ad2, true);
            AutomationProperties.SetHelpText(ad2, "advertising");

            var scrollContent = new StackLayout
            {
                BackgroundColor = Color.FromHex("#16191C"),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0,
                TranslationY = -20,
                Children = { links, infoSection, ad2 }
            };

            TheScroll = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = scrollContent
            };

            // Footer
            Footer = new FooterMenu();
            AutomationProperties.SetIsInAccessibleTree(Footer, true);

            Content = new StackLayout
            {
                BackgroundColor = Color.FromHex("#20262B"),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children = { headerBar, FilterMenu, TheScroll, Footer }
            };
        }

        /// <summary>
        /// Creates one of the transit mode buttons of the mode bar.
        /// </summary>
        private StackLayout CreateModeButton(int tabIndex, string helpText, string icon, string iconHelpText, string title, int column)
        {
            // WidthRequest comes from ModeIconWidth, so it varies by platform.
            var image = new Image
            {
                Source = icon,
                VerticalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = ModeIconWidth()
            };
            AutomationProperties.SetIsInAccessibleTree(image, false);
            // The bus button passes null here, so its icon gets no help text.
            if (iconHelpText != null)
                AutomationProperties.SetHelpText(image, iconHelpText);

            var label = new LetterSpacingLabel
            {
                LetterSpacing = 0.25f,
                Text = Translate(title),
                VerticalOptions = LayoutOptions.EndAndExpand,
                Style = (Style)Resource("metrobusCopy"),
                Margin = new Thickness(0, 5, 0, 10)
            };
            AutomationProperties.SetIsInAccessibleTree(label, false);

            // Each button spans one of the four equal star columns of the mode grid.
            var button = new StackLayout
            {
                TabIndex = tabIndex,
                Padding = new Thickness(0, 16, 0, 0),
                HeightRequest = 90,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children = { image, label }
            };
            AutomationProperties.SetIsInAccessibleTree(button, true);
            AutomationProperties.SetHelpText(button, helpText);
            // Column 0 to 3 gives the order bus, rail, mover, STS. Row 0 is the 84-high button
            // row.
            Grid.SetColumn(button, column);
            Grid.SetRow(button, 0);

            return button;
        }

        /// <summary>
        /// Creates the bar shown below the selected transit mode.
        /// </summary>
        private BoxView CreateModeBar(int column, bool isVisible)
        {
            // The bar sits in row 1, the 6-high strip under its button. On this page only the
            // mover call passes true, which marks Metromover as the selected mode.
            var bar = new BoxView
            {
                BackgroundColor = Color.FromHex("#1077BB"),
                IsVisible = isVisible
            };
            AutomationProperties.SetIsInAccessibleTree(bar, false);
            Grid.SetColumn(bar, column);
            Grid.SetRow(bar, 1);

            return bar;
        }

        /// <summary>
        /// Width of the transit mode icons per platform.
        /// </summary>
        private static double ModeIconWidth()
        {
            // Returns 80 on iOS and 40 on Android. The default -1 is the Xamarin.Forms value for
            // no requested width, so other platforms size the icon themselves.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return 80;
                case Device.Android:
                    return 40;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Creates a blue quick link button.
        /// </summary>
        private Frame CreateQuickLink(int tabIndex, string helpText, View content)
        {
            // The 15 bottom margin is what spaces the stacked quick links, since the parent layout
            // has Spacing 0.
            var frame = new Frame
            {
                TabIndex = tabIndex,
                Style = (Style)Resource("buttonBlue"),
                HeightRequest = 55,
                Margin = new Thickness(0, 0, 0, 15),
                Content = content
            };
            AutomationProperties.SetIsInAccessibleTree(frame, true);
            AutomationProperties.SetHelpText(frame, helpText);

            return frame;
        }

        /// <summary>
        /// Creates the horizontal content of a quick link button.
        /// </summary>
        private static StackLayout CreateQuickLinkRow(params View[] views)
        {
            // Spacing 0 leaves the arrow's EndAndExpand option to push it to the right edge.
            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            AutomationProperties.SetIsInAccessibleTree(row, false);

            // Views are added in argument order, so callers pass the label first and the arrow
            // last.
            foreach (View view in views)
                row.Children.Add(view);

            return row;
        }

        /// <summary>
        /// Creates the text of a quick link button.
        /// </summary>
        private static LetterSpacingLabel CreateQuickLinkLabel(string key)
        {
            var label = new LetterSpacingLabel
            {
                LetterSpacing = 0.1875f,
                Text = Translate(key),
                Style = (Style)Resource("blueButtonText")
            };
            AutomationProperties.SetIsInAccessibleTree(label, false);

            return label;
        }

        /// <summary>
        /// Creates the arrow shown at the right of a quick link button.
        /// </summary>
        private static Image CreateArrow()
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

        /// <summary>
        /// Returns the translated text for a key.
        /// </summary>
        private static string Translate(string key)
        {
            // Uses the XAML markup extension directly from code, with a null service provider, and
            // casts its result to string.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        /// <summary>
        /// Returns an application resource.
        /// </summary>
        private static object Resource(string key)
        {
            // Reads the application-wide resource dictionary. The caller casts the result to the
            // expected type, such as Style or string.
            return Application.Current.Resources[key];
        }

        #endregion layout
    }
}
