using System;
using DallaTo.Models;
using Xamarin.Forms;
using System.Linq;
using DallaTo.Services;
using DallaTo.CustomComponents;

namespace DallaTo.Views
{
	public partial class RailStation : ContentPage
	{
		public RailStation ()
		{
			InitializeComponent ();
            FilterButton.IsEnabled = false;
		}

        public void btnFilter_Clicked(object sender, EventArgs e)
        {
            int routeID = ((Button)sender).ClassId == "OrangeButton" ? 1 : 2;
            var vm = ((RailStationViewModel)BindingContext);
            var result = vm.RailStations.Where<RouteStation>(r => r.routeid == routeID && r.direccion == "Northbound").ToList<RouteStation>();
            for (int i = result.Count - 1; i >= 0; i--)
            {
                vm.RailStations.Insert(0, result[i]);
            }
            for (int i = vm.RailStations.Count -1; i >= 0; i--)
            {
                if (vm.RailStations[i].routeid != routeID || vm.RailStations[i].direccion != "Northbound")
                    vm.RailStations.RemoveAt(i);
            }
        }

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private ViewCell CreateStationCell()
        {
            var colorBar = new BoxView
            {
                CornerRadius = new CornerRadius(5, 0, 5, 0),
                WidthRequest = 11
            };
            AutomationProperties.SetIsInAccessibleTree(colorBar, false);
            colorBar.SetBinding(VisualElement.BackgroundColorProperty, new Binding("color", converter: (IValueConverter)FindResource("hexToColor")));

            var routeLabel = new LetterSpacingLabel
            {
                LetterSpacing = 0.0625f,
                Style = (Style)FindResource("blueButtonText")
            };
            AutomationProperties.SetIsInAccessibleTree(routeLabel, true);
            routeLabel.SetBinding(Label.TextProperty, "routedescription");

            var headSignLabel = new LetterSpacingLabel
            {
                LetterSpacing = 0.125f,
                Style = (Style)FindResource("stopLoc")
            };
            AutomationProperties.SetIsInAccessibleTree(headSignLabel, true);
            headSignLabel.SetBinding(Label.TextProperty, "HeadSign");

            var airportIcon = new Image
            {
                Source = "icon_mia",
                IsVisible = false
            };
            AutomationProperties.SetIsInAccessibleTree(airportIcon, true);

            var northboundTrigger = new MultiTrigger(typeof(Image));
            northboundTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("direccion"), Value = "Northbound" });
            northboundTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("routedescription"), Value = "Orange Line" });
            northboundTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            airportIcon.Triggers.Add(northboundTrigger);

            var departingTrigger = new MultiTrigger(typeof(Image));
            departingTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("direccion"), Value = "Departing Northbound" });
            departingTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("routedescription"), Value = "Orange Line" });
            departingTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            airportIcon.Triggers.Add(departingTrigger);

            var headSignRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            headSignRow.Children.Add(headSignLabel);
            headSignRow.Children.Add(airportIcon);

            var routeInfo = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(10, 5, 0, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            routeInfo.Children.Add(routeLabel);
            routeInfo.Children.Add(headSignRow);

            var timeLabel = new Label
            {
                Style = (Style)FindResource("timeToArrival"),
                HorizontalOptions = LayoutOptions.End
            };
            AutomationProperties.SetIsInAccessibleTree(timeLabel, true);
            timeLabel.SetBinding(Label.TextProperty, "TimeStr");

            var unitLabel = new LetterSpacingLabel
            {
                LetterSpacing = 0.125f,
                Text = "MIN",
                Style = (Style)FindResource("timeUnit"),
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, -1, 0, 0)
            };
            AutomationProperties.SetIsInAccessibleTree(unitLabel, true);

            var timeInfo = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            timeInfo.Children.Add(timeLabel);
            timeInfo.Children.Add(unitLabel);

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
            row.Children.Add(routeInfo);
            row.Children.Add(timeInfo);
            row.Children.Add(arrow);

            var card = new Frame
            {
                MinimumHeightRequest = 50,
                CornerRadius = 5,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 5, 0, 5),
                BackgroundColor = Color.FromRgb(32, 38, 43),
                Content = row
            };

            return new ViewCell { View = card };
        }
	}
}
