/*
 * Checks the address typed into the RailAddressSearch control when the rail search handler runs,
 * then pushes a rail SearchResults page or shows a translated alert.
 */
using System;
using DallaTo.Helpers;
using DallaTo.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.CustomComponents
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FindRail : ContentView
	{
        /// <summary>
        /// Translated once when the view is built, so these keep the language that was active then.
        /// </summary>
        string title = TranslateExtension.Translate("MISSINGADDRESS");
        string error = TranslateExtension.Translate("ADDRESSERROR");
        public FindRail ()
		{
			InitializeComponent ();
        }
        private async void SearchAddressRail(object sender, EventArgs e)
        {
            if( RailAddressSearch.vm.IsValidAddress)
            {
                // When the entry equals the translated my-location label, no suggestion is passed.
                if (RailAddressSearch.vm.SearchAddress == TranslateExtension.Translate("MYLOCATION"))
                {
                   await Navigation.PushAsync(new SearchResults("Rail",null));
                }
                else
                {
                    await Navigation.PushAsync(new SearchResults(RailAddressSearch.vm.SelectedSuggestion, "Rail"));                                   
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(title, error, "Ok");
            }
        }
    }
}
