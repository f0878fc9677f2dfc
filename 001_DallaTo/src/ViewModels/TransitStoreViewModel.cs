/*
 * Picks the store address for a WebView from the requested option and the stored account, and
 * shows a login prompt when no address applies. getUrl reads the account and may build an
 * anonymous address from the option and language. It then replaces that address with an
 * account-specific one whenever both account ids are present. If WebUrl is set it wraps it in a
 * UrlWebViewSource and hides login. Otherwise it shows login.
 */
using DallaTo.Services;
using Newtonsoft.Json;
using System;
using Xamarin.Forms;
using DallaTo.Models;

namespace DallaTo.ViewModels
{
    public class TransitStoreViewModel : BaseViewModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string ErrorMsg { get; set; }
        /// <summary>
        /// The language is captured once, at construction. The account branch reads the culture
        /// again for the fragment.
        /// </summary>
        string lang = AppResources.Culture.TwoLetterISOLanguageName;

        private UrlWebViewSource s;
        public UrlWebViewSource WebUrlSource
        {
            get { return s; }
            set { SetProperty(ref s, value); }
        }
        /// <summary>
        /// An empty string means no address has been chosen yet. getUrl does not reset it, so a
        /// value from an earlier call carries over.
        /// </summary>
        public string WebUrl = "";
        string theoption;
        string theadd;
        public TransitStoreViewModel(string option = null, string add = null)
        {
            Title = "Transit Store";
            theoption = option;
            IsLoginVisible = false;
            // @add is a verbatim identifier for the add parameter and holds the same value.
            theadd = @add;
        }
        bool login;
        public bool IsLoginVisible 
        {
            get => login; set => SetProperty(ref login, value);
        }

        /// <summary>
        /// async void, so callers cannot await it. WebUrlSource and IsLoginVisible change later,
        /// through property notifications.
        /// </summary>
        public async void getUrl()
        {
            Account getaccount = await DataStore.GetAccount();
            // For example, "products" with no stored account builds the anonymous address. Any
            // other option with no account, such as "about", leaves WebUrl empty and shows login.
            if (theoption == "register" || theoption == "forgot" || (theoption == "products" && (getaccount == null || string.IsNullOrEmpty(getaccount.CustomerUniqueid) || string.IsNullOrEmpty(getaccount.MobileUniqueid))))
            {
                WebUrl = "https://transitstore.example" + string.Format("/mobileview/index?Option={0}&lang={1}&{2}#googtrans({3})", theoption, lang, theadd, lang);
            }
            // This check ignores the option, so "register" with a complete account also ends up
            // with the account address.
            if (getaccount != null && !string.IsNullOrEmpty(getaccount.CustomerUniqueid) && !string.IsNullOrEmpty(getaccount.MobileUniqueid))
            {
                WebUrl = "https://transitstore.example" + string.Format("/mobileview/index?MobileUniqueid={0}&CustomerUniqueid={1}&Option={2}&lang={3}&{4}#googtrans({5})",
                    getaccount.MobileUniqueid, getaccount.CustomerUniqueid, theoption, lang, theadd, AppResources.Culture.TwoLetterISOLanguageName);
            }
            if (!string.IsNullOrEmpty(WebUrl))
            {
                WebUrlSource = new UrlWebViewSource();
                WebUrlSource.Url = WebUrl;
                IsLoginVisible = false;
            }
            else
                IsLoginVisible = true;

        }

    }
}
