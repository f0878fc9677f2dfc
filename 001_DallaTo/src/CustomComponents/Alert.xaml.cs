/*
 * Shows a tappable alert bound to its own AlertViewModel. Tapping alert_button either opens a
 * dialog with the view model's Alert text or pushes an Alert_Global page, depending on the IsPopup
 * flag that this view forwards to the view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DallaTo.Views;
using DallaTo.ViewModels;

namespace DallaTo.CustomComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Alert : ContentView
    {
        public AlertViewModel vm;
        public bool IsPopup
        {
            // Write-only: the value is stored only on the view model, and is dropped while vm is
            // null.
            set
            {
                if (vm != null)
                    vm.IsPopup = value;
            }
        }

        public Alert()
        {
            InitializeComponent();
            vm = new AlertViewModel();
            BindingContext = vm;

            alert_button.GestureRecognizers.Add(
                new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // The flag is read at tap time, so later changes take effect.
                        if (vm.IsPopup)
                            Application.Current.MainPage.DisplayAlert("Alert", vm.Alert, "Ok");
                        else
                            Navigation.PushAsync(new Alert_Global(1));
                    })
                }
            );
        }
    }
}
