using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using DallaTo.Helpers;
using DallaTo.ViewModels;
using DallaTo.CustomComponents;

namespace DallaTo.Views
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusStop : ContentPage
    {
        public BusStop ()
        {
            InitializeComponent ();
        }

        private object LookupResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private DataTemplate CreateArrivalTemplate()
        {
            return new DataTemplate(() =>
            {
                var colorStrip = new BoxView
                {
                    CornerRadius = new CornerRadius(5, 0, 5, 0),
                    WidthRequest = 11
                };
                AutomationProperties.SetIsInAccessibleTree(colorStrip, false);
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

                var unitLabel = new LetterSpacingLabel
                {
                    LetterSpacing = 0.125f,
                    Text = "MIN",
                    Style = (Style)LookupResource("timeUnit"),
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, -1, 0, 0)
                };
                AutomationProperties.SetIsInAccessibleTree(unitLabel, true);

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
