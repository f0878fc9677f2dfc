/*
 * Opens a bus search results page from either a typed stop id or the address chosen in
 * BusAddressSearch, and shows a translated alert when neither is usable.
 */
using System;
using DallaTo.Helpers;
using DallaTo.Views;
using Xamarin.Forms;

namespace DallaTo.CustomComponents
{
    public partial class FindBus : ContentView
    {
        string title = TranslateExtension.Translate("MISSINGADDRESS");
        string error = TranslateExtension.Translate("ADDRESSERROR");

        public FindBus()
        {
            InitializeComponent();    
        }

        async void SearchAddressBus(object sender, EventArgs e)
        {
            // A non-empty stop id wins, and the return skips the address checks even if an address
            // is also filled.
            if (!String.IsNullOrEmpty(StopId.Text))
            {
                await Navigation.PushAsync(new SearchResults("Bus", @StopId.Text));
                return;
            }

            if (BusAddressSearch.vm.IsValidAddress)
            {
                // Matching the translated my-location label picks the constructor without a
                // suggestion.
                if(BusAddressSearch.vm.SearchAddress == TranslateExtension.Translate("MYLOCATION"))
                {
                    await Navigation.PushAsync(new SearchResults("Bus"));
                }
                else
                await Navigation.PushAsync(new SearchResults(BusAddressSearch.vm.SelectedSuggestion,"Bus"));
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(title, error, "Ok");
            }
        }
    }
}
