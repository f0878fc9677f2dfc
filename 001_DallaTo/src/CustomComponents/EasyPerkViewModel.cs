/*
 * Holds the banner's text, padding and colour for binding; CheckCommand runs check, which reads
 * stored info entries and switches the banner to a hurricane notice or a promotion, otherwise
 * keeping the defaults.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

using DallaTo.Models;
using DallaTo.Helpers;
using DallaTo.Services;
using DallaTo.ViewModels;

namespace DallaTo.CustomComponents
{
	public class EasyPerkViewModel : BaseViewModel
	{
		string t;
		int pad;
		public string html;
		public int StackPadding
		{
			get { return pad; }
			set { SetProperty (ref pad, value); }
		}
		public string Labeltext
		{
			get { return t; }
			set { SetProperty (ref t, value); }
		}
        Color bg;
		public Color BgColor{
			get { return bg; }
			set {  SetProperty (ref bg, value); }
		}



		/// <summary>
		/// Defaults are a green background, no padding and empty text; they stay unless check finds
		/// an active hurricane or a non-empty promotion.
		/// </summary>
		public EasyPerkViewModel ()
		{
            
            BgColor = Color.FromHex("#36d69e");
            StackPadding = 0;
			Labeltext = "";
			CheckCommand = new Command(async () => await check());


		} 

		private async Task check(){
			var c = await DataStore.GetAdditionalInfo("HurricaneActive");
			// Only the exact string "1" counts as active; a missing entry gives null and falls to
			// the promotion branch. This branch sets text and a pink colour but never touches
			// html.
			if (c?.InfoContent == "1") {
				StackPadding = 10;
                BgColor = Color.FromHex("#d63691");   
				var l = await DataStore.GetAdditionalInfo ("HurricaneTitle");
				Labeltext = l?.InfoContent;
			} else{
                var e = await DataStore.GetAdditionalInfo("Promotion");
                var promotion = e?.InfoContent;
                // An empty or missing promotion changes nothing, leaving the defaults.
                if(!string.IsNullOrEmpty(promotion)){
                    var extraStyle = Device.RuntimePlatform == Device.iOS ? "<style>body{font-size:40px}</style>" : "";
                    StackPadding = 10;
                    Labeltext = promotion;
                    var f = await DataStore.GetAdditionalInfo("PromotionDescription");
                    this.html = f?.InfoContent + extraStyle;
                }
			
            }
		}

		public Command CheckCommand;
	}
}
