/*
 * Drives an address search box backed by the ArcGIS World geocoding service. GetAddressSuggestions
 * asks a LocatorTask for up to three US suggestions and publishes them together with a list
 * height. SetSuggestion copies the chosen label into SearchAddress and hides the list.
 * SetMyLocationCommand turns IsValidAddress on and ClearSuggestion turns it off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Symbology;
using DallaTo.Views;
using Xamarin.Forms;
using Esri.ArcGISRuntime.Tasks;
using Esri.ArcGISRuntime.Tasks.Geocoding;
using DallaTo.Helpers;
using DallaTo.Services;
using DallaTo.Models;
using ZXing;
using ZXing.Net.Mobile;
using Plugin.Media;
using ZXing.Net.Mobile.Forms;
using Xamarin.Essentials;

namespace DallaTo.ViewModels
{
    public class AddressSearchViewModel : BaseViewModel
    {
        public LocatorTask _geocoder;
        public Command SetMyLocationCommand;
        public AddressSearchViewModel()
        {
            IsValidAddress = false;
            SuggestionsHeight = 0;

            _geocoder = new LocatorTask(new Uri("https://geocode.arcgis.com/arcgis/rest/services/World/GeocodeServer"));
            // The load starts here without being awaited; GetAddressSuggestions awaits LoadAsync
            // again so that LocatorInfo is available before it is read.
            _geocoder.LoadAsync();

            SetMyLocationCommand = new Command(async () => await SetMyLocation());
        }
        
        async Task SetMyLocation()
        {
            IsValidAddress = true;
            SuggestionsHeight = 0;
            // Uses the translated MYLOCATION text in place of a typed address and counts it as a
            // valid address.
            SearchAddress = TranslateExtension.Translate("MYLOCATION");
        }

        public SuggestResult SelectedSuggestion
        {
            get { return suggestResult; }
            set { SetProperty(ref suggestResult, value); }
        }
        SuggestResult suggestResult;

        public string SearchAddress
        {
            set { SetProperty(ref searchAddress, value); }
            get { return searchAddress; }
        }
        string searchAddress;

        public bool IsValidAddress
        {
            set { SetProperty(ref isValidAddress, value); }
            get { return isValidAddress; }
        }
        bool isValidAddress;

        public int SuggestionsHeight
        {
            set { SetProperty(ref suggestionsHeight, value); }
            get { return suggestionsHeight; }
        }
        int suggestionsHeight;

        /// <summary>
        /// The setter gives each suggestion 20 units of height, so an empty collection collapses
        /// the list to 0.
        /// </summary>
        public ObservableCollection<SuggestResult> Suggestions
        {
            set { SetProperty(ref suggestions, value); 
                SuggestionsHeight = suggestions.Count * 20;
            }
            get { return suggestions; }
        }
        private ObservableCollection<SuggestResult> suggestions;

        /// <summary>
        /// When the locator does not support suggestions, none of the properties change.
        /// </summary>
        public async Task GetAddressSuggestions(string searchText)
        {
            await _geocoder.LoadAsync();
            if (_geocoder.LocatorInfo.SupportsSuggestions)
            {
                SuggestParameters suggestParams = new SuggestParameters()
                {
                    MaxResults = 3,
                    CountryCode = "US"
                };
                IReadOnlyList<SuggestResult> suggestResults = await _geocoder.SuggestAsync(searchText, suggestParams);

                Suggestions = new ObservableCollection<SuggestResult>(suggestResults);
                // Replaces the 20-per-item height set by the Suggestions setter with 50 per item,
                // so 3 results give 150.
                SuggestionsHeight = suggestions.Count * 50;
            }
        }
        public void SetSuggestion(SuggestResult s)
        {
            SelectedSuggestion = s;
            SearchAddress = s.Label;
            SuggestionsHeight = 0;
            // Assigning an empty collection also drives SuggestionsHeight to 0 through the setter.
            Suggestions = new ObservableCollection<SuggestResult>();
            IsValidAddress = true;
        }
        /// <summary>
        /// Clears the text and validity but leaves SelectedSuggestion and Suggestions as they were.
        /// </summary>
        public void ClearSuggestion()
        {
            IsValidAddress = false;
            SearchAddress = "";
        }
    }
}
