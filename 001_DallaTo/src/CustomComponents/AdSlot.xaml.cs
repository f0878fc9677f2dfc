/*
 * Shows one ad slot by handing its state to an AdSlotBaseViewModel, which the constructor creates
 * and sets as the binding context. Setting SlotID stores the id and loads the ad. Each "Login
 * successfull" message from App loads it again while the slot's page is still open. Once a video
 * ad is shown, tapping its image opens a modal player, and the visit and survey handlers report
 * interactions.
 */
using System;
using DallaTo.ViewModels;
using DallaTo.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.CustomComponents

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdSlot : ContentView
    {
        public int RequestedHeight
        {
            set
            {
                // The view model gets 100 more than requested, so a height of 250 is stored as
                // 350.
                vm.RequestedHeight = value+100;
            }
        }
        public int RequestedWidth
        {
            set
            {
                vm.RequestedWidth = value;
            }
        }
        public string SlotID
        {
            set
            {
                // A null or empty id is ignored, so no load runs until a real id is set.
                if (string.IsNullOrEmpty(value))
                    return;

                vm.SlotId = value;
                vm.LoadAdCommand.Execute(null);
            }
        }

        public AdSlotBaseViewModel vm;

        public AdSlot()
        {
            InitializeComponent();
            vm = new AdSlotBaseViewModel();

            MessagingCenter.Subscribe<App>(this, "Login successfull", (sender) =>
            {
                Element page = this;
                // Walks up the parents to the enclosing Page; if that page has no parent, the slot
                // is treated as closed.
                while (page != null && !(page is Page))
                {
                    page = page.Parent;
                }
                if (page?.Parent == null)
                {
                    //the page of this slot was closed: let the view go instead of loading ads for it
                    MessagingCenter.Unsubscribe<App>(this, "Login successfull");
                    return;
                }
                vm.LoadAdCommand.Execute(null);
            });

            BindingContext = vm;

            theimage.PropertyChanged += Theimage_PropertyChanged;
        }

        /// <summary>
        /// Stops the tap recognizer and height from being added again, since PropertyChanged fires
        /// for every image property change.
        /// </summary>
        private bool binded;
        private void Theimage_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (vm.TheAd != null && vm.TheAd.mimeType == "video" && !string.IsNullOrEmpty(vm.TheAd.adCdnUrl) && !binded)
                {
                    theimage.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            vm.ClickTime = DateTime.Now;
                            //StartVideo
                            vm.Visibility = 90;
                            vm.SendInteractionCommand.Execute(null);
                            await Navigation.PushModalAsync(new AdVideo(vm));
                        })
                    });

                    theimage.HeightRequest = vm.AdHeight;
                    binded = true;
                }
            }
            catch { }
        }

        private async void VisitClicked(object sender, EventArgs e)
        {
            vm.ClickTime = DateTime.Now;
            vm.SendInteractionCommand.Execute(null);
            // The Uri constructor throws if adClickUrl is null or not an absolute URI.
            Xamarin.Forms.Device.OpenUri(new Uri(vm.TheAd.adClickUrl));
        }

        private async void SendResponse(object sender, EventArgs e)
        {
            vm.SendInteractionCommand.Execute(null);
            vm.ShowSurvey = false;
        }

    }
}
