/*
 * Shows the signed-in user's account in four web-view panels (profile, plates, payment, purchases)
 * and switches between them with tap-handled buttons. The constructor subscribes to a login
 * message and starts checkLogin once. checkLogin reads the stored account, refreshes the shared
 * view model and, when both unique ids are present, sets isLoggedin, reveals the tab buttons and
 * rebuilds the web views from the view model's sources. showtab does nothing until isLoggedin is
 * set. OnAppearing checks connectivity on each appearance, and OnParentSet drops the subscription
 * once the page is detached.
 */
using System;
using System.Threading.Tasks;
using DallaTo.Services;
using DallaTo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DallaTo.Views
{
    public partial class MyAccount : ContentPage
    {
        /// <summary>
        /// Shared by the logout handler and checkLogin; its PersonalInfo, PaymentInfo, Plates and
        /// PurchaseHistory sources are only read after Refresh has completed.
        /// </summary>
        AccountViewModel vm = new AccountViewModel();
        /// <summary>
        /// Only ever set to true in this class, so once a login is seen the tabs stay enabled for
        /// the life of the page.
        /// </summary>
        bool isLoggedin;

        public MyAccount()
        {
            InitializeComponent();

            // Keyed on App senders and this exact message string; the callback reruns checkLogin
            // so a login finished elsewhere rebuilds this page. OnParentSet removes it.
            MessagingCenter.Subscribe<App>(this, "Login successfull", (sender) =>
            {
                // do something whenever the login is successfull
                checkLogin();
            });

            // Not awaited, because a constructor cannot await, so the constructor returns before
            // the account has been read and the web views appear later.
            checkLogin();

            Button_Logout.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // The view model's logout command runs first, then the page is popped without
                    // awaiting the pop.
                    vm.LogOutCommand.Execute(null);
                    Navigation.PopAsync();
                })
            });

            Button_Profile.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Tab indexes match the cases in showtab: 0 profile, 1 plates, 2 payment, 3
                    // purchases.
                    showtab(0);
                })
            });

            Button_Plates.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                { 
                    showtab(1);
                })
            });

            Button_Payment.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                { 
                    showtab(2);
                })
            });

            Button_Purchases.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    showtab(3);
                })
            });
        }

        protected async Task checkLogin()
        {
            // A null account leaves the page exactly as it was, with no buttons shown and no web
            // views built.
            var account = await DataStore.GetAccount();

            if (account != null)
            {
                // Must finish before the web views are built, since their sources come from the
                // view model.
                await vm.Refresh();

                // Both ids must be non-empty; if either is missing, the refresh still happened but
                // nothing on the page changes.
                if (!String.IsNullOrEmpty(account.CustomerUniqueid) && !String.IsNullOrEmpty(account.MobileUniqueid))
                {
                    isLoggedin = true;

                    ProfileButtons.IsVisible = true;
                        
                    // Replaces whatever the login container held with the profile web view.
                    LoginContainer.Children.Clear();

                    //profile Webview
                    WebView ProfileWebview = new WebView
                    {
                        Source = vm.PersonalInfo,
                        MinimumHeightRequest = 100,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        TabIndex = 10
                    };
                    AutomationProperties.SetIsInAccessibleTree(ProfileWebview, true);
                    LoginContainer.Children.Add(ProfileWebview);


                    //Payment Webview
                    WebView PaymentWebview = new WebView
                    {
                        Source = vm.PaymentInfo,
                        MinimumHeightRequest = 100,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        TabIndex = 20
                    };
                    AutomationProperties.SetIsInAccessibleTree(PaymentWebview, true);
                    // Each panel is cleared before adding, so a second checkLogin triggered by the
                    // login message replaces the web views rather than stacking another copy.
                    PaymentResults.Children.Clear();
                    PaymentResults.Children.Add(PaymentWebview);

                    //Plates Webview
                    WebView PlatesWebview = new WebView
                    {
                        Source = vm.Plates,
                        MinimumHeightRequest = 100,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        TabIndex = 20
                    };
                    AutomationProperties.SetIsInAccessibleTree(PlatesWebview, true);
                    PlatesResults.Children.Clear();
                    PlatesResults.Children.Add(PlatesWebview);

                    //Purchases Webview
                    WebView PurchasesWebview = new WebView
                    {
                        Source = vm.PurchaseHistory,
                        MinimumHeightRequest = 100,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        TabIndex = 30
                    };
                    AutomationProperties.SetIsInAccessibleTree(PurchasesWebview, true);
                    PurchasesResults.Children.Clear();
                    PurchasesResults.Children.Add(PurchasesWebview);

                }

            }
        }

        private void showtab(int tab)
        {
            // Before a successful login, taps on the tab buttons are ignored.
            if(isLoggedin == true)
            {
                // All four help texts are reset first so that only the selected button ends up
                // carrying the ", selected" suffix.
                AutomationProperties.SetHelpText(Button_Profile, "profile button");
                AutomationProperties.SetHelpText(Button_Payment, "payments button");
                AutomationProperties.SetHelpText(Button_Purchases, "purchases button");
                AutomationProperties.SetHelpText(Button_Plates, "license plates button");

                // Hiding every panel and box before showing one keeps at most one tab visible at a
                // time.
                ProfileResults.IsVisible = false;
                PlatesResults.IsVisible = false;
                PaymentResults.IsVisible = false;
                PurchasesResults.IsVisible = false;

                ProfileBox.IsVisible = false;
                PaymentBox.IsVisible = false;
                PurchasesBox.IsVisible = false;
                PlatesBox.IsVisible = false;

                // An index outside 0 to 3 leaves every panel hidden and no button marked selected.
                switch (tab)
                {
                    case 0:
                        ProfileResults.IsVisible = true;
                        ProfileBox.IsVisible = true;

                        ProfileResults.Focus();

                        AutomationProperties.SetHelpText(Button_Profile, "profile button, selected");
                        break;
                    case 1:
                        PlatesResults.IsVisible = true;
                        PlatesBox.IsVisible = true;

                        Button_Plates.Opacity = 1;

                        AutomationProperties.SetHelpText(Button_Plates, "license plates button, selected");
                        break;
                     case 2:
                         PaymentResults.IsVisible = true;
                         PaymentBox.IsVisible = true;

                        PaymentResults.Focus();

                        AutomationProperties.SetHelpText(Button_Payment, "payments button, selected");
                        break;
                    case 3:
                        PurchasesResults.IsVisible = true;
                        PurchasesBox.IsVisible = true;

                        PurchasesResults.Focus();

                        AutomationProperties.SetHelpText(Button_Purchases, "purchases button, selected");
                        break;
                }
            }     
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Without internet access a ConnectionLost page is pushed on top; otherwise AppCounter
            // is called with this page's name.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
            }
            else
            {
                DataStore.AppCounter("My Account", null, null);
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // popped off its navigation stack: the page is done with
            if (Parent == null)
            {
                // Uses the same sender type and message string as the subscription, so the login
                // callback stops running on a page that has left the navigation stack.
                MessagingCenter.Unsubscribe<App>(this, "Login successfull");
            }
        }

    }
}
