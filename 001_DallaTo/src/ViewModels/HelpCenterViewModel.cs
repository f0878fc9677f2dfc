/*
 * Builds three help pages (fares, FAQs and phone numbers) as HTML for web views. Each page's
 * content is read from DataStore by key and followed by a shared dark style block.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using DallaTo.Helpers;
using DallaTo.Services;
using Newtonsoft.Json.Linq;

namespace DallaTo.ViewModels
{
    public class HelpCenterViewModel : BaseViewModel
    {

        HtmlWebViewSource fares, faqs, phones;

        public HtmlWebViewSource Fares
        {
            get { return fares; }
            set { SetProperty(ref fares, value); }
        }

        public HtmlWebViewSource Faqs
        {
            get { return faqs; }
            set { SetProperty(ref faqs, value); }
        }
        public HtmlWebViewSource Phones
        {
            get { return phones; }
            set { SetProperty(ref phones, value); }
        }
        public Command LoadHtmlsCommand;
        public HelpCenterViewModel()
        {
            LoadHtmlsCommand = new Command(async () => await LoadHtmls());
        }
        async Task LoadHtmls()
        {
            try
            {
                // On iOS only, a further style block raises the body font size to 40px; on other
                // platforms it adds nothing.
                var extraStyle = Device.RuntimePlatform == "iOS" ? "<style>body{font-size:40px}</style>":"";
                // The three fetches run one after another. If one throws, the later pages are not
                // built and the earlier ones stay set. If an entry is missing, ?. yields null, and
                // the page holds only the style blocks.
                Fares = new HtmlWebViewSource
                {
                    Html = (await DataStore.GetAdditionalInfo("Fares"))?.InfoContent+"<style>body { background-color:#20262b;color:white;font-family:Arial } </style>"+extraStyle
                };
                Faqs = new HtmlWebViewSource
                {
                    Html = (await DataStore.GetAdditionalInfo("FAQ"))?.InfoContent + "<style>body { background-color:#20262b;color:white;font-family:Arial } </style>" + extraStyle
                };
                Phones = new HtmlWebViewSource
                {
                    Html = (await DataStore.GetAdditionalInfo("Phone"))?.InfoContent + "<style>body { background-color:#20262b;color:white;font-family:Arial } </style>" + extraStyle
                }; 
            }
            catch
            {

            }
        }
    }
}
