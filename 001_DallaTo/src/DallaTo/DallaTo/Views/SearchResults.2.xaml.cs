using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Esri.ArcGISRuntime.Symbology;
using Color = System.Drawing.Color;
using Esri.ArcGISRuntime.Location;
using Xamarin.Essentials;
using DallaTo.Models;
using DallaTo.ViewModels;
using DallaTo.Services;
using DallaTo.Helpers;
using DallaTo.CustomComponents;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchResults : ContentPage
    {
        public SearchResults()
        {
            InitializeComponent();
        }

        private DataTemplate CreateSearchResultTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();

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

        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Style)value;
            return (Style)Application.Current.Resources[key];
        }
    }
}
