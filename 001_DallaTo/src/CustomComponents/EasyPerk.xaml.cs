/*
 * Builds its own EasyPerkViewModel as binding context and, on tap, records an "Easy Perks" count
 * and opens the model's promotion HTML in an HtmlPage.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using DallaTo.Helpers;
using DallaTo.Models;
using DallaTo.Services;
using DallaTo.Views;

namespace DallaTo.CustomComponents
{
	public partial class EasyPerk : ContentView
	{
		public EasyPerkViewModel vm;
		public EasyPerk ()
		{
			InitializeComponent ();

			vm = new EasyPerkViewModel ();
			BindingContext = vm;
			thestack.GestureRecognizers.Add (
				new TapGestureRecognizer () {
					Command = new Command (() => {
                        var extraStyle = Device.RuntimePlatform == Device.iOS ? "<style>body{font-size:40px}</style>" : "";
						// Only the view model's promotion branch fills html, so taps do nothing
						// before check runs or when a hurricane notice is shown.
						if (vm != null && !string.IsNullOrEmpty(vm.html))
						{
                            DataStore.AppCounter("Easy Perks");
							Navigation.PushAsync(new HtmlPage(false, "PROMOTION".Translate(), vm.html + extraStyle));
						}
                        
					})
				}
			);
		}
	}
}
