using System.ComponentModel;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Location;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.UI.Controls;
using Esri.ArcGISRuntime.UI.Editing;
using Esri.ArcGISRuntime.Http;
using Esri.ArcGISRuntime.Tasks.NetworkAnalysis;
using Esri.ArcGISRuntime.Tasks.Geocoding;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DallaTo.CustomComponents;
using DallaTo.Controllers;
using DallaTo.Helpers;
using DallaTo.Models;
using DallaTo.Renderers;
using CarouselView.FormsPlugin.Abstractions;

namespace DallaTo.Views
{
  public partial class TransitPage : ContentPage
  {
    private object LoadStopCellTemplate()
    {
      var cell = new ViewCell();

      var frame = new Frame
      {
        MinimumHeightRequest = 50d,
        Margin = new Thickness(0d, 0d, 0d, 5d),
        BackgroundColor = Color.FromRgb(32, 38, 43)
      };

      var row = new StackLayout
      {
        Orientation = StackOrientation.Horizontal,
        HorizontalOptions = LayoutOptions.FillAndExpand
      };

      var stopInfo = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        Margin = new Thickness(0d, 0d, 0d, 0d),
        VerticalOptions = LayoutOptions.CenterAndExpand,
        HorizontalOptions = LayoutOptions.Start
      };

      var nameLabel = new LetterSpacingLabel();
      AutomationProperties.SetIsInAccessibleTree(nameLabel, true);
      nameLabel.LetterSpacing = 0.125f;
      nameLabel.SetBinding(Label.TextProperty, "Name");
      nameLabel.Style = GetResourceStyle("stopLoc");
      stopInfo.Children.Add(nameLabel);

      var descriptionLabel = new LetterSpacingLabel();
      AutomationProperties.SetIsInAccessibleTree(descriptionLabel, true);
      descriptionLabel.LetterSpacing = 0.0625f;
      descriptionLabel.SetBinding(Label.TextProperty, "Description");
      descriptionLabel.Style = GetResourceStyle("toLoc");
      stopInfo.Children.Add(descriptionLabel);

      row.Children.Add(stopInfo);

      var distanceInfo = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        HorizontalOptions = LayoutOptions.EndAndExpand,
        MinimumWidthRequest = 100d,
        VerticalOptions = LayoutOptions.Center
      };

      var distanceLabel = new Label();
      AutomationProperties.SetIsInAccessibleTree(distanceLabel, true);
      distanceLabel.FontSize = Device.GetNamedSize(NamedSize.Small, distanceLabel);
      distanceLabel.SetBinding(Label.TextProperty, "DistanceToMe");
      distanceLabel.Style = GetResourceStyle("timeToArrival");
      distanceLabel.HorizontalOptions = LayoutOptions.End;
      distanceInfo.Children.Add(distanceLabel);

      var unitLabel = new LetterSpacingLabel();
      AutomationProperties.SetIsInAccessibleTree(unitLabel, true);
      unitLabel.FontSize = Device.GetNamedSize(NamedSize.Small, unitLabel);
      unitLabel.LetterSpacing = 0.125f;
      unitLabel.Text = "MI";
      unitLabel.Style = GetResourceStyle("timeUnit");
      unitLabel.HorizontalOptions = LayoutOptions.End;
      unitLabel.Margin = new Thickness(0d, -1d, 0d, 0d);
      distanceInfo.Children.Add(unitLabel);

      row.Children.Add(distanceInfo);

      frame.Content = row;
      cell.View = frame;
      return cell;
    }

    private Style GetResourceStyle(string key)
    {
      if (Resources != null && Resources.TryGetValue(key, out var value))
        return (Style)value;
      return (Style)Application.Current.Resources[key];
    }
  }
}
