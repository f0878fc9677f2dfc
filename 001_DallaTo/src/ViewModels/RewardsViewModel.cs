/*
 * Loads the rewards account and, for an opted-in customer, fills bindable properties: a redeem
 * page address, full name, member-since date, total balance, and a flat transaction list with a
 * height for it. LoadAccount first reads the account from DataStore, then looks up the customer's
 * details by its CustomerUniqueid. A missing or not-opted-in account stops after setting
 * BoxHeight, so the other properties keep their previous values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DallaTo.Models;
using DallaTo.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
    public class RewardsViewModel : BaseViewModel
    {
        private string balance;
        private string name;
        private string datesince;
        /// <summary>
        /// Height for the block shown to customers who are not opted in: 850 when there is no
        /// opted-in account, 0 once one is found.
        /// </summary>
        private int boxheight;
        private int transheight;
        private UrlWebViewSource redeem;
        private bool isoptin;
        public Command LoadAccountCommand;
        public Command RedeemCommand;
        public UrlWebViewSource RedeemUrl
        {
            get => redeem;
            set
            {
                SetProperty(ref redeem, value);
            }
        }

        public int TransactionsHeight
        {
            get => transheight; 
            set
            {
                SetProperty(ref transheight, value);
            }          
        }
        public int BoxHeight
        {
            get => boxheight;
            set
            {
                SetProperty(ref boxheight, value);
            }
        }

        public string Balance
        {
            get => balance;
            set
            {
                SetProperty(ref balance, value);
            }
        }
        public string Name
        {
            get => name;
            set
            {
                SetProperty(ref name, value);
            }
        }
        public string SinceDate
        {
            get => datesince;
            set
            {
                SetProperty(ref datesince, value);
            }
        }

        public bool IsOptedIn
        {
            get => isoptin; 
            set
            {
                SetProperty(ref isoptin, value);
            }    
        }

        private ObservableCollection<Transaction> transactions;

        public ObservableCollection<Transaction> Transactions
        {
            get => transactions;
            set
            {
                SetProperty(ref transactions, value);
            }
        }

        public RewardsViewModel()
        {
            // Starts with an empty collection so the list binding has a non-null source before any
            // load.
            Transactions = new ObservableCollection<Transaction>();
            LoadAccountCommand = new Command(async () => await LoadAccount());
            RedeemCommand = new Command(async () => await Redeem());
        }

        private async Task LoadAccount()
        {
            try {
                var acc = await DataStore.GetAccount();
                IsBusy = true;
                // A null account and an account that is not opted in are handled the same way; the
                // early return still runs the finally block, which clears IsBusy.
                if (acc == null || !acc.IsOptedIn)
                {
                    BoxHeight = 850; return;
                }
                IsOptedIn = true;
                BoxHeight = 0;
                // Query values are the account's MobileUniqueid and CustomerUniqueid, and the
                // fragment carries the two-letter language of AppResources.Culture, for example
                // "es" for a Spanish culture.
                RedeemUrl = new UrlWebViewSource
                {
                    Url = "https://rewards.example" +
                               string.Format("/mobileview/index?" +
                               "MobileUniqueid={0}&" +
                               "CustomerUniqueid={1}" +
                               "&Option=redeemstars" +
                               "#googtrans({2})",
                               acc.MobileUniqueid,
                               acc.CustomerUniqueid,
                      AppResources.Culture.TwoLetterISOLanguageName
                               )
                };

                // The customer lookup runs on the thread pool; a null result leaves name, date,
                // balance and transactions as they were.
                var cubic = await Task.Run(async () => await CubicClient.GetStarsAccountCustomer(acc.CustomerUniqueid));

                if (cubic != null)
                {
                    Name = cubic.contactInfo.contactFirstName + " "
                            + cubic.contactInfo.contactLastName;

                    // Formatted as a short date in the current culture.
                    SinceDate = cubic.consumerEulaDate.ToShortDateString();

                    // Sums the balance of every account entry and formats it with group separators
                    // and no decimals: balances 1200 and 350 give "1,550" in an en-US culture.
                    Balance = string.Format("{0:n0}", cubic.starsAccountInfo.Sum(a => a.balance));

                    List<Transaction> transactions = new List<Transaction>();

                    // Flattens the transactions of every account entry into one list, in account
                    // order.
                    foreach (var c in cubic.starsAccountInfo)
                    {
                        transactions.AddRange(c.starsTransaction);
                    }

                    Transactions = new ObservableCollection<Transaction>(transactions);
                    // Gives the list a fixed 50 units per row, so 7 transactions give a height of
                    // 350.
                    TransactionsHeight = transactions.Count * 50;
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

        private async Task Redeem()
        {

        }



    }
}
