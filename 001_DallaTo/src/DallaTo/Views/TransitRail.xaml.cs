using DallaTo.ViewModels;
using Xamarin.Forms;

namespace DallaTo.Views {
    public partial class TransitRail : ContentPage {
        public string TransitType { get; set; }
        private RailViewModel viewModelRail;

        public TransitRail(string option) {
            BindingContext = viewModelRail = new RailViewModel(option);
            InitializeComponent();

            Footer.ActivePage = option;
            Footer.ForceActiveMenu = option;
            TransitType = option;

            switch (option) {
                case "rail":
                    Button_Bus.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    Button_BusBar.BackgroundColor = Color.FromHex("414f5e");
                    Button_Rail.HorizontalOptions = LayoutOptions.Center;
                    Button_RailBar.IsVisible = true;
                    Button_RailBar.HorizontalOptions = LayoutOptions.Center;
                    Button_Sts.HorizontalOptions = LayoutOptions.EndAndExpand;
                    Button_StsBar.BackgroundColor = Color.FromHex("414f5e");
                    break;
                case "bus":
                    Button_Bus.HorizontalOptions = LayoutOptions.Center;
                    Button_BusBar.IsVisible = true;
                    Button_BusBar.HorizontalOptions = LayoutOptions.Center;
                    Button_Rail.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    Button_RailBar.BackgroundColor = Color.FromHex("414f5e");
                    Button_Sts.HorizontalOptions = LayoutOptions.EndAndExpand;
                    Button_StsBar.BackgroundColor = Color.FromHex("414f5e");
                    break;
                default:
                    break;
            }

            FilterMenu.SetBinding(IsVisibleProperty, new Binding { Source = Footer, Path = "FlyoutIsPresented" });

            TheScroll.Scrolled += this.OnScrolled;

            AdvertViewModel.Page = "schedules";
            ad1.BindingContext = new AdvertViewModel();
            ad2.BindingContext = new AdvertViewModel();
        }

        public TransitRail() {
        }

        void OnScrolled(object sender, ScrolledEventArgs e) {
            FilterMenu.TranslationY = e.ScrollY;
        }

        protected override void OnAppearing() {
            base.OnAppearing();

            FilterMenu.BackgroundColor = Footer.HeaderColor;

            viewModelRail.getTrAlerts();
            viewModelRail.getMessages();

            Footer.OnAppearing();

            ad1.paintContent();
            ad2.paintContent();

            ad1.OnAppearing();
            ad2.OnAppearing();

            if( ad1.bndcontext.html != null )
                ad1.IsVisible = true;

            if( ad2.bndcontext.html != null )
                ad2.IsVisible = true;

        }
    }
}
