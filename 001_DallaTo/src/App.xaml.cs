/*
 * Sets the UI culture and ArcGIS license, keeps a per-device language code, ID and first-use flag
 * in the persisted Application properties, and picks the start page from them. When the stored
 * language differs from the current culture, or none is stored yet, cached additional info in
 * DataStore is deleted so it can be fetched again. Each navigation page property builds its page
 * on first read and returns that same instance later. Lifecycle events are broadcast through
 * MessagingCenter, and one shared database instance is handed out through a static property.
 */
using System;
using DallaTo.Data;
using DallaTo.Services;
using DallaTo.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Esri.ArcGISRuntime;

namespace DallaTo
{
    public partial class App : Application
    {
        public static DateTime TokenExpires;
        public App()
        {
            InitializeComponent();

            // Set Localization
            AppResources.Culture = DependencyService.Get<ILocalize>().GetPreferredLanguage();

            // Set ArcGIS License
            ArcGISRuntimeEnvironment.SetLicense("YOUR_ARCGIS_LICENSE_KEY");


            // Only the two-letter code is compared: with "fr" stored and a French-Canadian culture
            // nothing is deleted, but with "fr" stored and an English culture "en" is saved and
            // the additional info is deleted.
            if (Application.Current.Properties.ContainsKey("Language"))
            {
                if (Application.Current.Properties["Language"].ToString() != AppResources.Culture.TwoLetterISOLanguageName)
                {
                    Application.Current.Properties["Language"] = AppResources.Culture.TwoLetterISOLanguageName;
                    DataStore.DeleteAdditionalInfo();
                }
            }
            else
            {
                Application.Current.Properties["Language"] = AppResources.Culture.TwoLetterISOLanguageName;
                DataStore.DeleteAdditionalInfo();
            }

            // Generated only when absent, so the same ID is reused on later launches for as long
            // as the properties persist.
            if (!Application.Current.Properties.ContainsKey("MobileID"))
                Application.Current.Properties["MobileID"] = Guid.NewGuid().ToString();

            // Only the key's presence matters here; its stored value is never read.
            if (Application.Current.Properties.ContainsKey("FirstTimeUse")) //if not the first time the app is being used (because this key is set to false when the app is opened the first time)
            {
                MainPage = new NavigationPage(new Loading());
            }
            else
            {
                // Setting the key now makes every later launch go to the Loading page instead of
                // FirstUse.
                Application.Current.Properties["FirstTimeUse"] = false;
                MainPage = new NavigationPage(new FirstUse());
                DataStore.GetAccount();
            }

        }

        /// <summary>
        /// On first read this creates the NavigationPage, and later reads return the same one, so
        /// its navigation stack is kept between reads; the other page properties below follow the
        /// same pattern.
        /// </summary>
        public NavigationPage Home
        {
            get
            {
                if (home == null)
                {
                    home = new NavigationPage(new HomePage());
                }

                return home;
            }
        }

        public NavigationPage Wallet
        {
            get
            {
                if (wallet == null)
                {
                    wallet = new NavigationPage(new WalletPage());
                }

                return wallet;
            }

        }

        public NavigationPage Transit
        {
            get
            {
                if (transit == null)
                {
                    transit = new NavigationPage(new TransitPage());
                }
                return transit;
            }
        }
        public NavigationPage Transitmover
        {
            get
            {
                if (transitmover == null)
                {
                    transitmover = new NavigationPage(new TransitMover());
                }
                return transitmover;
            }
        }
        public NavigationPage Transitrail
        {
            get
            {
                if (transitrail == null)
                {
                    transitrail = new NavigationPage(new TransitRail());
                }
                return transitrail;
            }
        }

        public NavigationPage Transitsts
        {
            get
            {
                if (transitsts == null)
                {
                    transitsts = new NavigationPage(new TransitSTS());
                }
                return transitsts;
            }
        }

        public NavigationPage Store
        {
            get
            {
                if (store == null)
                {
                    // The store page is opened with the "products" argument and a null second
                    // argument.
                    store = new NavigationPage(new TransitStorePage("products", null));
                }
                return store;
            }
        }

        public NavigationPage MenuPage
        {
            get
            {
                if (menu == null)
                {
                    menu = new NavigationPage(new MenuPage());
                }
                return menu;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Handle when your app starts
            MessagingCenter.Send(this, "app started");
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            // Handle when your app sleeps
            MessagingCenter.Send(this, "app slept");
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Handle when your app resumes
            MessagingCenter.Send(this, "app resumed");
        }

        /// <summary>
        /// These fields back the page properties above and stay null until their property is first
        /// read.
        /// </summary>
        NavigationPage home;
        NavigationPage wallet;
        NavigationPage transit;
        NavigationPage transitmover;
        NavigationPage transitrail;
        NavigationPage transitsts;
        NavigationPage store;
        NavigationPage menu;
        

        static MelvariaDb db;

        private DateTime locationupdated = DateTime.Now;
        /// <summary>
        /// The database is created on first access and then shared by all callers, because the
        /// field is static.
        /// </summary>
        public static MelvariaDb Database
        {
            get
            {
                if (db == null)
                {
                    db = new MelvariaDb();
                }
                return db;
            }
        }

    }
}
