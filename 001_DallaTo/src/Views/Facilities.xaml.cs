/*
 * Shows location lists split into a Rail panel and a Mover panel, with two tappable buttons
 * switching between them. The constructor creates the view model, gives all four lists one shared
 * row template, wires each button to showtab, and runs the load command before showing the
 * requested tab. showtab hides every panel and underline bar, then reveals the chosen pair,
 * records a usage count and updates the buttons' accessibility help text. Each time the page
 * appears it checks connectivity and pushes a connection-lost page when there is no internet
 * access.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DallaTo.CustomComponents;
using DallaTo.Services;
using DallaTo.ViewModels;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Facilities : ContentPage
    {
        FacilitiesViewModel vm;
        public Facilities(int? tab)
        {
            InitializeComponent();

            vm = new FacilitiesViewModel();
            BindingContext = vm;
            // One template serves all four lists, so every item in them must expose LocationName
            // and Description for its bindings.
            RailEleList.ItemTemplate = RailEscList.ItemTemplate = MoverEleList.ItemTemplate = MoverEscList.ItemTemplate = CreateLocationTemplate();

            Button_Rail.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => { showtab(0); } )
            });
            Button_Mover.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => { showtab(1); })
            });

            // Loading runs in the constructor, so it happens once per page instance rather than on
            // each appearance.
            vm.LoadListsCommand.Execute(null);

            // A null tab falls back to 0, the Rail panel.
            showtab(tab ?? 0);
        }
        
        private void showtab(int tab)
        {

            // Everything is hidden first so only one panel and bar end up visible; a tab other
            // than 0 or 1 leaves all four hidden and records nothing.
            RailResults.IsVisible = false;
            MoverResults.IsVisible = false;
            Button_RailBar.IsVisible = false;
            Button_MoverBar.IsVisible = false;

            switch (tab)
            {
                case 0:
                    RailResults.IsVisible = true;
                    Button_RailBar.IsVisible = true;
                    DataStore.AppCounter("Elevators/Escalators", "Rail", null);
                    AutomationProperties.SetHelpText(Button_Rail, "metrorail service updates button, active");
                    AutomationProperties.SetHelpText(Button_Mover, "metromover service updates button");
                    break;
                case 1:
                    DataStore.AppCounter("Elevators/Escalators", "Mover", null);
                    Button_MoverBar.IsVisible = true;
                    MoverResults.IsVisible = true;
                    AutomationProperties.SetHelpText(Button_Rail, "metrorail service updates button");
                    AutomationProperties.SetHelpText(Button_Mover, "metromover service updates button, active");
                    break;
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // check for internet
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                // PushAsync is not awaited, and the check repeats on every appearance, for example
                // when returning from the connection-lost page.
                Navigation.PushAsync(new ConnectionLost());
                return;
            }

        }

        /// <summary>
        /// Each row is a dimmed location-name label stacked above a description label, inside a
        /// rounded dark frame.
        /// </summary>
        private static DataTemplate CreateLocationTemplate()
        {
            return new DataTemplate(() =>
            {
                LetterSpacingLabel lblLocationName = new LetterSpacingLabel()
                {
                    LetterSpacing = 0.3125f,
                    Style = (Style)App.Current.Resources["dirLoc"],
                    VerticalOptions = LayoutOptions.Center,
                    Opacity = 0.6
                };
                AutomationProperties.SetIsInAccessibleTree(lblLocationName, true);
                lblLocationName.SetBinding(Label.TextProperty, "LocationName");

                LetterSpacingLabel lblDescription = new LetterSpacingLabel()
                {
                    LetterSpacing = 0.125f,
                    Style = (Style)App.Current.Resources["stopLoc"]
                };
                AutomationProperties.SetIsInAccessibleTree(lblDescription, true);
                lblDescription.SetBinding(Label.TextProperty, "Description");

                StackLayout lyt = new StackLayout() { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { lblLocationName, lblDescription } };

                Frame frame = new Frame()
                {
                    CornerRadius = 5,
                    Padding = new Thickness(5),
                    Margin = new Thickness(0, 5, 0, 0),
                    BackgroundColor = new Color(32.0 / 255, 38.0 / 255, 43.0 / 255, 1),
                    Content = lyt
                };
                return new ViewCell() { View = frame };
            });
        }
    }
}
