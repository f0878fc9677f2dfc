/*
 * Lists the service choices from ServicesViewModel for a bus route or rail station. Tapping one
 * opens its Schedule with the view model's type, title, route, direction and stop id.
 */
using DallaTo.Models;
using DallaTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    // The choice of service (weekday, Saturday, Sunday...) before a route's or a station's schedule.
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Services : ContentPage
    {
        ServicesViewModel vm;
        /// <summary>
        /// Not given to the view model; kept only to pass on to Schedule, after the two null
        /// arguments.
        /// </summary>
        int seq;

        public Services(string type, string title, string id, string direction = null, string stopid = null, int seq = 0)
        {
            InitializeComponent();
            this.seq = seq;
            BindingContext = vm = new ServicesViewModel(title, id, type, direction, stopid);
            vm.LoadInfoCommand.Execute(null);
        }

        async void ServiceTapped(object sender, ItemTappedEventArgs e)
        {
            var service = (ServiceModel)e.Item;
            await Navigation.PushAsync(new Schedule(vm.type, vm.Title, service.ServiceID, vm.routeid, vm.direction, vm.stopId, null, null, seq));
        }
    }
}
