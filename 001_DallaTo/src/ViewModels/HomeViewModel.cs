/*
 * Feeds the home screen. LoadFavHistoryCommand stores the safety hotline text and reads all saved
 * favorites and history from DataStore. It splits them into bus, rail and mover favorites plus a
 * top-ten history, each with a display height. CheckPopup is public and called from outside. It
 * shows a popup message fetched from DataStore and keeps the last one, so a message already shown
 * does not appear again unless it asks to repeat. Update-type popups offer a store link for the
 * current platform.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using DallaTo.Helpers;
using DallaTo.Models;
using DallaTo.Services;
using System.Linq;
using System.Threading.Tasks;

namespace DallaTo.ViewModels
{
    public class HomeViewModel : TransitBaseViewModel
    {
        int histheight, favheightrail, favheightmover, favheightbus;
        string from, destination;
        List<FavHistory> allfavhist;
        ObservableCollection<FavHistory> favoritesrail, favoritesmover, favoritesbus, history;
        /// <summary>
        /// Public field filled from the "SafetyHotline" info entry on each load; it is null when
        /// that entry is missing.
        /// </summary>
        public string twhotline;
        public string From
        {
            get
            {
                return from;
            }
            set
            {
                SetProperty(ref from, value);
            }
        }
        public string Destination
        {
            get
            {
                return destination;
            }
            set
            {
                SetProperty(ref destination, value);
            }
        }
        public int HistHeight
        {
            get
            {
                return histheight;
            }
            set
            {
                SetProperty(ref histheight, value);
            }
        }
        public int FavHeightRail
        {
            get
            {
                return favheightrail;
            }
            set
            {
                SetProperty(ref favheightrail, value);
            }
        }
        public int FavHeightMover
        {
            get
            {
                return favheightmover;
            }
            set
            {
                SetProperty(ref favheightmover, value);
            }
        }
        public int FavHeightBus
        {
            get
            {
                return favheightbus;
            }
            set
            {
                SetProperty(ref favheightbus, value);
            }
        }
        public ObservableCollection<FavHistory> FavoritesRail
        {
            get
            {
                return favoritesrail;
            }
            set
            {
                SetProperty(ref favoritesrail, value);
            }
        }
        public ObservableCollection<FavHistory> FavoritesMover
        {
            get
            {
                return favoritesmover;
            }
            set
            {
                SetProperty(ref favoritesmover, value);
            }
        }
        public ObservableCollection<FavHistory> FavoritesBus
        {
            get
            {
                return favoritesbus;
            }
            set
            {
                SetProperty(ref favoritesbus, value);
            }
        }
        public ObservableCollection<FavHistory> History
        {
            get
            {
                return history;
            }
            set
            {
                SetProperty(ref history, value);
            }
        }


        public Command LoadFavHistoryCommand { get; set; }

        /// <summary>
        /// The last popup, kept between CheckPopup calls. Its Displayed flag is what stops a
        /// one-time message from showing again.
        /// </summary>
        PopupMsg popup;
        /// <summary>
        /// Button captions are translated once, when the view model is built.
        /// </summary>
        string updatenow = TranslateExtension.Translate("UPDATENOW");
        string close = TranslateExtension.Translate("CLOSE");
        public HomeViewModel()
        {
            Title = "Home";

            LoadFavHistoryCommand = new Command(async () => await LoadFavHistory());

        }
        async Task LoadFavHistory()
        {
            try
            {

                twhotline = (await DataStore.GetAdditionalInfo("SafetyHotline"))?.InfoContent;
                allfavhist = await DataStore.GetFavoritesAndHistory();
                // A null result keeps all lists and heights from the previous load.
                if (allfavhist != null)
                {
                    FavoritesBus = new ObservableCollection<FavHistory>(allfavhist.Where(a => a.IsFavorite == "Y" && a.Type == "Bus"));
                    FavoritesRail = new ObservableCollection<FavHistory>(allfavhist.Where(a => a.IsFavorite == "Y" && a.Type == "Rail"));
                    FavoritesMover = new ObservableCollection<FavHistory>(allfavhist.Where(a => a.IsFavorite == "Y" && a.Type == "Mover"));
                    // Takes only entries marked "N", most used first by Count, capped at 10.
                    History = new ObservableCollection<FavHistory>(allfavhist.Where(a => a.IsFavorite == "N").OrderByDescending(a => a.Count).Take(10));
                    // Bus rows are 100 units and all others 70, so 2 bus and 3 rail entries give
                    // 2*100 + 3*70 = 410.
                    HistHeight = history.Count(a => a.Type == "Bus") * 100 + history.Count(a => a.Type != "Bus") * 70;
                    FavHeightBus = favoritesbus.Count() * 100;
                    FavHeightRail = favoritesrail.Count() * 70;
                    FavHeightMover = favoritesmover.Count() * 70;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// The store link is cached after the first non-empty lookup. While it is empty, it is
        /// looked up again on each update popup.
        /// </summary>
        string appurl;
        public async Task CheckPopup()
        {
            try
            {
                var pop = await DataStore.GetPopup();
                if (pop != null)
                {
                    // A fetched popup replaces the cached one only when the cache is empty or the
                    // Id differs, so the same message keeps its Displayed flag. A null fetch keeps
                    // the cached popup.
                    if (popup == null)
                    {
                        popup = pop;
                    }
                    else
                    {
                        if (popup.Id != pop.Id)
                        {
                            popup = pop;
                        }
                    }
                }
                if (popup != null)
                {
                    // Shown when it repeats or has not been shown yet.
                    if (popup.Repeat || !popup.Displayed)
                    {
                        if (popup.Type == "Update")
                        {
                            if (string.IsNullOrEmpty(appurl))
                            {
                                if (Device.RuntimePlatform == "iOS")
                                {
                                    // On iOS the link's "https" is replaced with "itms". If the
                                    // entry is missing, the whole ?. chain yields null.
                                    appurl = (await DataStore.GetAdditionalInfo("Link_iOS_Transitapp"))?.InfoContent.Replace("https", "itms");
                                }
                                else
                                {

                                    appurl = (await DataStore.GetAdditionalInfo("Link_Android_TransitApp"))?.InfoContent;
                                }

                            }
                            // DisplayAlert returns true when the first button, the translated
                            // UPDATENOW caption, is pressed.
                            var update = await Application.Current.MainPage.DisplayAlert("", popup.Msg, updatenow, close);
                            if (update)
                            {
                                // With no link found, pressing update just closes the alert.
                                if (!string.IsNullOrEmpty(appurl))
                                    Device.OpenUri(new Uri(appurl));
                            }

                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("", popup.Msg, "OK");
                        }

                        // Set after either alert closes. An exception before this point leaves the
                        // popup unshown for the next call.
                        popup.Displayed = true;

                    }
                }
            }
            catch
            {

            }
        }
    }
}
