using System;
using DallaTo.CustomComponents;
using DallaTo.Helpers;
using DallaTo.Models;
using DallaTo.ViewModels;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Alert_Global : ContentPage
    {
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

        public Alert_Global()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }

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
                new DataTemplate(new BusAlertTemplate { root = this }.LoadDataTemplate), resultsColor);
            results.Children.Add(BusResults);

            RailResults = CreateResults("NORIDERRAIL", "HasRail", "RailAlerts", 100,
                new DataTemplate(new RailAlertTemplate { root = this }.LoadDataTemplate), resultsColor);
            RailResults.IsVisible = false;
            results.Children.Add(RailResults);

            MoverResults = CreateResults("NORIDERMOVER", "HasMover", "MoverAlerts", 200,
                new DataTemplate(new MoverAlertTemplate { root = this }.LoadDataTemplate), resultsColor);
            MoverResults.IsVisible = false;
            results.Children.Add(MoverResults);

            root.Children.Add(results);
            root.Children.Add(new FooterMenu());

            Content = root;
        }

        static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        static Style GetStyle(string key)
        {
            return (Style)Application.Current.Resources[key];
        }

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
            alertsList.SetBinding(ListView.ItemsSourceProperty, alertsPath);
            AutomationProperties.SetIsInAccessibleTree(alertsList, true);
            alertsList.SetBinding(ListView.RefreshCommandProperty, "RefreshCommand");
            alertsList.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);
            section.Children.Add(alertsList);

            return section;
        }

        void Button_Bus_Clicked(System.Object sender, System.EventArgs e)
        {
            BusResults.IsVisible = true;
            RailResults.IsVisible = false;
            MoverResults.IsVisible = false;
            Button_BusBar.BackgroundColor = (Color)Application.Current.Resources["metrobusBlue"];
            Button_RailBar.BackgroundColor = Color.FromHex("#505357");
            Button_MoverBar.BackgroundColor = Color.FromHex("#505357");
            AutomationProperties.SetHelpText(Button_Bus, "metrobus rider alerts button, selected");
            AutomationProperties.SetHelpText(Button_Rail, "metrorail rider alerts button");
            AutomationProperties.SetHelpText(Button_Mover, "metromover rider alerts button");
        }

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

        void XButton_Filter_Sel(System.Object sender, System.EventArgs e)
        {
            FilterMenu.IsVisible = false;
            if (sender is Alert_GlobalViewModel model)
            {
                if (BusResults.IsVisible == true)
                {
                    model.FilterRoute("bus");
                    return;
                }

                if (RailResults.IsVisible == true)
                {
                    model.FilterRoute("rail");
                    return;
                }

                if (MoverResults.IsVisible == true)
                {
                    model.FilterRoute("mover");
                    return;
                }
            }

        }
    }
}
