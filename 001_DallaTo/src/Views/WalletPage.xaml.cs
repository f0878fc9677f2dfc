using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Mapping.Popups;
using Esri.ArcGISRuntime.Security;
using Esri.ArcGISRuntime.UI.Controls;
using DallaTo.CustomComponents;
using DallaTo.Helpers;
using DallaTo.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalletPage : ContentPage
    {
        public WalletPage()
        {
            InitializeComponent();
        }

        private ViewCell CreateEasyPassPurchasedCell()
        {
            var passImage = new Xamarin.Forms.Image
            {
                WidthRequest = 101,
                HeightRequest = 63
            };
            AutomationProperties.SetIsInAccessibleTree(passImage, false);
            passImage.SetBinding(Xamarin.Forms.Image.SourceProperty, "Img");

            var typeLabel = new LetterSpacingLabel
            {
                LetterSpacing = 0.0625f,
                Style = FindStyle("sectionTitle")
            };
            AutomationProperties.SetIsInAccessibleTree(typeLabel, true);
            typeLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "Type");

            var notActiveLabel = new Xamarin.Forms.Label
            {
                Text = Translate("NOTACTIVE"),
                Style = FindStyle("sectionText")
            };
            AutomationProperties.SetIsInAccessibleTree(notActiveLabel, false);

            var remainingLabel = new LetterSpacingLabel
            {
                LetterSpacing = 0.0625f,
                Text = Translate("REMAINING"),
                Style = FindStyle("sectionTitle")
            };
            AutomationProperties.SetIsInAccessibleTree(remainingLabel, true);

            var countLabel = new LetterSpacingLabel
            {
                Style = FindStyle("sectionTitle")
            };
            countLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "Count");

            var remainingLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            remainingLayout.Children.Add(remainingLabel);
            remainingLayout.Children.Add(countLabel);

            var detailsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(15, 0, 0, 0)
            };
            detailsLayout.Children.Add(typeLabel);
            detailsLayout.Children.Add(notActiveLabel);
            detailsLayout.Children.Add(remainingLayout);

            var arrowImage = new Xamarin.Forms.Image
            {
                Source = "arrow_right",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 22
            };
            AutomationProperties.SetIsInAccessibleTree(arrowImage, false);

            var arrowLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            arrowLayout.Children.Add(arrowImage);

            var contentLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            contentLayout.Children.Add(passImage);
            contentLayout.Children.Add(detailsLayout);
            contentLayout.Children.Add(arrowLayout);

            var easypasspurchasedframe = new Xamarin.Forms.Frame
            {
                StyleId = "easypasspurchasedframe",
                CornerRadius = 5,
                Padding = new Thickness(15, 19, 22, 21),
                Margin = new Thickness(0, 0, 0, 10),
                BackgroundColor = Color.FromHex("#3A444C"),
                HasShadow = false,
                Content = contentLayout
            };

            return new ViewCell
            {
                View = easypasspurchasedframe
            };
        }

        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return (Style)value;
            }

            return (Style)Application.Current.Resources[key];
        }

        private static string Translate(string text)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = text }).ProvideValue(null);
        }
    }
}
