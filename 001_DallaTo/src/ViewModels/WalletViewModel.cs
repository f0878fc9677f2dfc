/*
 * Loads the signed-in account's purchased passes and registered cards for a wallet screen and
 * exposes them as bindable collections, along with row heights for the lists. The purchased-pass
 * loader first checks for an account. If one exists, it fetches the passes, groups them by fare
 * instrument id and gets one picture per group. Pictures are cached by image name in a dictionary.
 * It then runs the card loader, so both lists refresh within one busy period. ActivatePass2 sends
 * the chosen pass id, the account ids and the current location to the API, and on success clears
 * the choice and broadcasts a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using DallaTo.Models;
using DallaTo.Services;
using DallaTo.Helpers;
using DallaTo.Views;
using System.Collections.ObjectModel;
using System.IO;

namespace DallaTo.ViewModels
{
    public class WalletViewModel : BaseViewModel
    {
        /// <summary>
        /// Both commands wrap async loaders that catch their own exceptions, so running a command
        /// never faults the caller.
        /// </summary>
        public Command LoadPurchasedPassesCommand { get; set; }
        public Command LoadRegisteredEasyCardsCommand { get; set; }

        private int walletHeight;
        private int purchwalletHeight;
        private int oneWalletHeight;
        private int sevenWalletHeight;
        private int regeasycardHeight;
        /// <summary>
        /// Built from a translated prefix followed by the local long time of the last pass fetch.
        /// </summary>
        private string timeupdated;

        public string TimeUpdated
        {
            get
            {
                return timeupdated;
            }
            set
            {
                SetProperty(ref timeupdated, value);
            }
        }

        /// <summary>
        /// Holds one PassGroup per fare instrument id; loads replace the whole collection rather
        /// than editing it.
        /// </summary>
        private ObservableCollection<PassGroup> passesObserv;
        public ObservableCollection<PassGroup> PassesObserv
        {
            get { return passesObserv; }
            set
            {
                SetProperty(ref passesObserv, value);
            }
        }

        private ObservableCollection<EasyCard> regeasyCards;
        public ObservableCollection<EasyCard> RegisteredEasyCards
        {
            get { return regeasyCards; }
            set
            {
                SetProperty(ref regeasyCards, value);
            }
        }

        private EasyCard selectedEasyCard;
        public EasyCard SelectedEasyCard
        {
            get { return selectedEasyCard; }
            set
            {
                SetProperty(ref selectedEasyCard, value);
            }
        }

        public int WalletHeight
        {
            get { return walletHeight; }
            set { SetProperty(ref walletHeight, value); }
        }

        public int PurchWalletHeight
        {
            get { return purchwalletHeight; }
            set { SetProperty(ref purchwalletHeight, value); }
        }

        public int OneWalletHeight
        {
            get { return oneWalletHeight; }
            set { SetProperty(ref oneWalletHeight, value); }
        }

        public int SevenWalletHeight
        {
            get { return sevenWalletHeight; }
            set { SetProperty(ref sevenWalletHeight, value); }
        }
        public int RegEasyCardWalletHeight
        {
            get { return regeasycardHeight; }
            set { SetProperty(ref regeasycardHeight, value); }
        }

        /// <summary>
        /// Keys are image names with ".png" removed and values are the decoded picture bytes;
        /// entries are written under a lock in PicDictAdd.
        /// </summary>
        Dictionary<string, byte[]> _dictionaryPics = new Dictionary<string, byte[]>();
        /// <summary>
        /// Start with a list height of 0 for the wallet and 10 for each list, until a load sets
        /// real values.
        /// </summary>
        public WalletViewModel()
        {
            this.WalletHeight = 0;
            PurchWalletHeight = 10;
            RegEasyCardWalletHeight = 10;
            LoadPurchasedPassesCommand = new Command(async () => await ExecuteLoadPurchasedPassesCommand());
            LoadRegisteredEasyCardsCommand = new Command(async () => await ExecuteLoadRegisteredEasyCardsCommand());
        }

        private bool showpage;
        public bool ShowPage
        {
            get { return showpage; }
            set
            {
                SetProperty(ref showpage, value);
            }
        }

        private int selectedtoactive;
        /// <summary>
        /// Pass id to activate, where 0 means none; ActivatePass2 requires a value above 0 and
        /// resets it to 0 after success.
        /// </summary>
        public int SelectedpassToActivate
        {
            get { return selectedtoactive; }
            set
            {
                SetProperty(ref selectedtoactive, value);
            }
        }

        /// <summary>
        /// The first write for a key wins: adding a duplicate key keeps the earlier bytes and drops
        /// the new ones.
        /// </summary>
        public void PicDictAdd(string Url, byte[] bytesToAdd)
        {

            lock (_dictionaryPics)
            {
                if (!_dictionaryPics.TryGetValue(Url, out var tryvalue))
                {
                    _dictionaryPics.Add(Url, bytesToAdd);
                }
            }
        }

        /// <summary>
        /// Returns a stream factory that builds a fresh MemoryStream each time it is called, so the
        /// image can be read more than once; any failure, such as a fetch error or bad base64,
        /// yields null instead of throwing.
        /// </summary>
        async Task<ImageSource> GetPassImage(string imageName)
        {
            try
            {
                byte[] outPic = null;
                if (_dictionaryPics.TryGetValue(imageName.Replace(".png", ""), out outPic))
                {
                    return ImageSource.FromStream(() => new MemoryStream(outPic));
                }
                else
                {
                    var qrcode = await DataStore.GetCodeImage(imageName.Replace(".png", ""));
                    var qrstring = qrcode.ItemData;
                    // The fetched item data is base64 text, so it is decoded once before caching
                    // and the cache holds raw bytes.
                    byte[] currentbyte = Convert.FromBase64String(qrstring);
                    PicDictAdd(imageName.Replace(".png", ""), currentbyte);
                    return ImageSource.FromStream(() => new MemoryStream(currentbyte));
                }
            }
            catch
            {
                return null;
            }
        }

        async Task ExecuteLoadPurchasedPassesCommand()
        {
            try
            {
                List<PassGroup> newlist = new List<PassGroup>();
                IsBusy = true;
                var acc = await DataStore.GetAccount();
                if (acc != null)
                {
                    ShowPage = true;
                    // Task.Run moves the fetch off the calling thread.
                    var eCount = await Task.Run(() => DataStore.GetPurchasedEasyPasses());
                    TimeUpdated = TranslateExtension.Translate("UPDATED") + DateTime.Now.ToLongTimeString();
                    if (eCount != null && eCount.Count > 0)
                    {

                        // For example, passes with ids A, A, B, A, B become group A with 3 passes
                        // and group B with 2, in order of each id's first appearance.
                        var groups =
    from a in eCount
    group a by a.Fare_Instrument_ID into b
    select new { FareId = b.Key, Passes = b.ToList() };

                        foreach (var pass in groups)
                        {
                            // A failure while building one group skips only that group; the rest
                            // still reach the list.
                            try
                            {
                                if (pass.Passes.Any())
                                {
                                    // The first pass in a group supplies the image and description
                                    // for the whole group.
                                    var passsample = pass.Passes[0];
                                    newlist.Add(new PassGroup()
                                    {
                                        Passes = pass.Passes,
                                        FareId = pass.FareId,
                                        Count = pass.Passes.Count(),
                                        Img = await GetPassImage(passsample.ImageName),
                                        Type = passsample.Long_Description
                                    });
                                }
                            }
                            catch
                            {

                            }
                        }

                        this.PassesObserv = new ObservableCollection<PassGroup>(newlist);
                        // Each group row takes 120, so three groups give a height of 360.
                        PurchWalletHeight = 120 * newlist.Count;
                    }
                    else
                    {
                        this.PurchWalletHeight = 0;
                        this.PassesObserv = new ObservableCollection<PassGroup>();
                    }
                    // Awaited before the finally block, so IsBusy stays true until cards are
                    // loaded too.
                    await this.ExecuteLoadRegisteredEasyCardsCommand();

                }
                else
                {
                    // With no account only ShowPage changes, and any earlier lists stay as they
                    // were.
                    ShowPage = false;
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

        /// <summary>
        /// A null result returns early and leaves the current cards and height untouched. Otherwise
        /// the list resets to empty with height 0 and is then filled at 120 per card, so two cards
        /// give 240.
        /// </summary>
        async Task ExecuteLoadRegisteredEasyCardsCommand()
        {
            try
            {
                var cards = await Task.Run(() => DataStore.GetRegisteredEasyCards());
                if (cards == null) return;
                this.RegEasyCardWalletHeight = 0;
                this.RegisteredEasyCards = new ObservableCollection<EasyCard>();
                if (cards != null && cards.Count > 0)
                {
                    this.RegisteredEasyCards = new ObservableCollection<EasyCard>(cards);
                    this.RegEasyCardWalletHeight = 120 * cards.Count;
                }

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Returns true only when the API reports success. If no pass is chosen or either account
        /// id is empty, it returns false without calling the API.
        /// </summary>
        public async Task<bool> ActivatePass2()
        {
            bool res = false;
            try
            {
                IsBusy = true;
                var account = await DataStore.GetAccount();
                if (selectedtoactive > 0 && account != null && !String.IsNullOrEmpty(account.CustomerUniqueid) && !String.IsNullOrEmpty(account.MobileUniqueid))
                {
                    // The current longitude and latitude are sent with the request body.
                    var curLoc = await DataStore.GetLocation();
                    ActivatePassBody cs = new ActivatePassBody()
                    {
                        customer_id = account.CustomerUniqueid,
                        mobile_id = account.MobileUniqueid,
                        lon = curLoc.Longitude,
                        lat = curLoc.Latitude,
                        pass_id = SelectedpassToActivate
                    };
                    ApiData d = await DataStore.GetApiData();
                    var res2 = await ApiClient.ActivateEasyPass(cs, d);
                    if (res2)
                    {
                        SelectedpassToActivate = 0;
                        // The current App is the sender, so subscribers registered for this
                        // message from the App are notified.
                        MessagingCenter.Send((App)Xamarin.Forms.Application.Current, "Easy pass activated");
                        res = true;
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

            return res;
        }

        /// <summary>
        /// SelectedEasyCard must already be set, because the serial is written onto that card.
        /// </summary>
        void ManageMyEasyCard(string cardserial)
        {
            selectedEasyCard.mediaSerialNbr = cardserial;
        }
        /// <summary>
        /// This expression-bodied property builds a new Command every time it is read.
        /// </summary>
        public Command<string> ManageEasyCardCommand =>
        new Command<string>((cardserial) => ManageMyEasyCard(cardserial));
    }
}
