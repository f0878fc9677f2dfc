/*
 * Address search view that owns its view model as binding context and passes taps and typing to
 * it; typing is debounced so only the last change in a 500 ms window requests suggestions.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Tasks.Geocoding;
using Esri.ArcGISRuntime.UI;
using DallaTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.CustomComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressSearch : ContentView
    {
        public AddressSearchViewModel vm;

        CancellationTokenSource throttleCts = new CancellationTokenSource();

        public AddressSearch()
        {
            InitializeComponent();

            vm = new AddressSearchViewModel();
            BindingContext = vm;

            SearchByLocation.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    vm.SetMyLocationCommand.Execute(null);
                })
            });
        }

        void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Suggestions are collapsed and fetched only while the view model reports no valid
            // address.
            if (!vm.IsValidAddress)
            {
                vm.SuggestionsHeight = 0;
                // Atomically swaps in a new source and cancels the old one, so an earlier
                // keystroke's delay ends cancelled and its continuation is skipped.
                Interlocked.Exchange<CancellationTokenSource>(ref throttleCts, new CancellationTokenSource()).Cancel();

                // The continuation runs on the UI context only after a full 500 ms; keystrokes at
                // 0 and 300 ms give one lookup at 800 ms.
                Task.Delay(TimeSpan.FromMilliseconds(500), throttleCts.Token)
                    .ContinueWith((a) => {
                        vm.GetAddressSuggestions(e.NewTextValue);
                    }, CancellationToken.None,
                    TaskContinuationOptions.OnlyOnRanToCompletion,
                    TaskScheduler.FromCurrentSynchronizationContext());

            }
        }

        async void SetAddress (object sender, ItemTappedEventArgs e)
        {
            SuggestResult selected = e.Item as SuggestResult;
            vm.SetSuggestion(selected);
        }

        async void ClearAddress(object sender, EventArgs e)
        {
            vm.ClearSuggestion();
        }

    }
}
