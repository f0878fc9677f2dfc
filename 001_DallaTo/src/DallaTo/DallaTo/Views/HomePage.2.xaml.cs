using DallaTo.CustomComponents;
using DallaTo.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace DallaTo.Views
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class HomePage : ContentPage
    {
        private string[] icons = new string[] {"arrow_down_s_line",
             "arrow_right_s_line", "arrow_up_s_line"};
        private ModalUtils _modalUtils = ModalUtils.Instance;
        public HomePage ()
		{
			InitializeComponent ();
		}

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private DataTemplate CreateStopItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var colorMarker = new BoxView
                {
                    CornerRadius = new CornerRadius(5, 0, 5, 0),
                    WidthRequest = 11
                };
                AutomationProperties.SetIsInAccessibleTree(colorMarker, false);
                colorMarker.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("Color", converter: (IValueConverter)FindResource("hexToColor")));

                var routeLabel = new Label
                {
                    Style = (Style)FindResource("stopLoc")
                };
                AutomationProperties.SetIsInAccessibleTree(routeLabel, true);
                routeLabel.SetBinding(Label.TextProperty, new Binding("RouteID"));
                var hideWhenNoRoute = new MultiTrigger(typeof(Label));
                hideWhenNoRoute.Conditions.Add(new BindingCondition
                {
                    Binding = new Binding("RouteID"),
                    Value = "0"
                });
                hideWhenNoRoute.Setters.Add(new Setter
                {
                    Property = VisualElement.IsVisibleProperty,
                    Value = false
                });
                routeLabel.Triggers.Add(hideWhenNoRoute);

                var nameLabel = new Label
                {
                    Style = (Style)FindResource("stopLoc")
                };
                AutomationProperties.SetIsInAccessibleTree(nameLabel, true);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

                var directionLabel = new Label
                {
                    Style = (Style)FindResource("dirLoc"),
                    VerticalOptions = LayoutOptions.Center
                };
                AutomationProperties.SetIsInAccessibleTree(directionLabel, true);
                directionLabel.SetBinding(Label.TextProperty, new Binding("TranslatedDirection"));

                var infoStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(10, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.Start
                };
                infoStack.Children.Add(routeLabel);
                infoStack.Children.Add(nameLabel);
                infoStack.Children.Add(directionLabel);

                var arrowImage = new Image
                {
                    Source = ImageSource.FromFile("arrow_right"),
                    HeightRequest = 30,
                    Margin = new Thickness(0, 0, 16, 0),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };
                AutomationProperties.SetIsInAccessibleTree(arrowImage, true);
                AutomationProperties.SetHelpText(arrowImage, "arrow pointing to the right");

                var arrowStack = new StackLayout
                {
                    Padding = new Thickness(0, 0, 3, 0),
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                AutomationProperties.SetIsInAccessibleTree(arrowStack, true);
                AutomationProperties.SetHelpText(arrowStack, "tap to access more details about this station or bus stop");
                arrowStack.Children.Add(arrowImage);

                var rowStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                rowStack.Children.Add(colorMarker);
                rowStack.Children.Add(infoStack);
                rowStack.Children.Add(arrowStack);

                var frame = new Frame
                {
                    CornerRadius = 5,
                    MinimumHeightRequest = 90,
                    Padding = new Thickness(10),
                    Margin = new Thickness(0, 5, 0, 0),
                    BackgroundColor = Color.FromHex("#20262B"),
                    Content = rowStack
                };

                return new ViewCell { View = frame };
            });
        }
    }
}
