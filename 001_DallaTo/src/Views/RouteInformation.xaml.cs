/*
 * Builds a route detail page whose finder component and buttons depend on the type string passed
 * in. The constructor creates the view model and binds it, then, for "Bus", "Rail" or "Mover",
 * asks RAlert's view model to check the route, adds the matching finder, hides buttons that type
 * doesn't use and attaches tap commands that push other pages. It runs the view model's load
 * command last.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DallaTo.ViewModels;
using DallaTo.CustomComponents;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using DallaTo.Helpers;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RouteInformation : ContentPage
    {
        /// <summary>
        /// Kept so the tap lambdas read the view model's properties when tapped, not when the page
        /// is built.
        /// </summary>
        BusRouteInformationVM vm;

        public RouteInformation(string type, int id, string routeid = null)
        {
            InitializeComponent();

            // The field and BindingContext hold the same instance, so bound XAML and the handlers
            // see the same loaded data.
            BindingContext = vm = new BusRouteInformationVM(type, id, routeid);

            // The comparisons are exact and case-sensitive; any other type gets no finder and no
            // handlers, but loading still runs.
            if (type == "Bus")
            {
                // Bus checks alerts by the numeric id, while Rail and Mover pass the routeid
                // string.
                RAlert.vm.CheckForRouteCommand.Execute(id);

                finder.Children.Add(new CustomComponents.FindBus());
                // Unlike the other buttons, this uses the constructor's id converted to text
                // rather than vm.id.
                Button_Connecting.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () => await Navigation.PushAsync(new ConnectingRoutes(id.ToString(), vm.Alias))) });
                // Wires both Map and Schedule; Schedule opens RouteStops with the true flag and
                // AliasLong, while the tracker below passes false and Alias.
                Button_Map.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () => await Navigation.PushAsync(new HtmlPage(true, TranslateExtension.Translate("ROUTE"), "Metrobus Route Map", vm.id.ToString(), null, null, null, null))) }); Button_Schedule.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () => await Navigation.PushAsync(new RouteStops(vm.id, vm.AliasLong, vm.Color, true, null, null, null, 0, null))) });
                Button_BusTracker.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () => await Navigation.PushAsync(new RouteStops(vm.id, vm.Alias, vm.Color, false, null, null, null, 0, null))) });
                Button_Globe.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => Navigation.PushAsync(new HtmlPage(true, TranslateExtension.Translate("MAP"), "Map Bus", vm.id.ToString(), null, "ALL", null, null))) });
                // Only the Bus branch makes service updates visible.
                Button_ServiceUpdates.IsVisible = true;
                Button_ServiceUpdates.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => Navigation.PushAsync(new ServiceUpdates(0, vm.id.ToString()))) });
            }
            if (type == "Rail")
            {
                RAlert.vm.CheckForRouteCommand.Execute(routeid);

                finder.Children.Add(new CustomComponents.FindRail());
                Button_Map.IsVisible = false;
                Button_Schedule.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () => await Navigation.PushAsync(new Services(type, vm.AliasLong, vm.routeid))) });
                Button_BusTracker.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () => await Navigation.PushAsync(new RailStation(vm.routeid, vm.AliasLong))) });
                Button_Globe.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => Navigation.PushAsync(new HtmlPage(true, TranslateExtension.Translate("MAP"), "Map Train", null, vm.routeid, null, null, null))) });
            }
            if (type == "Mover")
            {
                RAlert.vm.CheckForRouteCommand.Execute(routeid);

                finder.Children.Add(new CustomComponents.FindMover());
                // Mover keeps only the tracker and globe buttons.
                Button_Schedule.IsVisible = false;
                Button_Map.IsVisible = false;
                Button_BusTracker.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () => await Navigation.PushAsync(new MoverStation(vm.routeid, vm.AliasLong))) });
                Button_Globe.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => Navigation.PushAsync(new HtmlPage(true, TranslateExtension.Translate("MAP"), "Map Mover", null, vm.routeid, null, null, null))) });
            }

            // Runs after all handlers are attached, for every type.
            vm.LoadInfoCommand.Execute(null);
        }
    }
}
