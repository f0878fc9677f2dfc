using DallaTo.CustomComponents;
using DallaTo.Helpers;
using DallaTo.Models;
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Facilities : ContentPage
    {
        public Facilities()
        {
            try
            {
                InitializeComponent();
                lstMarkers.ItemTemplate = new DataTemplate(() =>
                {
                    #region NEW

                    LetterSpacingLabel lblLocationName = new LetterSpacingLabel()
                    {
                        LetterSpacing = 0.3125f,
                        Opacity = 0.6,
                        Style = (Style)App.Current.Resources["dirLoc"],
                        VerticalOptions = LayoutOptions.Center
                    };
                    AutomationProperties.SetIsInAccessibleTree(lblLocationName, true);
                    lblLocationName.SetBinding(Label.TextProperty, "LocationName");

                    LetterSpacingLabel lblDescription = new LetterSpacingLabel()
                    {
                        LetterSpacing = 0.125f,
                        Style = (Style)App.Current.Resources["stopLoc"]
                    };

                    AutomationProperties.SetIsInAccessibleTree(lblDescription, true);
                    lblDescription.SetBinding(Label.TextProperty, "Description");

                    StackLayout lyt = new StackLayout() { Orientation = StackOrientation.Vertical, Children = { lblLocationName, lblDescription }, HorizontalOptions = LayoutOptions.FillAndExpand };

                    Frame frame = new Frame()
                    {
                        CornerRadius = 5,
                        Padding = new Thickness(5),
                        Margin = new Thickness(0, 5, 0, 0),
                        BackgroundColor = new Color(34.0 / 255, 60.0 / 255, 74.0 / 255, 1)
                    };
                    frame.Content = lyt;
                    ViewCell cell = new ViewCell() { View = frame };
                    return cell;
                    #endregion
                });
               
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }

        private static DataTemplate CreateLocationTemplate()
        {
            return new DataTemplate(() =>
            {
                LetterSpacingLabel lblLocationName = new LetterSpacingLabel()
                {
                    LetterSpacing = 0.3125f,
                    Style = (Style)App.Current.Resources["dirLoc"],
                    VerticalOptions = LayoutOptions.Center,
                    Opacity = 0.6
                };
                AutomationProperties.SetIsInAccessibleTree(lblLocationName, true);
                lblLocationName.SetBinding(Label.TextProperty, "LocationName");

                LetterSpacingLabel lblDescription = new LetterSpacingLabel()
                {
                    LetterSpacing = 0.125f,
                    Style = (Style)App.Current.Resources["stopLoc"]
                };
                AutomationProperties.SetIsInAccessibleTree(lblDescription, true);
                lblDescription.SetBinding(Label.TextProperty, "Description");

                StackLayout lyt = new StackLayout() { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { lblLocationName, lblDescription } };

                Frame frame = new Frame()
                {
                    CornerRadius = 5,
                    Padding = new Thickness(5),
                    Margin = new Thickness(0, 5, 0, 0),
                    BackgroundColor = new Color(32.0 / 255, 38.0 / 255, 43.0 / 255, 1),
                    Content = lyt
                };
                return new ViewCell() { View = frame };
            });
        }
    }
}
