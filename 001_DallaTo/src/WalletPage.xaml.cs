using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DallaTo.Models;
using DallaTo.Services;
using System.Threading.Tasks;
using System.Linq;
using static DallaTo.Services.Utilities;
using DallaTo.CustomComponents;
using System.Timers;
using System.Windows;
using DallaTo.ViewModels;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalletPage : ContentPage
    {
        WalletViewModel vm;
        private bool refresh;
        private DateTime lastrefreshed = DateTime.Now;
        private string activation = Helpers.TranslateExtension.Translate("ACTIVATION");
        string prompt = Helpers.TranslateExtension.Translate("ACTIVATEPROMPT");
        string yes = Helpers.TranslateExtension.Translate("YES");
        string no = Helpers.TranslateExtension.Translate("NO");
        string error = Helpers.TranslateExtension.Translate("ACTIVATIONERROR");
        string successm = Helpers.TranslateExtension.Translate("ACTIVATIONSUCCESS");
        public WalletPage()
        {
            InitializeComponent();
            MessagingCenter.Subscribe<App>((App)Application.Current, "Login successfull", (sender) => { vm.LoadPurchasedPassesCommand.Execute(null);Wallet.vm.LoadActivePassesCommand.Execute(null); });
            MessagingCenter.Subscribe<App>((App)Application.Current, "refresh passes", (sender) => { refresh = true; });
            MessagingCenter.Subscribe<App>((App)Application.Current, "Logged out", (sender) => { vm.LoadPurchasedPassesCommand.Execute(null); Wallet.vm.LoadActivePassesCommand.Execute(null); });
            Button_RefreshPasses.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { if (Wallet != null) Wallet.vm.LoadActivePassesCommand.Execute(null); vm.LoadPurchasedPassesCommand.Execute(null); }) });

            Button_Profile.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { Navigation.PushAsync(new MyAccount()); }) });
            Button_BuyNewEasyPass.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { refresh = true; Navigation.PushAsync(new TransitStorePage("easypass")); }) });
            Button_BuyNewEasyCard.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { Navigation.PushAsync(new TransitStorePage("products")); }) });
            vm = new WalletViewModel();
            BindingContext = vm;
            Footer.ActivePage = "wallet";
            new Task(() => { vm.LoadPurchasedPassesCommand.Execute(null); Wallet.vm.LoadActivePassesCommand.Execute(null); }).Start();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
                return;
            }
            DataStore.AppCounter("Transit Store");
            var now = DateTime.Now;
            if (lastrefreshed.AddHours(1) < now || !Wallet.vm.HasActive || now.Hour == 2)
            {
                lastrefreshed = now;
                Wallet.vm.LoadActivePassesCommand.Execute(null);
            }
            if (refresh)
            {
                refresh = false;
                new Task(() => { vm.LoadPurchasedPassesCommand.Execute(null); }).Start();
            }
        }

        private async void ActivatePass(object sender, ItemTappedEventArgs e)
        {
            try
            {
            if (await DisplayAlert(activation, prompt, yes, no))
            {
                PassGroup pass = (PassGroup)e.Item;

                if (pass.Passes.Any())
                {
                    vm.SelectedpassToActivate = pass.Passes[0].Id;
                    bool done = await Task.Run(async () => await vm.ActivatePass2());
                    string message = error;
                    if (done)
                    {
                        message = successm;
                        vm.LoadPurchasedPassesCommand.Execute(null);
                    }
                    await DisplayAlert(activation, message, "Ok");
                }
            }
            }
            catch { }
        }

        private void ManageEasyCards(object sender, EventArgs e)
        {
            Navigation.PushAsync(new TransitStorePage("easycards"));
        }

        private async void CardClicked(object sender, ItemTappedEventArgs e)
        {
            EasyCard card = (EasyCard)e.Item;
            Navigation.PushAsync(new TransitStorePage("easycards", "EasyCard=" + card.mediaSerialNbr));
        }
    }
}
