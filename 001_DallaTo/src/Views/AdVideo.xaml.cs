/*
 * Plays an ad video and reports the viewer's interactions through the shared view model. Player
 * status events drive a cycle: the first Playing records start time and duration, and a later
 * Pause records the end time, sends an interaction and shows the survey. The buttons send through
 * the same command.
 */
using System;
using DallaTo.Helpers;
using DallaTo.Models;
using DallaTo.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdVideo : ContentPage
    {
        public AdSlotBaseViewModel vm;
        public AdVideo(AdSlotBaseViewModel vm)
        {
            this.vm = vm;
            // Set before InitializeComponent so the XAML bindings resolve against this view model.
            this.BindingContext = this.vm;
            InitializeComponent();
            player.UpdateStatus += Player_UpdateStatus;
        }

        private void Player_UpdateStatus(object sender, EventArgs e)
        {
            // Played ensures only the first Playing of each cycle records the start time.
            if (player.Status == FormsVideoLibrary.VideoStatus.Playing && !vm.Played)
            {
                vm.Visibility = 95;
                vm.VideoStart = DateTime.Now;
                vm.Played = true;
                vm.Duration = player.Duration;
            }
            // Resetting Played lets a later Playing start a new cycle.
            if (!vm.ShowSurvey && player.Status == FormsVideoLibrary.VideoStatus.Paused && vm.Played)
            {
                vm.VideoEnd = DateTime.Now;
                vm.SendInteractionCommand.Execute(null);
                vm.ShowSurvey = true;
                vm.Played = false;
            }
        }

        async void VisitClicked(object sender, EventArgs e)
        {
            // Set before the command runs, so the sent interaction can carry the click time.
            vm.ClickTime = DateTime.Now;
            vm.SendInteractionCommand.Execute(null);
            Device.OpenUri(new Uri(vm.TheAd.adClickUrl));
        }

        async void SendResponse(object sender, EventArgs e)
        {         
            vm.SendInteractionCommand.Execute(null);
            vm.ShowSurvey = false;
        }
    }

}
