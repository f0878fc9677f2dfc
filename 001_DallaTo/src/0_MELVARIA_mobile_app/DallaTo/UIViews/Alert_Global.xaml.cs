using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    public partial class Alert_Global : ContentPage
    {
        private DataTemplate CreateAlertItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerStrip = new BoxView
                {
                    BackgroundColor = Color.FromHex("#FFC934"),
                    CornerRadius = new CornerRadius(5, 5, 0, 0),
                    HeightRequest = 10
                };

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

        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Style)value;

            return (Style)Application.Current.Resources[key];
        }
    }
}
