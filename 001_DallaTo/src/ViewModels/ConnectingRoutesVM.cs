/*
 * Lists the routes that connect at one station. LoadConnecting fetches them from
 * ApiClient.GetConnecting, using the station ID given to the constructor, and sizes the list from
 * the count.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DallaTo.Models;
using DallaTo.Services;
using Xamarin.Forms;
using System.Collections.ObjectModel;
namespace DallaTo.ViewModels
{
    public class ConnectingRoutesVM : BaseViewModel
    {
        string stationId;
        int listHeight;
        public int ListHeight
        {
            get
            {
                return listHeight;
            }
            set
            {
                SetProperty(ref listHeight, value);
            }
        }

        ObservableCollection<ConnectingRoute> connecting;

        public ObservableCollection<ConnectingRoute> Connecting
        {
            get
            {
                return connecting;
            }
            set
            {
                SetProperty(ref connecting, value);
            }
        }
        public Command LoadConnecting { get; set; }


        public ConnectingRoutesVM(string stationID, string title)
        {
            stationId = stationID;
            Title = title;
            LoadConnecting = new Command(async () => await ExecuteLoadConnecting());


        }
        async Task ExecuteLoadConnecting()
        {
            try
            {
                IsBusy = true;
                // The API settings are read from DataStore first, and the request runs on a pool
                // thread.
                var res = await Task.Run(async () => await ApiClient.GetConnecting(stationId, await DataStore.GetApiData()));
                // A null result throws here and is swallowed, leaving the previous list in place;
                // IsBusy is still cleared in finally.
                Connecting = new ObservableCollection<ConnectingRoute>(res);
                // Each route gets 50 units, so four routes give 200.
                ListHeight = res.Count() * 50;
            }
            catch
            {

            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
