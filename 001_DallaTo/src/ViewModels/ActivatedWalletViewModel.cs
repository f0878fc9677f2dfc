/*
 * Holds two view models. AccountViewModel reads the stored account from DataStore and turns its
 * mobile and customer ids into four page addresses, along with a logout command.
 * ActivatedWalletViewModel loads the active passes and shows them either as a carousel or as a
 * list, with heights the view binds to. Its loading goes through LoadActivePassesCommand, which
 * retries the account lookup before falling back to a login state. CardIndex keeps
 * SelectedCarouselPass and the position indicator in step with ActivePasses, and both classes
 * raise change notifications through SetProperty.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Tasks;
using Esri.ArcGISRuntime.Tasks.Geocoding;
using DallaTo.Views;
using Xamarin.Forms;
using DallaTo.Models;
using ZXing.Net.Mobile.Forms;
using Xamarin.Essentials;
using DallaTo.Services;
using CarouselView.FormsPlugin.Abstractions;
using DallaTo.Helpers;

namespace DallaTo.ViewModels
{
    public class AccountViewModel : BaseViewModel
    {
        string personal;
        string plates;
        string payment;
        string purchase;
        /// <summary>
        /// Read once when the view model is built, so a later culture change does not reach the
        /// addresses that Refresh builds.
        /// </summary>
        string lang = AppResources.Culture.TwoLetterISOLanguageName;
        /// <summary>
        /// This is a plain field, not a notifying property, and it is assigned inside Refresh after
        /// the account lookup, so it is null until that lookup returns.
        /// </summary>
        public Command LogOutCommand;

        public AccountViewModel()
        {
            Refresh();
        }

        public string PersonalInfo
        {
            get { return personal; }
            set { SetProperty(ref personal, value); }
        }
        public string Plates
        {
            get { return plates; }
            set { SetProperty(ref plates, value); }
        }
        public string PaymentInfo
        {
            get { return payment; }
            set { SetProperty(ref payment, value); }
        }
        public string PurchaseHistory
        {
            get { return purchase; }
            set { SetProperty(ref purchase, value); }
        }
        /// <summary>
        /// Reads the account from DataStore, rebuilds LogOutCommand, and sets the four address
        /// properties only when both the mobile and customer ids are non-empty; a null account or a
        /// missing id leaves the addresses at their previous values.
        /// </summary>
        public async Task Refresh()
        {
           var account = await DataStore.GetAccount();

            LogOutCommand = new Command(() => Logout());

            if (account != null && !string.IsNullOrEmpty(account.MobileUniqueid) && !string.IsNullOrEmpty(account.CustomerUniqueid))
            {
                var muid = account.MobileUniqueid;
                var cuid = account.CustomerUniqueid;

                // The four addresses differ only in the Option value; the format uses lang twice,
                // at index 4 in the query string and at index 3 in the fragment, so with lang "es"
                // both places read es.
                PersonalInfo = "https://transitstore.example" + string.Format("/mobileview/index?MobileUniqueid={0}&CustomerUniqueid={1}&Option={2}&lang={4}#googtrans({3})", muid, cuid, "personalinfo", lang, lang);
                Plates = "https://transitstore.example" + string.Format("/mobileview/index?MobileUniqueid={0}&CustomerUniqueid={1}&Option={2}&lang={4}#googtrans({3})", muid, cuid, "licenseplates", lang, lang);
                PaymentInfo = "https://transitstore.example" + string.Format("/mobileview/index?MobileUniqueid={0}&CustomerUniqueid={1}&Option={2}&lang={4}#googtrans({3})", muid, cuid, "paymentinfo", lang, lang);
                PurchaseHistory = "https://transitstore.example" + string.Format("/mobileview/index?MobileUniqueid={0}&CustomerUniqueid={1}&Option={2}&lang={4}#googtrans({3})", muid, cuid, "history", lang, lang);
            }
        }
        /// <summary>
        /// Sends the "Logged out" message with the current App as sender only when DataStore.Logout
        /// reports success; a false result does nothing.
        /// </summary>
        private async Task Logout()
        {
            var result = await DataStore.Logout();
            if (result) Xamarin.Forms.MessagingCenter.Send((App)Xamarin.Forms.Application.Current, "Logged out");
        }
    }

    public class ActivatedWalletViewModel : BaseViewModel
    {
        int walletHeight;
        int cardindex;
        int carouselheight;
        int loginheight;
        ObservableCollection<EasyPassActive> activePasses;
        ObservableCollection<EasyPassActive> list;

        bool hasactive;
        /// <summary>
        /// Chooses the layout: exactly "Carousel" fills ActivePasses and the carousel height, while
        /// any other value, null included, fills ActivePassesList and the wallet height.
        /// </summary>
        public string Type;
        public string passindicator;
        public string timeupdated;

        public Command LoadActivePassesCommand { get; set; }
        public string PassIndicator { get { return passindicator; } set { SetProperty(ref passindicator, value); } }
        public string TimeUpdated { get { return timeupdated; } set { SetProperty(ref timeupdated, value); } }
        public bool HasActive
        {
            get { return hasactive; }
            set { SetProperty(ref hasactive, value); }
        }
        public int LoginHeight
        {
            get { return loginheight; }
            set { SetProperty(ref loginheight, value); }
        }
        public ObservableCollection<EasyPassActive> ActivePasses
        {
            get { return activePasses; }
            set { SetProperty(ref activePasses, value); }
        }
        public ObservableCollection<EasyPassActive> ActivePassesList
        {
            get { return list; }
            set { SetProperty(ref list, value); }
        }
        

        public int WalletHeight
        { 
            get { return walletHeight; }
            set { SetProperty(ref walletHeight, value); }
        }
        public int CarouselHeight
        {
            get { return carouselheight; }
            set { SetProperty(ref carouselheight, value); }
        }
        /// <summary>
        /// Setting the index also selects the matching pass and builds a one-based indicator, so
        /// index 0 of 3 passes gives "1/3"; an out-of-range value is stored but changes neither the
        /// selection nor the indicator.
        /// </summary>
        public int CardIndex
        {
            get { return cardindex; }
            set
            {
                SetProperty(ref cardindex, value);
                if (cardindex >= 0 && cardindex < activePasses.Count)
                {
                    SelectedCarouselPass = activePasses[cardindex];
                    PassIndicator = (cardindex+1).ToString() + "/" + activePasses.Count.ToString();
                }
            }
        }
        bool isaccessible;
        public bool IsAccessible
        {
            get { return isaccessible; }
            set { SetProperty(ref isaccessible, value); }
        }
        /// <summary>
        /// Assigned only through CardIndex, and it raises no change notification of its own.
        /// </summary>
        public EasyPassActive SelectedCarouselPass { get; internal set; }

        public ActivatedWalletViewModel()
        {
            LoginHeight = 0;
            IsAccessible = true;
            HasActive = false;
            // Starts with two tries, which allows two account lookups before the view falls back
            // to the login state.
            LoadActivePassesCommand = new Command(async () => await ExecuteLoadActivePassesCommand(2));
        }

        /// <summary>
        /// Sets IsBusy for the run and clears it in finally; any exception from DataStore is caught
        /// and ends the load with no further property changes.
        /// </summary>
        async Task ExecuteLoadActivePassesCommand(int tries = 2)
        {
            IsBusy = true;

            try
            {
                // The tries check comes first, so at zero the account is not fetched: starting
                // from 2, a missing account is looked up at 2 and at 1, and the call at 0 goes
                // straight to the login branch.
                var validUser = tries > 0 && await DataStore.GetAccount() != null;
                if (validUser)
                {
                    IsAccessible = false;
                    LoginHeight = 0;
                    // Fetches the passes on a worker thread through Task.Run before the timestamp
                    // and bindings are updated.
                    var passes = await Task.Run(() => DataStore.GetActiveEasyPasses());
                    TimeUpdated = Helpers.TranslateExtension.Translate("UPDATED") + DateTime.Now.ToLongTimeString();
                    if (passes != null && passes.Count > 0)
                    {
                        HasActive = true;
                        if (Type == "Carousel")
                        {
                            ActivePasses = new ObservableCollection<EasyPassActive>(passes);
                            CarouselHeight = 255;
                            // CardIndex is set after ActivePasses so that its range check and the
                            // "1/n" indicator use the new collection.
                            CardIndex = 0;
                        }
                        else
                        {
                            ActivePassesList = new ObservableCollection<EasyPassActive>(passes);
                            // Each list row gets 130 units, so 3 passes give 390.
                            WalletHeight = 130 * passes.Count;
                        }
                    }
                    else
                    {
                        // A null or empty result clears both collections and collapses both
                        // layouts, but LoginHeight stays at 0 because the user is still valid.
                        HasActive = false;
                        ActivePasses = new ObservableCollection<EasyPassActive>();
                        ActivePassesList = new ObservableCollection<EasyPassActive>();
                        CarouselHeight = 0;
                        WalletHeight = 0;
                    }
                }
                else
                {
                    if(tries > 0)
                    {
                        await ExecuteLoadActivePassesCommand(tries - 1);
                    } 
                    else
                    {
                        HasActive = false;
                        ActivePasses = new ObservableCollection<EasyPassActive>();
                        ActivePassesList = new ObservableCollection<EasyPassActive>();
                        CarouselHeight = 0;
                        WalletHeight = 0;
                        // Out of tries, the login area is shown at height 400 and IsAccessible is
                        // set back to true; ActivePasses leaves this branch as null.
                        LoginHeight = 400;
                        IsAccessible = true;

                        ActivePasses = null;
                        WalletHeight = 0;
                    }
                }                

            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
