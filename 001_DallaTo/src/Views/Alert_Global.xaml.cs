using DallaTo.Services;
using DallaTo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    public partial class Alert_Global : ContentPage
    {
        AlertViewModel vm;

        public Alert_Global(int? tab)
        {
            InitializeComponent();

            vm = new AlertViewModel();
            BindingContext = vm;
            Button_Bus.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { showtab(0); }) });
            Button_Rail.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { showtab(1); }) });
            Button_Mover.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { showtab(2); }) });
            vm.LoadListsCommand.Execute(null);
            showtab(tab.Value);

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            base.OnAppearing();
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
            }
        }

        private void showtab(int tab)
        {
            BusResults.IsVisible = false;
            RailResults.IsVisible = false;
            MoverResults.IsVisible = false;
            Button_BusBar.IsVisible = false;
            Button_RailBar.IsVisible = false;
            Button_MoverBar.IsVisible = false;

            switch (tab)
            {
                case 0:
                    DataStore.AppCounter("Rider Alerts", "Bus");
                    BusResults.IsVisible = true;
                    Button_BusBar.IsVisible = true;
                    BusResults.Focus();
                    AutomationProperties.SetHelpText(Button_Bus, "metrobus rider alerts button, selected");
                    AutomationProperties.SetHelpText(Button_Rail, "metrorail rider alerts button");
                    AutomationProperties.SetHelpText(Button_Mover, "metromover rider alerts button");
                    break;

                case 1:
                    DataStore.AppCounter("Rider Alerts", "Rail");
                    RailResults.IsVisible = true;
                    Button_RailBar.IsVisible = true;
                    RailResults.Focus();
                    AutomationProperties.SetHelpText(Button_Bus, "metrobus rider alerts button");
                    AutomationProperties.SetHelpText(Button_Rail, "metrorail rider alerts button, selected");
                    AutomationProperties.SetHelpText(Button_Mover, "metromover rider alerts button");
                    break;

                case 2:
                    DataStore.AppCounter("Rider Alerts", "Mover");
                    Button_MoverBar.IsVisible = true;
                    MoverResults.IsVisible = true;
                    MoverResults.Focus();
                    AutomationProperties.SetHelpText(Button_Bus, "metrobus rider alerts button");
                    AutomationProperties.SetHelpText(Button_Rail, "metrorail rider alerts button");
                    AutomationProperties.SetHelpText(Button_Mover, "metromover rider alerts button, selected");
                    break;
            }
        }
    }
}
