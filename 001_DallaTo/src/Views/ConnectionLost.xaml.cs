using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    // Shown when a page finds no Internet: once it is back, retrying leaves for the page that sent here (Home when that was the start-up page).
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectionLost : ContentPage
    {
        public ConnectionLost()
        {
            InitializeComponent();
        }

        async void Retry_Tapped(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                return;
            var app = (App)Application.Current;
            if (Navigation.NavigationStack[0] is Loading)
                app.MainPage = app.Home;
            else
                await Navigation.PopAsync();
        }
    }
}
