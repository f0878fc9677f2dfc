/*
 * Shows the user's active passes as either a list or a carousel, and opens a QR code page for the
 * pass tapped in the list or selected in the carousel. The constructor creates and binds the view
 * model, wires the tap gestures, and subscribes to app-wide messages that reload the passes. Type
 * relies on vm, so it only works after the constructor has run.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using DallaTo.ViewModels;
using DallaTo.Models;

namespace DallaTo.CustomComponents
{
    public partial class ActivatedWallet : ContentView
    {
        public ActivatedWalletViewModel vm;

        public string Type
        {
            set
            {
                vm.Type = value;
                // "Carousel" removes the list from thestack, and any other value removes the
                // carousel, so only one layout stays visible.
                if (value == "Carousel")
                    thestack.Children.Remove(passeslist);
                else
                    thestack.Children.Remove(carouselstack);
            }
        }

        async void ShowCode(object sender, ItemTappedEventArgs e)
        {
            // Errors are swallowed so the async void handler never throws back into the UI.
            try
            {
                if (e.Item is EasyPassActive pass)
                    await Navigation.PushAsync(new DallaTo.Views.QrCodePage(pass));
            }
            catch { }
        }

        async void OnCarouselPassSelected()
        {
            try
            {
                // Does nothing when no pass is selected or the selection is not an EasyPassActive.
                if (vm.SelectedCarouselPass is EasyPassActive pass)
                    await Navigation.PushAsync(new DallaTo.Views.QrCodePage(pass));
            }
            catch { }
        }

        public ActivatedWallet()
        {
            InitializeComponent();

            vm = new ActivatedWalletViewModel();
            BindingContext = vm;

            tapbox.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => OnCarouselPassSelected()) });
            Button_RefreshPasses.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => vm.LoadActivePassesCommand.Execute(null)) });
            // Login, logout and pass activation all trigger the same reload, which keeps the
            // wallet current.
            MessagingCenter.Subscribe<App>(Application.Current, "Login successfull", (sender) => vm.LoadActivePassesCommand.Execute(null));
            MessagingCenter.Subscribe<App>(Application.Current, "Logged out", (sender) => vm.LoadActivePassesCommand.Execute(null));
            MessagingCenter.Subscribe<App>(Application.Current, "Easy pass activated", (sender) => vm.LoadActivePassesCommand.Execute(null));
        }
    }
}
