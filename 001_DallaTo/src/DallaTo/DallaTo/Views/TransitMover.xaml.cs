using DallaTo.Cache;
using DallaTo.CustomComponents;
using DallaTo.GraphQl;
using DallaTo.Models.Items;
using DallaTo.ViewCore.Services;
using DallaTo.ViewModels;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    public partial class TransitMover : ContentPage
    {
        private String passTo;
        public TransitMover(String passTo = "")
        {
            InitializeComponent();
            this.passTo = passTo;

            if (!passTo.Equals(""))
            {
                DisplayAlert("Notice", "The MOVER tile was not active at the time you tapped. Here is the list of all MOVER tiles - simply tap on Button to enter", "OK")
                    .ConfigureAwait(true);
            }
        }

        // Cache the local object as we don't want to call it every time
        TransitDataCache tData = TransitDataCache.Instance;

        public TransitMover()
        {
            InitializeComponent();
        }

        // Row template of the tile list: each item is shown as a nearby tile bound to the item itself
        private static DataTemplate CreateNearByTileTemplate()
        {
            return new DataTemplate(() =>
            {
                var tile = new NearByTile();
                tile.SetBinding(BindableObject.BindingContextProperty, ".");
                return new ViewCell { View = tile };
            });
        }

        // On any tile button click, it will redirect the user to tap tile screen
        private void ClickNow(object sender, EventArgs e)
        {
            if (sender is Button)
            {
                Navigation.PushAsync(new TransitTile(((Button)sender).CommandParameter.ToString()));
            }
            else
            {
                Navigation.PushAsync(new TransitTile(((Frame)sender).ClassId));
            }
        }
        // On Content Page load, it gets any active mover Tiles/ adds in the list label
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            Until.StartCheckAllAgencyAdvisory();
            Footer.SetInActive();

            // If the user has any preference, it toggle the initial view
            var preference = Preferences.Get(CacheConstants.MOVER_PREF, "");
            if (preference != "")
            {
                TheScroll.ScrollToAsync(preference switch
                {
                    CacheConstants.TILE_MOVER_SYS_MAP => Button_SystemMapMover,
                    CacheConstants.TILE_MOVER_ALERT => Button_RiderAlertsMover,
                    CacheConstants.TILE_MOVER_UPDATE => Button_ServiceUpdatesMover,
                    CacheConstants.TILE_MOVER_TRACKER => button_MoverTracker,
                    _ => Button_SystemMapMover,
                }, ScrollToPosition.Start, false);
            }

            // Gets all mover tiles list
            var val = tData.GetAllMover();

            // if any active advisory gets added to "Advisory.cs" but not to a cache then compare both lists and update
            if (Until.AdvisoryInfos.Count != val.Count)
            {
                bool updated = false;
                foreach (var ele in val)
                {
                    if (!Until.AdvisoryInfos.Exists(a => a.ElementId.Equals(ele.ElementId)))
                    {
                        Until.AdvisoryInfos.Add(ele);
                        updated = true;
                    }
                }

                // Async - update the changes in the advisory list
                if (updated) _ = Task.Factory.StartNew(Utility.RefreshAllAdvisory);
            }

            // Sets mover to address the gathered info
            Until.UpdateMover();
        }

        // When the screen closes, it stops the agency advisory checks
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Until.CancelAllAgencyAdvisory();
        }

        // General: on contact-us btn click, it  opens the contact-us form page
        private async void OnContactUsClicked(object sender, EventArgs e)
        {
            var res = await DisplayAlert(null, "You are about to leave MELVARIA and go to a third-party site.",
                    "Stay", "Continue");

            if (!res)
            {
                await Launcher.OpenAsync(new Uri(CacheConstants.CONTACT_FORM));
                await Navigation.PopModalAsync();
            }
        }

        // On Alert button clicked 
        private void Alert_Click(object sender, EventArgs e)
        {
            _ = Task.Factory.StartNew(() =>
            {
                Preferences.Set(CacheConstants.MOVER_PREF, CacheConstants.TILE_MOVER_ALERT);
            });
            Reference.ShowAlertScreen();
        }

        // On Feedback btn clicked,
        private void ServiceUpdates_Click(object sender, EventArgs e)
        {
            // Only if mover tile is active, then it allows giving feedback
            var tile = tData.GetActiveMover().Find(t => t == CacheConstants.TILE_MOVER_PERMANENT_FEEDBACK);
            if (tile != null)
            {
                _ = Task.Factory.StartNew(() =>
                {
                    Preferences.Set(CacheConstants.MOVER_PREF, CacheConstants.TILE_MOVER_PERMANENT_FEEDBACK);
                });
                Reference.ShowFeedbackScreen();
            }
        }

        // On Service Updates
        private void Updates_Click(object sender, EventArgs e)
        {
            _ = Task.Factory.StartNew(() =>
            {
                Preferences.Set(CacheConstants.MOVER_PREF, CacheConstants.TILE_MOVER_UPDATE);
            });
            Reference.ShowServiceUpdateScreen();
        }

        // On Tracker clicked
        private void Tracker_Click(object sender, EventArgs e)
        {
            _ = Task.Factory.StartNew(() =>
            {
                Preferences.Set(CacheConstants.MOVER_PREF, CacheConstants.TILE_MOVER_TRACKER);
            });
            Reference.ShowTrackerScreen();
        }
    }
}
