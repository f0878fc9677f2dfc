/*
 * Resolves one link through ApiClient.GetLink from a type code and up to five optional arguments,
 * then exposes it both as a string and as a web view source for binding. The constructor only
 * stores the inputs. A caller then runs either the blocking GetTheLink or the awaited
 * GetTheLinkAsync; both send the same request and keep only the first returned entry.
 */
using DallaTo.Helpers;
using DallaTo.Services;
using System;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
    public class LinkViewModel : BaseViewModel
    {
        private UrlWebViewSource urlsource;
        private string link;
        private readonly string type;
        /// <summary>
        /// These are passed unchanged, in this order, as the trailing GetLink arguments; unset ones
        /// stay null.
        /// </summary>
        private readonly string a, b, c, d, e;
        public UrlWebViewSource UrlSource { get => urlsource; set => SetProperty(ref urlsource, value); }
        public string Link { get => link; set => SetProperty(ref link, value); }
        public LinkViewModel(string t, string v1 = null, string v2 = null, string v3 = null, string v4 = null,
            string v5 = null)
        {
            a = v1;
            b = v2;
            c = v3;
            d = v4;
            e = v5;
            Link = "";
            type = t;
        }

        /// <summary>
        /// This blocks on both calls. An empty result list or any failure is caught and reported as
        /// false, and Link and UrlSource keep their previous values.
        /// </summary>
        public bool GetTheLink()
        {
            try
            {
                Link =
                ApiClient.GetLink(type, DataStore.GetApiData().Result, a, b, c, d, e).Result[0];
                UrlSource = new UrlWebViewSource { Url = Link };
                return true;

            }
            catch
            {

            }
            return false;
        }

        public async System.Threading.Tasks.Task GetTheLinkAsync()
        {
            try
            {

                Link =
                    (await ApiClient.GetLink(type, await DataStore.GetApiData(), a, b, c, d, e))[0];
                // The pdf notice goes out before UrlSource changes, so subscribers hear of it
                // first.
                if (Link.Contains(".pdf"))
                {
                    MessagingCenter.Send<App>((App)Xamarin.Forms.Application.Current, "this is a pdf");
                }
                UrlSource = new UrlWebViewSource { Url = Link };
            }
            catch
            {
            }
        }
    }
}
