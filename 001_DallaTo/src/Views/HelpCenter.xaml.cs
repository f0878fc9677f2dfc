/*
 * Shows a help center page with three tabs (FAQs, fares, phones), chosen by tapping their labels.
 * The constructor binds a HelpCenterViewModel, ties each tap to a tab index and runs the view
 * model's HTML load command. Switching a tab logs the choice with DataStore.AppCounter, shows that
 * tab's box and results, and updates screen-reader help text. On each appearance the page opens
 * ConnectionLost when there is no internet access.
 */
using Xamarin.Essentials;
using DallaTo.ViewModels;
using DallaTo.Services;

using Xamarin.Forms;

namespace DallaTo.Views
{
    public partial class HelpCenter : ContentPage
    {
        private HelpCenterViewModel vm;

        public HelpCenter()
        {
            InitializeComponent();
            vm = new HelpCenterViewModel();

            BindingContext = vm;

            // The three taps pass indexes 0, 1 and 2 to showtab, which must match its switch
            // cases.
            Button_Faqs.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    showtab(0);
                })
            });

            Button_Fares.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    showtab(1);
                })
            });

            Button_Phones.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    showtab(2);
                })
            });

            // Runs once per page instance, after BindingContext is set.
            vm.LoadHtmlsCommand.Execute(null);
        }

        private void showtab(int tab)
        {
            // All six views are hidden first, so a valid index leaves exactly one box and results
            // pair visible, while an unknown index, via default, leaves all hidden.
            PhonesResults.IsVisible = false;
            FaqResults.IsVisible = false;
            FaresResults.IsVisible = false;

            PhonesBox.IsVisible = false;
            FaqBox.IsVisible = false;
            FaresBox.IsVisible = false;
            switch (tab)
            {
                case 0:
                    DataStore.AppCounter("Help Center", "FAQs");
                    FaqBox.IsVisible = true;

                    FaqResults.IsVisible = true;
                    // Moving focus to the shown results lets screen readers land on the new
                    // content.
                    FaqResults.Focus();

                    // Only the selected button's help text carries ", selected", so each case
                    // resets the other two.
                    AutomationProperties.SetHelpText(Button_Faqs, "frequently asked questions button, selected");
                    AutomationProperties.SetHelpText(Button_Fares, "fares button");
                    AutomationProperties.SetHelpText(Button_Phones, "phones button");
                    break;
                case 1:

                    DataStore.AppCounter("Help Center", "Fares");
                    FaresBox.IsVisible = true;

                    FaresResults.IsVisible = true;
                    FaresResults.Focus();

                    AutomationProperties.SetHelpText(Button_Faqs, "frequently asked questions button");
                    AutomationProperties.SetHelpText(Button_Fares, "fares button, selected");
                    AutomationProperties.SetHelpText(Button_Phones, "phones button");
                    break;
                case 2:

                    DataStore.AppCounter("Help Center", "Phone");
                    PhonesBox.IsVisible = true;

                    PhonesResults.IsVisible = true;
                    PhonesResults.Focus();

                    AutomationProperties.SetHelpText(Button_Faqs, "frequently asked questions button");
                    AutomationProperties.SetHelpText(Button_Fares, "fares button");
                    AutomationProperties.SetHelpText(Button_Phones, "phones button, selected");
                    break;
                default:
                    break;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            base.OnAppearing();
            // Any state other than full internet access, including local-only, counts as lost.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                this.Navigation.PushAsync(new ConnectionLost());
            }
        }
    }
}
