/*
 * Loads the list of services for one route and type and exposes it, sorted by ServiceOrder, as the
 * bindable Services collection. The constructor stores the route parameters and builds
 * LoadInfoCommand, which runs GetInfo.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DallaTo.Helpers;
using DallaTo.Models;
using DallaTo.Services;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
    public class ServicesViewModel : BaseViewModel
    {
        ObservableCollection<ServiceModel> services;

        public ObservableCollection<ServiceModel> Services
        {
            get { return services; }
            set { SetProperty(ref services, value); }
        }
        public string type;
        public string routeid;
        public string direction;
        public string stopId;
        public Command LoadInfoCommand;
        public ServicesViewModel(string title, string id, string type, string direction, string stopid = null)
        {
            Title = title;
            this.direction = direction;
            stopId = stopid;
            this.type = type;
            routeid = id;

            LoadInfoCommand = new Command(async () => await GetInfo());

        }

        async Task GetInfo()
        {
            try
            {
                IsBusy = true;

                // The request, including reading API data from DataStore, runs on a thread-pool
                // task; a null or empty result leaves Services unchanged, and any exception is
                // swallowed while the finally block clears IsBusy.
                var result = await Task.Run(async () => await ApiClient.GetServices(type, routeid, await DataStore.GetApiData()));
                if (result != null && result.Any())
                {
                    Services = new ObservableCollection<ServiceModel>(result.OrderBy(n => n.ServiceOrder));
                }
            }
            catch (Exception e)
            {
                // ignored
            }
            finally
            {
                IsBusy = false;
            }

        }


    }
}
