/*
 * A Xamarin.Forms page that shows a rewards account bound to a RewardsViewModel. Three tab buttons
 * switch between the points, earn and redeem panels, and a fourth button opens transaction
 * history. Each time the page appears it checks network access, reloads the account and records
 * the visit through DataStore.AppCounter. The first tab switch by an opted-in user starts a
 * staggered load of ad slots into the videos and websites containers, and a flag keeps that to
 * once per page instance.
 */
using System;
using System.Threading.Tasks;
using DallaTo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DallaTo.ViewModels;
using DallaTo.CustomComponents;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyLoyaltyPoints : ContentPage
    {
        /// <summary>
        /// Set once the ads have been requested, so later tab switches don't add a second copy of
        /// every slot.
        /// </summary>
        bool videosshown = false;
        private RewardsViewModel vm;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var access = Xamarin.Essentials.Connectivity.NetworkAccess;
            
            // Without internet, a ConnectionLost page is pushed and the method returns before
            // loading the account or counting the visit.
            if (access != Xamarin.Essentials.NetworkAccess.Internet) { Navigation.PushAsync(new ConnectionLost()); return; }

            // Reloads the account every time the page comes back into view, for example after
            // returning from MyAccount or StarsHistory.
            if (vm != null)
            {
                vm.LoadAccountCommand.Execute(null);
            }
            DataStore.AppCounter("My Rewards", null, null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        async void Start_Earning(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MyAccount());
        }
        public MyLoyaltyPoints()
        {

            // The view model is created and assigned before InitializeComponent, so the XAML
            // bindings resolve against it while the page is built.
            vm = new RewardsViewModel();
            BindingContext = vm;
            InitializeComponent();


            // Each button gets a tap gesture, and indices 0, 1 and 2 map to the cases in showtab.
            Button_Points.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(delegate () { showtab(0); }) });
            Button_Earn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(delegate () { showtab(1); }) });
            Button_Redeem.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(delegate () { showtab(2); }) });
            Button_History.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(delegate ()
                {
                    // History opens only once Transactions has been loaded, so a tap before that
                    // does nothing.
                    if (vm != null && vm.Transactions != null) {
                        Navigation.PushAsync(new StarsHistory(vm.Transactions));
                    }
                })
            });
        }

        /// <summary>
        /// Adds five AdSlot views to videos, then four AdSlotHtml views to websites, with one
        /// second between each, so all nine appear over about eight seconds. TabIndex values
        /// 102–106 and 108–111 set their focus order.
        /// </summary>
        async Task AddAds()
        {

            videos.Children.Add(new AdSlot() { SlotID = "7ee08379-47f6-e911-828b-281878b82e3a", RequestedWidth = 300, RequestedHeight = 250, TabIndex = 102 });
            await Task.Delay(1000);
            videos.Children.Add(new AdSlot() { SlotID = "e4f76372-47f6-e911-828b-281878b82e3a", RequestedWidth = 300, RequestedHeight = 250, TabIndex = 103 });
            await Task.Delay(1000);
            videos.Children.Add(new AdSlot() { SlotID = "1596b262-47f6-e911-828b-281878b82e3a", RequestedWidth = 300, RequestedHeight = 250, TabIndex = 104 });
            await Task.Delay(1000);
            videos.Children.Add(new AdSlot() { SlotID = "09fb7cd9-44f6-e911-828b-281878b82e3a", RequestedWidth = 300, RequestedHeight = 250, TabIndex = 105 });
            await Task.Delay(1000);
            videos.Children.Add(new AdSlot() { SlotID = "d3e26a4a-44f6-e911-828b-281878b82e3a", RequestedWidth = 300, RequestedHeight = 250, TabIndex = 106 });
            await Task.Delay(1000);
         
            websites.Children.Add(new AdSlotHtml() { SlotID = "558104ff-41f6-e911-828b-281878b82e3a", RequestedWidth = 320, RequestedHeight = 100, TabIndex = 108 });
            await Task.Delay(1000);
            websites.Children.Add(new AdSlotHtml() { SlotID = "4481e4df-41f6-e911-828b-281878b82e3a", RequestedWidth = 320, RequestedHeight = 250, TabIndex = 109 });
            await Task.Delay(1000);
            websites.Children.Add(new AdSlotHtml() { SlotID = "7f8e58ae-41f6-e911-828b-281878b82e3a", RequestedWidth = 320, RequestedHeight = 100, TabIndex = 110 });
            await Task.Delay(1000);
            websites.Children.Add(new AdSlotHtml() { SlotID = "5e672696-41f6-e911-828b-281878b82e3a", RequestedWidth = 320, RequestedHeight = 100, TabIndex = 111 });

        }

        private void showtab(int tab)
        {
            // For a user who is not opted in, taps change nothing: no panel switch and no ad load.
            if (!vm.IsOptedIn) {
                return;
            }
            // AddAds is not awaited, so the panel switch below happens at once while slots keep
            // arriving in the background.
            if (!videosshown) { AddAds();videosshown = true; }
           
            // All panels and boxes are hidden first so that only the chosen pair shows afterwards;
            // an index outside 0–2 leaves them all hidden.
            DashResults.IsVisible = false;
            EarnResults.IsVisible = false;
            RedeemResults.IsVisible = false;
           
            PointsBox.IsVisible = false;
            EarnBox.IsVisible = false;
            RedeemBox.IsVisible = false;
           

            switch (tab)
            {
                case 0:
                    DashResults.IsVisible = true;
                    PointsBox.IsVisible = true;
                    // Only the points tab reloads the account on selection.
                    vm.LoadAccountCommand.Execute(null);
                    DashResults.Focus();
                    // Help text marks the selected button for screen readers, and each case
                    // rewrites all three so the previous "selected" label is cleared.
                    AutomationProperties.SetHelpText(Button_Points, "my points button, selected");
                    AutomationProperties.SetHelpText(Button_Earn, "earn points button");
                    AutomationProperties.SetHelpText(Button_Redeem, "redeem points button");


                    break;
                case 1:
                    EarnResults.IsVisible = true;
                    EarnBox.IsVisible = true;
                    EarnResults.Focus();
                    AutomationProperties.SetHelpText(Button_Points, "my points button");
                    AutomationProperties.SetHelpText(Button_Earn, "earn points button, selected");
                    AutomationProperties.SetHelpText(Button_Redeem, "redeem points button");
                    break;
                case 2:
                    // Sends "refresh passes" with the App as sender, so subscribers to that
                    // message update before the redeem panel is shown.
                    MessagingCenter.Send((App)Application.Current, "refresh passes");
                    RedeemResults.IsVisible = true;
                    RedeemBox.IsVisible = true;
                    RedeemResults.Focus();
                    AutomationProperties.SetHelpText(Button_Points, "my points button");
                    AutomationProperties.SetHelpText(Button_Earn, "earn points button");
                    AutomationProperties.SetHelpText(Button_Redeem, "redeem points button, selected");
                    break;

            }
        }
    }
}
