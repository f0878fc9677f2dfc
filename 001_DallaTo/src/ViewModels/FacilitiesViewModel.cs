/*
 * Splits station facilities into four lists: escalators and elevators for rail, and escalators and
 * elevators for mover. Each list is sorted by LocationName and has a matching display height. The
 * full facility list is cached in allFacilities. LoadListsCommand fetches it only while it is
 * still null, whereas RefreshCommand always fetches it again and then rebuilds the four lists
 * through the same LoadLists.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.ObjectModel;
using DallaTo.Models;
using DallaTo.Services;
using Xamarin.Forms;
using DallaTo.Helpers;

namespace DallaTo.ViewModels
{
    public class FacilitiesViewModel : BaseViewModel
    {
        /// <summary>
        /// Public fields that back the four height properties; writing them directly bypasses
        /// SetProperty.
        /// </summary>
        public int moverescheight, movereleheight, railescheight, raileleheight;
        bool isUpdateVisible;
        ObservableCollection<Facility> railAlertsesc, moverAlertsesc, railAlertsele, moverAlertsele;
        string alert;
        /// <summary>
        /// Null until the first successful fetch; LoadLists reuses it once it is set.
        /// </summary>
        List<Facility> allFacilities;
        public int MoverEscHeight
        {
            get
            {
                return moverescheight;
            }
            set
            {
                SetProperty(ref moverescheight, value);
            }
        }
        public int MoverEleHeight
        {
            get
            {
                return movereleheight;
            }
            set
            {
                SetProperty(ref movereleheight, value);
            }
        }
        public int RailEscHeight
        {
            get
            {
                return railescheight;
            }
            set
            {
                SetProperty(ref railescheight, value);
            }
        }
        public int RailEleHeight
        {
            get
            {
                return raileleheight;
            }
            set
            {
                SetProperty(ref raileleheight, value);
            }
        }

        public ObservableCollection<Facility> RailAlertsEsc
        {
            get { return railAlertsesc; }
            set { SetProperty(ref railAlertsesc, value); }
        }
        public ObservableCollection<Facility> MoverAlertsEsc
        {
            get { return moverAlertsesc; }
            set { SetProperty(ref moverAlertsesc, value); }
        }
        public ObservableCollection<Facility> RailAlertsEle
        {
            get { return railAlertsele; }
            set { SetProperty(ref railAlertsele, value); }
        }
        public ObservableCollection<Facility> MoverAlertsEle
        {
            get { return moverAlertsele; }
            set { SetProperty(ref moverAlertsele, value); }
        }
        public bool IsUpdateVisible
        {
            get { return isUpdateVisible; }
            set { SetProperty(ref isUpdateVisible, value); }
        }
        public string ServiceUpdateText
        {
            get { return alert; }
            set { SetProperty(ref alert, value); }
        }
        public Command LoadListsCommand;
        public Command RefreshCommand;
        public FacilitiesViewModel()
        {
            // The update banner starts hidden, and nothing in this class shows it.
            IsUpdateVisible = false;
            LoadListsCommand = new Command(async () => await LoadLists());
            RefreshCommand = new Command(async () => await Refresh());
        }
        /// <summary>
        /// Returns false on every path. If the fetch throws, the old cached list stays and
        /// LoadLists is skipped; otherwise IsBusy is cleared in LoadLists' finally and again here.
        /// </summary>
        async Task<bool> Refresh()
        {
            try
            {
                IsBusy = true;
                allFacilities = await DataStore.GetFacilities();
                await LoadLists();
            }
            catch
            {

            }
            IsBusy = false;
            return false;
        }
        async Task LoadLists()
        {
            try
            {
                IsBusy = true;
                // A null result from the store leaves the lists untouched, and the next call tries
                // again.
                if (allFacilities == null)
                {
                    allFacilities = await DataStore.GetFacilities();
                }
                if (allFacilities != null)
                {
                    // Facilities are matched by flag and by the exact type codes "esc" and "elv".
                    // One with both Mover and Rail equal to 1 appears in a mover list and a rail
                    // list. Rows are 55 units each, so five escalators give 275.
                    MoverAlertsEsc = new ObservableCollection<Facility>(allFacilities.Where(a => a.Mover == 1 && a.Type=="esc").OrderBy(a => a.LocationName));
                    MoverEscHeight = moverAlertsesc.Count * 55;
                    MoverAlertsEle = new ObservableCollection<Facility>(allFacilities.Where(a => a.Mover == 1 && a.Type == "elv").OrderBy(a => a.LocationName));
                    MoverEleHeight = moverAlertsele.Count * 55;
                    RailAlertsEsc = new ObservableCollection<Facility>(allFacilities.Where(a => a.Rail == 1 && a.Type == "esc").OrderBy(a => a.LocationName));
                    RailEscHeight = railAlertsesc.Count * 55;
                    RailAlertsEle = new ObservableCollection<Facility>(allFacilities.Where(a => a.Rail == 1 && a.Type == "elv").OrderBy(a => a.LocationName));
                    RailEleHeight = railAlertsele.Count * 55;
                }
            }
            catch(Exception)
            {

            }
            finally
            {
                IsBusy = false;

            }
        }
    }
}
