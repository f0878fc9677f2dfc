/*
 * Code-behind for a transit incident page with two tabs: one for filing a report and one for
 * listing the statuses of sent reports. The constructor builds a single view model, binds it,
 * seeds the time picker and wires tap gestures for photo deletion and tab switching. Button and
 * picker handlers pass user actions to that view model, while tapping a status item opens a detail
 * page. Each time the page appears, it checks connectivity and then the device location.
 */
using Esri.ArcGISRuntime.Geometry;
using DallaTo.Models;
using DallaTo.Services;
using DallaTo.ViewModels;
using System;
using System.Threading.Tasks;
using System.ComponentModel;

using Xamarin.Essentials;
using Xamarin.Forms;
using static Xamarin.Essentials.Permissions;
using DallaTo.Helpers;

namespace DallaTo.Views
{
    public partial class TransitWatch : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and shared by every handler on the page.
        /// </summary>
        DallaTo.ViewModels.TransitWatchViewModel vm;
        /// <summary>
        /// Both texts are translated when the page is constructed and are used only by the location
        /// alert in checkLoc.
        /// </summary>
        string error = TranslateExtension.Translate("ERROR");
        string errormsg = TranslateExtension.Translate("TWERROR");
        public TransitWatch()
        {
            InitializeComponent();
            
            vm = new DallaTo.ViewModels.TransitWatchViewModel();
            vm.GetSchema();
            BindingContext = vm;

            DateTime currentTime = DateTime.Now;
            // Seeds the picker with the current clock time including seconds, e.g. 14:05:37.
            timepicker.Time = new TimeSpan(currentTime.Hour, currentTime.Minute, currentTime.Second);
            TapGestureRecognizer tapDeletePhoto = new TapGestureRecognizer
            {
                Command = new Command(() => { vm.DeletePhoto(); }),
            };
            Button_DeletePhoto.GestureRecognizers.Add(tapDeletePhoto);

            TapGestureRecognizer tapReport = new TapGestureRecognizer
            {
                Command = new Command(() => { showtab(0); }),
            };
            this.Button_Report.GestureRecognizers.Add(tapReport);

            TapGestureRecognizer tapStatus = new TapGestureRecognizer
            {
                Command = new Command(() => { showtab(1); }),
            };
            this.Button_Statuses.GestureRecognizers.Add(tapStatus);
        }
        /// <summary>
        /// Hides both sections and both bars first, so only the chosen pair ends up visible; a tab
        /// value other than 0 or 1 leaves everything hidden.
        /// </summary>
        private void showtab(int tab)
        {
            statuses.IsVisible = false;
            report.IsVisible = false;
            Report_Bar.IsVisible = false;
            Status_Bar.IsVisible = false;
            switch (tab)
            {
                case 0:
                    DataStore.AppCounter("Transit Watch", "Report");
                    report.IsVisible = true;
                    Report_Bar.IsVisible = true;
                    // The help text marks the active tab for screen readers and is swapped
                    // whenever the tab changes.
                    Button_Report.SetValue(AutomationProperties.HelpTextProperty, "report button, active");
                    Button_Statuses.SetValue(AutomationProperties.HelpTextProperty, "report status button");
                    break;
                case 1:
                    DataStore.AppCounter("Transit Watch", "Status");
                    // Statuses are re-requested each time the status tab is shown, before the list
                    // becomes visible.
                    vm.GetStatusCommand.Execute(null);
                    statuses.IsVisible = true;
                    Status_Bar.IsVisible = true;
                    Button_Report.SetValue(AutomationProperties.HelpTextProperty, "report button");
                    Button_Statuses.SetValue(AutomationProperties.HelpTextProperty, "report status button,active");
                    break;
            }
        }
        private async void ReportTapped(object sender, ItemTappedEventArgs e)
        {

            try
            {
                // Assumes the tapped list holds SentReportStatus items; any exception here or
                // during navigation is swallowed, so the tap simply does nothing.
                DallaTo.TransitWatchReportModels.SentReportStatus rep = (DallaTo.TransitWatchReportModels.SentReportStatus)e.Item;
                await Navigation.PushAsync(new ReportDetails(rep));
            }
            catch { }
        }
        void OnTimePickerPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "Time")
            {
                TimePicker td = (TimePicker)sender;
                // Seconds are dropped, e.g. a picked 14:05:37 becomes an IncidentTime of 14:05:00.
                vm.IncidentTime = new TimeSpan(td.Time.Hours, td.Time.Minutes, 0);
            }
        }
        void Call_Hotline(object sender, EventArgs e)
        {
            // No call is attempted when the hotline is null or empty; devices that cannot dial
            // raise NotSupportedException, which is ignored.
            if (!string.IsNullOrEmpty(vm.twhotline))
            {
                try
                {
                    PhoneDialer.Open(vm.twhotline);
                }
                catch (NotSupportedException)
                {
                }
            }
        }
        public void TakePhoto_Clicked(System.Object sender, System.EventArgs e)
        {
            vm.TakePhotoCommand.Execute(null);
        }
        public void Report_Clicked(System.Object sender, System.EventArgs e)
        {        
            vm.ReportIncidentCommand.Execute(null);
        }
        protected override void OnAppearing ()
        {
            base.OnAppearing();
            // Any access level other than full Internet counts as lost and opens the
            // ConnectionLost page.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Navigation.PushAsync(new ConnectionLost());
            }
            else
            {
                // Not awaited, so the page finishes appearing without waiting for the location
                // lookup.
                checkLoc();
            }
        }
        private async Task checkLoc()
        {
            Location location = await DataStore.GetLocation();
            // A position of exactly 0,0 is treated as no usable fix and produces the translated
            // error alert.
            if(location.Latitude== 0 && location.Longitude== 0)
            {
                await Application.Current.MainPage.DisplayAlert(error, errormsg, "Ok");
            }
        }
    }
}
