using CSVImportExport;
using DallaTo.CustomComponents;
using DallaTo.Helpers;
using DallaTo.ViewModels;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchResults : ContentPage
    {
        public SearchResults ()
        {
            InitializeComponent();
        }

        private ViewCell CreateResultCell()
        {
            var colorBar = new BoxView
            {
                CornerRadius = new CornerRadius(5, 0, 5, 0),
                WidthRequest = 11
            };
            AutomationProperties.SetIsInAccessibleTree(colorBar, false);
            colorBar.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("Color", converter: (IValueConverter)FindResource("hexToColor")));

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
            estimateLabel.Style = (Style)FindResource("timeToArrival");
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

        private LetterSpacingLabel CreateSpacedLabel(string path, string styleKey)
        {
            var label = new LetterSpacingLabel();
            AutomationProperties.SetIsInAccessibleTree(label, true);
            label.LetterSpacing = 0.125f;
            label.SetBinding(Label.TextProperty, path);
            label.Style = (Style)FindResource(styleKey);
            return label;
        }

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
    }
}
