/*
 * Builds a page that, given a non-empty URL, loads that address in a web view added to a container
 * declared in the page's XAML.
 */
using DallaTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Feedback : ContentPage
    {
        LinkViewModel vm;
        public Feedback(string url)
        {
            InitializeComponent();

            // With a null or empty url no web view is created, so the page shows only its XAML
            // content.
            if (!string.IsNullOrEmpty(url))
            {
                var webView = new WebView
                {
                    Source = url,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    MinimumHeightRequest = 200
                };
                // Keeps the embedded page reachable by screen readers.
                AutomationProperties.SetIsInAccessibleTree(webView, true);
                TheScroll.Children.Add(webView);

                webView.Source = url;
            }
        }
    }
}
