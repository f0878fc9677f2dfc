using System.Linq;
using DallaTo.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    // The first-use screens on a carousel: swiping to the last one (position 5) asks for the location and opens the app.
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstUse : ContentPage
    {
        /// <summary>
        /// Each row holds title, subtitle and text keys; a null slot stays null after translation.
        /// </summary>
        static readonly string[][] screens =
        {
            new[] { "O1", "O2", "O3" },
            new[] { "O4", "O5", "O6" },
            new[] { "O7", "O8", "O9" },
            new[] { "O10", "O11", "O12" },
            new[] { "O60", "O61", null },
            new[] { "O28", null, null }
        };

        public FirstUse()
        {
            InitializeComponent();
            // s[0] is translated without ?., so every screen needs a title key.
            Screens.ItemsSource = screens.Select(s => new { Title = s[0].Translate(), Subtitle = s[1]?.Translate(), Text = s[2]?.Translate() }).ToList();
            BindingContext = new FirstUseViewModel();
        }
    }
}
