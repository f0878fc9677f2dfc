/*
 * Handles an address search: if the address in MoverAddressSearch's view model is valid it pushes
 * a SearchResults page, otherwise it shows an alert built from translated strings.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DallaTo.Views;

namespace DallaTo.CustomComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindMover : ContentView 
    {
        /// <summary>
        /// Both alert strings are translated once, when the view is created, not each time the
        /// alert is shown.
        /// </summary>
        string title = Helpers.TranslateExtension.Translate("MISSINGADDRESS");
        string error = Helpers.TranslateExtension.Translate("ADDRESSERROR");

        public FindMover()
        {
            InitializeComponent();
        }

        async void SearchAddressMover(System.Object sender, System.EventArgs e)
        {
            if (MoverAddressSearch.vm.IsValidAddress)
            {
                // The search text is compared with the translated my-location label, so the match
                // uses the same translation lookup.
                if (MoverAddressSearch.vm.SearchAddress == Helpers.TranslateExtension.Translate("MYLOCATION"))
                {
                    await Navigation.PushAsync(new SearchResults("Mover", null));
                }
                else
                {
                    await Navigation.PushAsync(new SearchResults(MoverAddressSearch.vm.SelectedSuggestion, "Mover"));
                }
            }
            else
            {
                // An invalid address leaves navigation unchanged and only shows the alert.
                await Application.Current.MainPage.DisplayAlert(title, error, "Ok");
            }
        }
    }
}
