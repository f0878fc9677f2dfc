using DallaTo.Models;
using Plugin.Geolocator;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            this.BindingContext = new HomeBinding();
            

            InitializeComponent();
            if (Settings.log == "" || Settings.password == "")
            {
                App.Current.MainPage.Navigation.PushAsync(new Login());
            }
        }
         
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            Wallet.RefreshWallet();
        }
      
        private void planatrip_Clicked(object sender, EventArgs e)
        {
            Preferences.Set("WhereTo", currloc.Text);
            App.Current.MainPage.Navigation.PushAsync(new Journey());
        }

      
    }
}
