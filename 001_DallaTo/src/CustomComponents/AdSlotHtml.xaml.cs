/*
 * Shows one ad slot whose content comes from an AdSlotBaseViewModel, created in the constructor
 * and used as the binding context. Setting SlotID, or receiving the "Login successfull" message,
 * runs the view model's LoadAdCommand. Both child views report property changes. Once TheAd has a
 * mimeType of "html" or "image", the matching handler removes the other child and adds a tap
 * handler. A tap records the click time, sends an interaction and opens the ad's click URL. The
 * binded flag makes this setup happen only once.
 */
using DallaTo.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.CustomComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdSlotHtml : ContentView
    {
        private string slotid;
        public AdSlotBaseViewModel vm;
        /// <summary>
        /// Shared by both handlers, so whichever handler matches the ad's mimeType first does the
        /// setup. Later property changes then skip it and add no duplicate tap handlers.
        /// </summary>
        bool binded = false;
        public int RequestedHeight
        {
            // Setters forward to vm, so they work only after the constructor has assigned it.
            set { vm.RequestedHeight = value; }
        }
        public int RequestedWidth
        {
            set { vm.RequestedWidth = value; }
        }
        public string SlotID { set { init(value); } }
        private void init(string slotid)
        {
            vm.SlotId = slotid;
            // A null or empty id is still stored on the view model, but no ad is requested.
            if (!string.IsNullOrEmpty(slotid))
            {
                vm.LoadAdCommand.Execute(null);
            }
        }
        public AdSlotHtml()
        {
            InitializeComponent();
            vm = new AdSlotBaseViewModel();
            BindingContext = vm;
            MessagingCenter.Subscribe<App>(this, "Login successfull", (sender) =>
            {
                Element page = this;
                // Walks up the parents to the nearest Page. If there is none, page stays null, the
                // check below sees a null parent and the view unsubscribes.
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

            // Any property change counts as a trigger. Changes that arrive before TheAd is set do
            // nothing.
            theimage.PropertyChanged += Theimage_PropertyChanged;
            theweb.PropertyChanged += Theweb_PropertyChanged;
        }

        private void Theweb_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (vm.TheAd != null)
                {
                    if (vm.TheAd.mimeType == "html")
                    {
                        if (!binded)
                        {
                            // The web view stays, but the tap handler goes on starslabel instead.
                            this.thestack.Children.Remove(theimage);
                            binded = true;
                            starslabel.GestureRecognizers.Add(new TapGestureRecognizer
                            {
                                Command = new Command(() =>
                                {
                                    // The click URL is checked when the tap happens, not at setup.
                                    if (vm != null && !string.IsNullOrEmpty(vm.TheAd.adClickUrl))
                                    {
                                        vm.ClickTime = DateTime.Now;
                                        vm.SendInteractionCommand.Execute(null);
                                        Device.OpenUri(new Uri(vm.TheAd.adClickUrl));
                                    }
                                })
                            });
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void Theimage_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (vm.TheAd != null)
                {
                    if (vm.TheAd.mimeType == "image")
                    {
                        if (!binded)
                        {
                            this.thestack.Children.Remove(theweb);
                            // The click URL is checked here at setup, so an image without a click
                            // URL gets no tap handler.
                            if (!string.IsNullOrEmpty(vm.TheAd.adClickUrl))
                            {
                                theimage.GestureRecognizers.Add(new TapGestureRecognizer
                                {
                                    Command = new Command(() =>
                                    {
                                        vm.ClickTime = DateTime.Now;
                                        // Only the image path sets Visibility, to 90, before
                                        // sending the interaction.
                                        vm.Visibility = 90;
                                        vm.SendInteractionCommand.Execute(null);
                                        Device.OpenUri(new Uri(vm.TheAd.adClickUrl));
                                    })
                                });
                            }
                            theimage.HeightRequest = vm.AdHeight;
                            binded = true;
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
