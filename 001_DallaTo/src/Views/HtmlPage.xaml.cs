/*
 * Shows a page with a title and a web view whose content is either a link loaded through
 * LinkViewModel or raw HTML passed in directly. The page also listens for the App's "this is a
 * pdf" message. On Android, that message opens the view model's link outside the app and closes
 * this page. The listener is attached in the constructor, dropped when the page disappears and
 * attached again when it appears.
 */
using System;
using DallaTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HtmlPage : ContentPage
    {

        LinkViewModel vm;
        /// <summary>
        /// Keeps the handler delegate so OnAppearing can register the same one again after
        /// OnDisappearing removed it.
        /// </summary>
        Action<App> openPdf;
        public HtmlPage(bool isAppforward, string title, string source, string v1 = null, string v2 = null, string v3 = null, string v4 = null, string v5 = null)
        {
            InitializeComponent();

            thetitle.Text = title;


            MessagingCenter.Subscribe<App>(
                this,
                "this is a pdf",
                openPdf = async (sender) =>
                {
                    try
                    {
                        if (Device.RuntimePlatform == "Android")
                        {
                            Device.OpenUri(new Uri(vm.Link));
                            await Navigation.PopAsync();
                        }

                    }
                    catch
                    {

                    }
                  
                });



            // When true, source and v1 to v5 go to LinkViewModel, whose GetTheLinkAsync is started
            // but not awaited, so the constructor returns before the link is fetched.
            if (isAppforward == true)
            {
               
                 vm = new LinkViewModel(source, v1, v2,v3,v4,v5);
                BindingContext = vm;
                vm.GetTheLinkAsync();
            }
            else
            {

                // Otherwise source is shown as literal HTML markup.
                thewebview.Source = new HtmlWebViewSource
                {
                    Html = source,
                  
                }; ;
            }




        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Unsubscribing first keeps a single registration, since the constructor has already
            // subscribed before the first OnAppearing.
            MessagingCenter.Unsubscribe<App>(this, "this is a pdf");
            MessagingCenter.Subscribe<App>(this, "this is a pdf", openPdf);
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<App>(this, "this is a pdf");
            base.OnDisappearing();
        }
    }
}
