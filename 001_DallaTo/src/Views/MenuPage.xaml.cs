/*
 * Builds the app's menu page. Each tappable element gets a gesture recognizer that either pushes
 * another page onto the navigation stack or opens an external link. The link targets start empty
 * and are filled by a background task started at the end of the constructor: social links come
 * from the API client, and platform-specific links come from the data store. Until that task
 * assigns a link, tapping its button does nothing, because each external-link handler first checks
 * that the string is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DallaTo.Models;
using DallaTo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        private List<HomeMenuItem> menuItems;
        private string via;
        /// <summary>
        /// Resolves the platform IAppHandler through DependencyService. If the lookup throws, the
        /// message is captured and discarded and opener stays null, so the VIA handler skips the
        /// app launch and goes straight to the fetched link.
        /// </summary>
        private void getOpener()
        {
            try
            {
                opener = DependencyService.Get<IAppHandler>();
            }
            catch (Exception e)
            {
                String message = e.Message;
            }
        } // End getOpener
        IAppHandler opener;
        /// <summary>
        /// These link fields are overwritten by the background task in the constructor. A lookup
        /// that returns nothing leaves them null, which the IsNullOrEmpty guards treat the same as
        /// empty.
        /// </summary>
        string fb = "";
        string ig = "";
        string twitter = "";

        String eoc = "";
        string rate = "";
        /// <summary>
        /// This custom URI scheme is passed to opener.LaunchApp when the VIA button is tapped.
        /// </summary>
        string viascheme = "miamirider://menu?page=about_page";

        public MenuPage()
        {
            InitializeComponent();

            getOpener();
            
            // Tells the shared footer which entry to mark as the current page.
            Footer.ActivePage = "burger";

            Button_Terms.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {

                    Navigation.PushAsync(new HtmlPage(true, "TERMS AND CONDITIONS", "Terms and Conditions"));

                })
            });

            Button_Privacy.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {

                    Navigation.PushAsync(new HtmlPage(true, "PRIVACY POLICY", "Privacy Policy"));

                })
            });

            Button_MyRewards.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {

                    Navigation.PushAsync(new MyLoyaltyPoints());

                })
            });

            Button_Profile.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    Navigation.PushAsync(new MyAccount());

                })
            });

                     
            Button_HelpCenter.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    Navigation.PushAsync(new HelpCenter());

                })
            });



            Button_RiderAlertsRegistration.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {

                    Navigation.PushAsync(new HtmlPage(true, "RIDER ALERTS", "Rider Alerts Registration"));

                })
            });

            

            Button_TransitWatch.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    Navigation.PushAsync(new TransitWatch());
                })
            });

            Button_Contact.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {

                    Navigation.PushAsync(new FeedbackTypes());


                })
            });








            Button_FB.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    if (!String.IsNullOrEmpty(fb)) { Device.OpenUri(new Uri(fb)); }

                })
            });

            Button_Twitter.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    if (!String.IsNullOrEmpty(twitter)) { Device.OpenUri(new Uri(twitter)); }

                })
            });

            Button_Instagram.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    if (!String.IsNullOrEmpty(ig)) { Device.OpenUri(new Uri(ig)); }

                })
            });

            Button_HurricaneEvacuation.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    if (!String.IsNullOrEmpty(eoc)) {
                        // The evacuation tap is counted only when a link exists.
                        DataStore.AppCounter("Hurricane Evacuation", null, null);
                        Device.OpenUri(new Uri(eoc));
                    }
                })
            });

            Button_Rate.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    // Unlike the evacuation button, this counts every tap, even when no rate link
                    // has been loaded yet.
                    DataStore.AppCounter("Rate Our App", null, null);

                    if (!String.IsNullOrEmpty(rate)) { Device.OpenUri(new Uri(rate)); }

                })
            });

            Button_VIA.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => {

                    if(opener != null)
                    {
                        // If LaunchApp reports failure, the handler falls back to opening the
                        // fetched VIA link. If that link has not loaded yet, the tap has no
                        // visible effect.
                        bool success = await opener.LaunchApp(viascheme);

                        if (!success && !String.IsNullOrEmpty(via))
                        {
                            Device.OpenUri(new Uri(via));
                        }
                    }
                    else if (!String.IsNullOrEmpty(via))
                    {

                        Device.OpenUri(new Uri(via));
                    }

                })
            });


            // Link loading runs off the UI thread and is not awaited, so the page appears before
            // the links arrive. Changes to views are marshalled back with BeginInvokeOnMainThread
            // because Xamarin.Forms views must be updated on the main thread.
            Task.Run(async () =>
            {
                Device.BeginInvokeOnMainThread(() => perks.vm.CheckCommand.Execute(null));
                // The rewards button becomes visible only when the stored "Rewards" entry equals
                // "1". Any other value, or a missing entry, leaves it at its XAML default.
                if ((await DataStore.GetAdditionalInfo("Rewards"))?.InfoContent == "1")
                    Device.BeginInvokeOnMainThread(() => Button_MyRewards.IsVisible = true);

                var apid = new ApiData();

                // Only the first element of each GetLink result is used, and a null result yields
                // a null link through the null-conditional index. The same ApiData instance is
                // shared by all three calls.
                var t = await ApiClient.GetLink("Facebook", apid);
                fb = t?[0];

                t = await ApiClient.GetLink("Twitter", apid);
                twitter = t?[0];

                t = await ApiClient.GetLink("Instagram", apid);
                ig = t?[0];

                AdditionalInfo ai;

                if (Device.RuntimePlatform == "iOS")
                {
                    ai = await DataStore.GetAdditionalInfo("Link_iOS_EOC");
                    eoc = ai?.InfoContent.Replace("https", "itms");

                    ai = await DataStore.GetAdditionalInfo("Link_iOS_Transitapp");
                    rate = ai?.InfoContent.Replace("https", "itms");


                    ai = await DataStore.GetAdditionalInfo("Link_iOS_VIA");
                    via = ai?.InfoContent.Replace("https", "itms");
                }
                else
                {
                    // On Android, the stored links are used unchanged.
                    ai = await DataStore.GetAdditionalInfo("Link_Android_EOC");
                    eoc = ai?.InfoContent;

                    ai = await DataStore.GetAdditionalInfo("Link_Android_TransitApp");
                    rate = ai?.InfoContent;

                    ai = await DataStore.GetAdditionalInfo("Link_Android_VIA");
                    via = ai?.InfoContent;
                }

            });

        }
    }
}
