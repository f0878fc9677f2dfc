using DallaTo.CustomComponents;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DallaTo.Views
{
    public partial class SearchResults : ContentPage
    {
        private sealed partial class dm {
            internal object LoadDataTemplate() {
                var viewCell = new ViewCell();

                var frame = new Frame();
                frame.SetValue(Frame.CornerRadiusProperty, 5f);
                frame.SetValue(Layout.PaddingProperty, new Thickness(0));
                frame.SetValue(VisualElement.MinimumHeightRequestProperty, 50d);
                frame.SetValue(View.MarginProperty, new Thickness(0, 10, 0, 0));
                frame.SetValue(VisualElement.BackgroundColorProperty, new Color(0.125490203499794d, 0.14901961386203766d, 0.16862745583057404d, 1d));

                var stackLayout1 = new StackLayout();
                stackLayout1.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);

                var boxView = new BoxView();
                boxView.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
                boxView.SetValue(BoxView.CornerRadiusProperty, new CornerRadius(5, 0, 5, 0));
                boxView.SetValue(VisualElement.WidthRequestProperty, 11d);
                boxView.SetBinding(VisualElement.BackgroundColorProperty, new Binding("color", converter: (IValueConverter)FindResource("hexToColor")));
                stackLayout1.Children.Add(boxView);

                var routeDescriptionStackLayout = new StackLayout();
                routeDescriptionStackLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Vertical);
                routeDescriptionStackLayout.SetValue(View.MarginProperty, new Thickness(10, 18, 0, 17));
                routeDescriptionStackLayout.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);

                var routeDescriptionLabel = new LetterSpacingLabel();
                routeDescriptionLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                routeDescriptionLabel.LetterSpacing = 0.125f;
                routeDescriptionLabel.SetBinding(Label.TextProperty, new Binding("routedescription"));
                routeDescriptionLabel.Style = (Style)FindResource("stopLoc");
                routeDescriptionStackLayout.Children.Add(routeDescriptionLabel);

                var directionStackLayout = new StackLayout();
                directionStackLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);

                var directionLabel = new LetterSpacingLabel();
                directionLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                directionLabel.LetterSpacing = 0.3125f;
                directionLabel.SetBinding(Label.TextProperty, new Binding("direccion"));
                directionLabel.Style = (Style)FindResource("dirLoc");
                directionLabel.VerticalOptions = LayoutOptions.Center;
                directionLabel.Opacity = 0.6d;
                directionStackLayout.Children.Add(directionLabel);
                routeDescriptionStackLayout.Children.Add(directionStackLayout);

                var headSignLabel = new LetterSpacingLabel();
                headSignLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                headSignLabel.LetterSpacing = 0.0625f;
                headSignLabel.SetBinding(Label.TextProperty, new Binding("HeadSign"));
                headSignLabel.Style = (Style)FindResource("toLoc");
                routeDescriptionStackLayout.Children.Add(headSignLabel);
                stackLayout1.Children.Add(routeDescriptionStackLayout);

                var timeAndDuration = new StackLayout();
                timeAndDuration.SetValue(Layout.PaddingProperty, new Thickness(0, 0, 3, 0));
                timeAndDuration.SetValue(StackLayout.OrientationProperty, StackOrientation.Vertical);
                timeAndDuration.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                timeAndDuration.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);

                var timeLabel = new Label();
                timeLabel.SetBinding(Label.TextProperty, new Binding("TimeStr"));
                timeLabel.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Small, timeLabel));
                timeLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                timeLabel.Style = (Style)FindResource("timeToArrival");
                timeLabel.HorizontalOptions = LayoutOptions.End;
                timeAndDuration.Children.Add(timeLabel);

                var timeUnitLabel = new LetterSpacingLabel();
                timeUnitLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                timeUnitLabel.LetterSpacing = 0.125f;
                timeUnitLabel.SetValue(Label.TextProperty, "MIN");
                timeUnitLabel.Style = (Style)FindResource("timeUnit");
                timeUnitLabel.HorizontalOptions = LayoutOptions.End;
                timeUnitLabel.SetValue(View.MarginProperty, new Thickness(0, -1, 0, 0));
                timeAndDuration.Children.Add(timeUnitLabel);
                stackLayout1.Children.Add(timeAndDuration);

                var arrowStackLayout = new StackLayout();
                arrowStackLayout.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
                arrowStackLayout.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);

                var image = new Image();
                image.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
                image.SetValue(Image.SourceProperty, ImageSource.FromFile("arrow_right"));
                image.SetValue(VisualElement.HeightRequestProperty, 30d);
                image.SetValue(View.MarginProperty, new Thickness(0, 0, 16, 0));
                image.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                arrowStackLayout.Children.Add(image);
                stackLayout1.Children.Add(arrowStackLayout);

                frame.SetValue(ContentView.ContentProperty, stackLayout1);
                viewCell.View = frame;
                return viewCell;
            }

            private object FindResource(string key) {
                foreach (var parent in parentValues) {
                    ResourceDictionary resources = (parent as VisualElement)?.Resources ?? (parent as Application)?.Resources;
                    if (resources != null && resources.TryGetValue(key, out var value))
                        return value;
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
