using Xamarin.Forms;

namespace DallaTo.Views {
    public partial class HomePage : ContentPage {

        private sealed partial class bd {

            internal object LoadDataTemplate() {
                var frame = new Frame {
                    CornerRadius = 5f,
                    MinimumHeightRequest = 90.0,
                    Padding = new Thickness(10.0),
                    Margin = new Thickness(0.0, 5.0, 0.0, 0.0),
                    BackgroundColor = new Color(0.12549020349979401, 0.14901961386203766, 0.16862745583057404, 1.0)
                };

                var rowLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

                var colorBox = new BoxView {
                    CornerRadius = new CornerRadius(5, 0, 5, 0),
                    WidthRequest = 11.0
                };
                AutomationProperties.SetIsInAccessibleTree(colorBox, false);
                colorBox.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("Color", converter: (IValueConverter)FindResource("hexToColor")));
                rowLayout.Children.Add(colorBox);

                var detailsLayout = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(10.0, 0.0, 0.0, 0.0),
                    HorizontalOptions = LayoutOptions.Start
                };

                var routeLabel = new Label();
                AutomationProperties.SetIsInAccessibleTree(routeLabel, true);
                routeLabel.SetBinding(Label.TextProperty, new Binding("RouteID"));
                routeLabel.Style = (Style)FindResource("stopLoc");
                var noRouteTrigger = new MultiTrigger(typeof(Label));
                noRouteTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("RouteID"), Value = "0" });
                noRouteTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                routeLabel.Triggers.Add(noRouteTrigger);
                detailsLayout.Children.Add(routeLabel);

                var nameLabel = new Label();
                AutomationProperties.SetIsInAccessibleTree(nameLabel, true);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                nameLabel.Style = (Style)FindResource("stopLoc");
                detailsLayout.Children.Add(nameLabel);

                var directionLabel = new Label();
                AutomationProperties.SetIsInAccessibleTree(directionLabel, true);
                directionLabel.SetBinding(Label.TextProperty, new Binding("TranslatedDirection"));
                directionLabel.Style = (Style)FindResource("dirLoc");
                directionLabel.VerticalOptions = LayoutOptions.Center;
                var railTrigger = new MultiTrigger(typeof(Label));
                railTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("Type"), Value = "Rail" });
                railTrigger.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 0.0 });
                directionLabel.Triggers.Add(railTrigger);
                var moverTrigger = new MultiTrigger(typeof(Label));
                moverTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("Type"), Value = "Mover" });
                moverTrigger.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 0.0 });
                directionLabel.Triggers.Add(moverTrigger);
                detailsLayout.Children.Add(directionLabel);

                var typeLabel = new Label();
                AutomationProperties.SetIsInAccessibleTree(typeLabel, true);
                typeLabel.SetBinding(Label.TextProperty, new Binding("Type"));
                typeLabel.Style = (Style)FindResource("timeUnit");
                detailsLayout.Children.Add(typeLabel);

                rowLayout.Children.Add(detailsLayout);

                var arrowLayout = new StackLayout {
                    Padding = new Thickness(0.0, 0.0, 3.0, 0.0),
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                AutomationProperties.SetIsInAccessibleTree(arrowLayout, true);
                AutomationProperties.SetHelpText(arrowLayout, "tap to access more details about this station or bus stop");

                var arrowImage = new Image {
                    Source = ImageSource.FromFile("arrow_right"),
                    HeightRequest = 30.0,
                    Margin = new Thickness(0.0, 0.0, 16.0, 0.0),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };
                AutomationProperties.SetIsInAccessibleTree(arrowImage, true);
                AutomationProperties.SetHelpText(arrowImage, "arrow pointing to the right");
                arrowLayout.Children.Add(arrowImage);

                rowLayout.Children.Add(arrowLayout);

                frame.Content = rowLayout;
                var viewCell = new ViewCell { View = frame };
                return viewCell;
            }

            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        if (parent is VisualElement element && element.Resources != null
                            && element.Resources.TryGetValue(key, out var value)) {
                            return value;
                        }
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out var appValue)) {
                    return appValue;
                }
                return null;
            }
        }
    }
}
