using System.Runtime;
using DallaTo.CustomComponents;
using DallaTo.Extensions;
using DallaTo.Models;
using DallaTo.ViewModels;
using Esri.ArcGISRuntime;
using Esri.ArcGISRuntime.Geometry;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Xamarin.Forms.PlatformConfiguration;
using ZXing.Net.Mobile.Forms;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalletPage : ContentPage
    {
        private DataTemplate CreateEasyCardTemplate()
        {
            return new DataTemplate(() =>
            {
                var cardImage = new Image
                {
                    Source = "easycard_s",
                    WidthRequest = 101,
                    HeightRequest = 63
                };
                AutomationProperties.SetIsInAccessibleTree(cardImage, false);

                var nickNameLabel = new LetterSpacingLabel { LetterSpacing = 0.0625f };
                AutomationProperties.SetIsInAccessibleTree(nickNameLabel, true);
                nickNameLabel.SetBinding(Label.TextProperty, "mediaNickName");
                nickNameLabel.SetDynamicResource(VisualElement.StyleProperty, "sectionTitle");

                var serialLabel = new Label();
                AutomationProperties.SetIsInAccessibleTree(serialLabel, true);
                serialLabel.SetBinding(Label.TextProperty, "mediaSerialNbr");
                serialLabel.SetDynamicResource(VisualElement.StyleProperty, "dirLoc");

                var textStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(15, 0, 0, 0)
                };
                textStack.Children.Add(nickNameLabel);
                textStack.Children.Add(serialLabel);

                var cardStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                cardStack.Children.Add(cardImage);
                cardStack.Children.Add(textStack);

                var easyCardFrame = new Frame
                {
                    StyleId = "easycardframe",
                    CornerRadius = 5,
                    Padding = new Thickness(15, 19, 22, 21),
                    Margin = new Thickness(0, 0, 0, 10),
                    BackgroundColor = Color.FromHex("#3A444C"),
                    HasShadow = false,
                    Content = cardStack
                };

                var cell = new ViewCell { View = easyCardFrame };
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("easycardframe", easyCardFrame);

                return cell;
            });
        }
    }
}
