using ICSharpCode.SharpZipLib.Zip;
using DallaTo.CustomComponents;
using DallaTo.Helpers;
using DallaTo.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DallaTo.Views
{
    public partial class MoverStation : ContentPage
    {
        private ViewCell CreateStationCell()
        {
            var colorBar = new BoxView
            {
                CornerRadius = new CornerRadius(5, 0, 5, 0),
                WidthRequest = 11
            };
            AutomationProperties.SetIsInAccessibleTree(colorBar, false);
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
