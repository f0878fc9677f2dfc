using DallaTo.CustomComponents;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchResults : ContentPage
    {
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

        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
