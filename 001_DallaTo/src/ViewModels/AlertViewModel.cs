/*
 * Keeps rider alerts from the data store and presents them in two ways: a one-line banner (Alert,
 * AlertHeight, IsAlertVisible) and three lists split by Type into Metromover, Metrorail and
 * Metrobus. CheckAlertsCommand starts a loop that refreshes the banner every 60 seconds.
 * LoadListsCommand and RefreshCommand fill the lists, and CheckForRouteCommand shows the alerts
 * for one route in the banner. All of them share the cached allRiderAlerts list, which each data
 * store call replaces.
 */
using DallaTo.Helpers;
using DallaTo.Models;
using DallaTo.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
    public class AlertViewModel : BaseViewModel
    {
        /// <summary>
        /// Records which source filled the banner: 1 for a Metrorail alert, 2 for a Metromover
        /// alert, 0 for a route alert.
        /// </summary>
        public int alertab;

        public int alertheight;

        bool isAlertVisible;

        ObservableCollection<RiderAlert> busAlerts;

        ObservableCollection<RiderAlert> railAlerts;

        ObservableCollection<RiderAlert> moverAlerts;

        bool hasrail;

        bool hasbus;

        bool hasmover;

        string alert;

        public bool IsPopup;

        List<RiderAlert> allRiderAlerts;

        public Command CheckAlertsCommand;

        public Command LoadListsCommand;

        public Command RefreshCommand { get; set; }

        public Command CheckForRouteCommand;


        public ObservableCollection<RiderAlert> BusAlerts { get => busAlerts; set => SetProperty(ref busAlerts, value); }
        public ObservableCollection<RiderAlert> RailAlerts { get => railAlerts; set => SetProperty(ref railAlerts, value); }
        public ObservableCollection<RiderAlert> MoverAlerts { get => moverAlerts; set => SetProperty(ref moverAlerts, value); }
        public bool IsAlertVisible { get => isAlertVisible; set => SetProperty(ref isAlertVisible, value); }
        public bool HasRail { get => hasrail; set => SetProperty(ref hasrail, value); }
        public bool HasBus { get => hasbus; set => SetProperty(ref hasbus, value); }
        public bool HasMover { get => hasmover; set => SetProperty(ref hasmover, value); }
        public string Alert { get => alert; set => SetProperty(ref alert, value); }

        public int AlertHeight { get => alertheight; set => SetProperty(ref alertheight, value); }

        /// <summary>
        /// The Has flags start true, so the three list sections count as present until LoadLists
        /// sets them from the actual counts.
        /// </summary>
        public AlertViewModel()
        {
            IsAlertVisible = false;
            AlertHeight = 0;
            HasBus = true;
            HasRail = true;
            HasMover = true;
            alertab = 0;

            CheckAlertsCommand = new Command(async () => await CheckAlerts());
            LoadListsCommand = new Command(async () => await LoadLists());
            RefreshCommand = new Command(async () => await Refresh());
            CheckForRouteCommand = new Command(async (object a) => await CheckAlertsForRoute(a.ToString()));
        }


        /// <summary>
        /// Fetches with GetRiderAlerts(true) and rebuilds the lists. The result is always false,
        /// and errors are ignored.
        /// </summary>
        private async Task<bool> Refresh()
        {
            try
            {
                allRiderAlerts = (await DataStore.GetRiderAlerts(true)).ToList();
                await LoadLists();
            }
            catch 
            {
            }
            return false;
        }
        /// <summary>
        /// When nothing is cached, checkAlerts does the fetch, which also updates the banner. Each
        /// list is sorted newest MessageStamp first. If there are still no alerts after the fetch,
        /// all three flags turn false.
        /// </summary>
        private async Task<bool> LoadLists()
        {
            try
            {
                    if (allRiderAlerts == null)
                        await checkAlerts();
                    if (allRiderAlerts != null)
                    {
                        MoverAlerts = new ObservableCollection<RiderAlert>(allRiderAlerts.Where(a => { return a.Type == "Metromover"; }).OrderByDescending(a => a.MessageStamp));
                        RailAlerts = new ObservableCollection<RiderAlert>(allRiderAlerts.Where(a => { return a.Type == "Metrorail"; }).OrderByDescending(a => a.MessageStamp));
                        BusAlerts = new ObservableCollection<RiderAlert>(allRiderAlerts.Where(a => { return a.Type == "Metrobus"; }).OrderByDescending(a => a.MessageStamp));
                        HasBus = busAlerts.Count > 0;
                        HasMover = moverAlerts.Count > 0;
                        HasRail = railAlerts.Count > 0;
                        return true;
                    }
                    HasBus = false;
                HasMover = false;
                HasRail = false;
            }
            catch { }
            return false;
        }


        /// <summary>
        /// Matches alerts whose TypeID equals the route, plus Metrobus alerts with no TypeID, and
        /// joins their uppercased messages with a blank line after each. No match leaves the banner
        /// as it was.
        /// </summary>
        private async Task CheckAlertsForRoute(string route)
        {
            try
            {
                allRiderAlerts = (await DataStore.GetRiderAlerts(false)).ToList();
                if (allRiderAlerts != null)
                {
                    IEnumerable<RiderAlert> list = allRiderAlerts.Where(a => a.TypeID == route || (string.IsNullOrEmpty(a.TypeID) && a.Type == "Metrobus"));
                    if (list != null && list.Any())
                    {
                        string text = "";
                        foreach (RiderAlert a in list)
                        {
                            text += a.Message.ToUpper() + "\n\n";
                        }
                        Alert = text;
                        IsAlertVisible = true;
                        alertab = 0;
                        AlertHeight = 30;
                    } 
                }
            }
            catch { }
        }


     
     
       
        /// <summary>
        /// The banner prefers the first Metrorail alert with MessageTypeID 1 or 2 over a Metromover
        /// one. When alerts exist but none qualify, the banner still appears with only the
        /// translated suffix; an empty result keeps it hidden.
        /// </summary>
        private async Task checkAlerts()
        {
            try
            {
                Alert = "";
                AlertHeight = 0;
               IsAlertVisible = false;
                    allRiderAlerts = (await DataStore.GetRiderAlerts(false)).ToList();
                    if (allRiderAlerts != null && allRiderAlerts.Any())
                    {
                        IEnumerable<RiderAlert> all = allRiderAlerts.Where(a => (a.MessageTypeID == 1 || a.MessageTypeID == 2)
                                                               && (a.Type == "Metromover" || a.Type == "Metrorail"));
                        if (all != null && all.Any())
                        {
                            RiderAlert rail = all.Where(a => a.Type == "Metrorail").FirstOrDefault();
                            if (rail != null)
                            {
                                this.Alert = rail.Message.ToUpper();
                                alertab = 1;
                            }
                            else
                            {
                                alertab = 2;
                                this.Alert = all.FirstOrDefault().Message.ToUpper();
                            }
                        }
                        this.Alert += TranslateExtension.Translate("TAPFORRECENT");
                        AlertHeight = 30;
                    IsAlertVisible = true;
                    }
            }
            catch 
            {
                AlertHeight = 0;
            }
        }

        /// <summary>
        /// Polling loop: checkAlerts is started without waiting, then after 60000 ms (one minute)
        /// timer calls itself again, also unawaited. It stops once CanContinue is false.
        /// </summary>
        private async Task timer()
        {
            try
            {
                if (!CanContinue)
                    return;
                checkAlerts();
                await Task.Delay(60000);
                timer();
            }
            catch 
            {

            }
        }

        /// <summary>
        /// Runs the loop on the thread pool and returns at once, so each use of the command starts
        /// another independent loop.
        /// </summary>
        private async Task CheckAlerts()
        {
            Task.Run(() => timer());
        }
       

    }
}
