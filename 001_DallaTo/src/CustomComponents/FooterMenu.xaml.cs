/*
 * Footer tab bar shared by the main pages: tapping a tab swaps the application's MainPage for the
 * matching top-level page, and setting ActivePage dims every tab except the one it names.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.CustomComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FooterMenu : ContentView
    {
        public static readonly BindableProperty ActivePageProperty = BindableProperty.Create(nameof(ActivePage), typeof(string), typeof(FooterMenu), null,
            propertyChanged: (b, o, n) => ((FooterMenu)b).Mark());

        // "home", "transit", "wallet", "store" or "burger": the part of the app the page belongs to.
        public string ActivePage
        {
            get { return (string)GetValue(ActivePageProperty); }
            set { SetValue(ActivePageProperty, value); }
        }

        static readonly string[] pages = { "home", "transit", "wallet", "store", "burger" };

        public FooterMenu()
        {
            InitializeComponent();
            for (int i = 0; i < pages.Length; i++)
            {
                // Copying into a local gives each closure its own page; capturing i instead would
                // leave every tab reading the loop's final value.
                string page = pages[i];
                Tabs[i].GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Show(page)) });
            }
        }

        StackLayout[] Tabs => new[] { home, transit, wallet, store, burger };

        /// <summary>
        /// Runs only when ActivePage changes; a null or unmatched value leaves all five tabs at
        /// 0.6.
        /// </summary>
        void Mark()
        {
            for (int i = 0; i < pages.Length; i++)
                Tabs[i].Opacity = pages[i] == ActivePage ? 1 : 0.6;
        }

        void Show(string page)
        {
            var app = (App)Application.Current;
            // Any other name, such as "burger", gets MenuPage.
            app.MainPage = page == "home" ? app.Home : page == "transit" ? app.Transit : page == "wallet" ? app.Wallet
                : page == "store" ? app.Store : app.MenuPage;
        }
    }
}
