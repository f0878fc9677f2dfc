/*
 * Shows a schedule page backed by a SchedulesViewModel built from the constructor arguments. For
 * rail schedules without a trip id, taps on two filter buttons set the view model's Selected
 * direction; otherwise the filter menu is removed. Loading starts at the end of construction.
 * Tapping a row, when the view model's arrow flag is set, opens a bus stops page or a rail tracker
 * for that row's trip.
 */
using System;
using System.Collections.Generic;
using DallaTo.Models;
using DallaTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Schedule : ContentPage
    {
        /// <summary>
        /// Kept only to be passed on to RouteStops when a bus row is tapped.
        /// </summary>
        int order;
        SchedulesViewModel vm;
        public Schedule(string type, string title, string serviceid, string routeid, string direction, string stopid = null, string tripid = null, string stationid2 = null, int order = 0)
        {
            InitializeComponent();
            this.order = order;
            // The same object is the binding context, so the tap commands and row handler change
            // what the page displays.
            BindingContext = vm = new SchedulesViewModel(type, title, routeid, serviceid, direction, stopid, stationid2, tripid);

            if (type == "Rail" && string.IsNullOrEmpty(tripid))
            {

                Button_North.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        if (vm != null)
                        {
                            vm.Selected = "Northbound";
                        }

                    })
                });
                Button_South.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        if (vm != null)
                        {
                            vm.Selected = "Southbound";
                        }
                    })
                });
            }
            else
            {
                // For any other case the direction filter is taken out of the layout entirely.
                thestack.Children.Remove(FilterMenu);
            }
            vm.LoadInfoCommand.Execute(null);
        }
        async void ScheduleTapped(object sender, ItemTappedEventArgs e)
        {
            // Any exception from parsing or navigation is discarded, so a failed tap leaves the
            // page unchanged.
            try
            {
                if (vm.arrow)
                {
                    ScheduleModel a = ((ScheduleModel)e.Item);
                    if(vm.type == "Bus")
                    {
                        // vm.routeid must parse as an integer; if it doesn't, int.Parse throws and
                        // the catch swallows it.
                        await Navigation.PushAsync(new RouteStops(int.Parse(vm.routeid), "", null, true, a.TripID.ToString(), vm.service, vm.stopId, order, vm.direction));
                    }
                    else
                    {
                        await Navigation.PushAsync(new RailTracker(true, 1, vm.service, a.TripID.ToString(), vm.routeid, vm.selectedDirection, 0));
                    }
                    
                   
                }
            }
            catch { }
            return;

        }
    }
}
