using System;
using Esri.ArcGISRuntime.Mapping;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DallaTo.Helpers;
using System.Threading.Tasks;
using DallaTo.Services;
using DallaTo.Models;
using DallaTo.CustomComponents;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Facilities : ContentPage
    {
        public String RailLastUpdated { get { return "string"; } }
        public String BusLastUpdated { get { return "string"; } }

        public String header = "Facilities";
        public bool isFirstLoad = true;
        public bool isFirstLoad2 = true;
        public bool isFirstLoad3 = true;
        public bool isFirstLoad4 = true;
        public double RailEscHeight { get; set; } = 0;
        public double RailEleHeight { get; set; } = 0;

        public double MoverEscHeight { get; set; } = 0;
        public double MoverEleHeight { get; set; } = 0;

        public double CurrentScreenHeight { get; set; }

        public Facilities()
        {
            InitializeComponent();
            BindingContext = this;
            NavigationPage.SetHasNavigationBar(this, false);
            this.Title = AppResources.header_Facilities;

            Button_Rail.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    InitRailTransitStatus();
                })
            });
            Button_Mover.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    InitBusTransitStatus();
                })
            });
            feedUpdated += feedUpdated_Method;
            SetText();
        }
        void SetText()
        {

            var headerTitle = (Label)this.FindByName("headerTitle");
            if (headerTitle != null)
                headerTitle.Text = Utils.LanguageResource(AppResources.header_Facilities);
            header = Utils.LanguageResource(AppResources.header_Facilities);
        }
        void feedUpdated_Method(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
            });
        }
        void InitBusTransitStatus()
        {
            Feeds.SetBusFlag();
            ListView List_BusTransitStatus = (ListView)this.FindByName("List_BusTransitStatus");
            if (List_BusTransitStatus != null)
                List_BusTransitStatus.ItemsSource = null;
            if (!Feeds.NetworkService)
            {
                DisplayAlert("Network Connection", "Check Internet Connection!", "OK");
                return;
            }
            var RailResults = (StackLayout)this.FindByName("RailResults");
            RailResults.IsVisible = false;

            var MoverResults = (StackLayout)this.FindByName("MoverResults");
            MoverResults.IsVisible = true;


            Button_Rail.BackgroundColor = Color.FromHex("#20262b");
            Button_RailBar.IsVisible = false;

            Button_Mover.BackgroundColor = Utils.HexColor(header);
            Button_MoverBar.IsVisible = true;
            
            Feeds_GetBusTransit();

        }


        void InitRailTransitStatus()
        {
            Feeds.SetBusFlag();
            ListView List_BusTransitStatus = (ListView)this.FindByName("List_BusTransitStatus");
            if (List_BusTransitStatus != null)
                List_BusTransitStatus.ItemsSource = null;
            if (!Feeds.NetworkService)
            {
                DisplayAlert("Network Connection", "Check Internet Connection!", "OK");
                return;
            }


            var RailResults = (StackLayout)this.FindByName("RailResults");
            RailResults.IsVisible = true;

            var MoverResults = (StackLayout)this.FindByName("MoverResults");
            MoverResults.IsVisible = false;

            Button_Rail.BackgroundColor = Utils.HexColor(header);
            Button_RailBar.IsVisible = true;
            Button_Mover.BackgroundColor = Color.FromHex("#20262b");
            Button_MoverBar.IsVisible = false;



            Feeds_GetRailTransit();
        }
        void RefreshIsBusy()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // reset current height for rail lists
                this.RailEscHeight = 0;
                this.RailEleHeight = 0;

                // reset current height for mover lists
                this.MoverEscHeight = 0;
                this.MoverEleHeight = 0;

                while (IsBusy)
                {
                    await Task.Delay(1000);
                }

                // Rail Escalator Height Calculations
                var railEscCount = Math.Ceiling((double)this.RailAlertsEsc.Count / 2.0);
                this.RailEscHeight = (RailEscElement_ITEM_Height * railEscCount);

                // Rail Elevator Height Calculations
                var railElevatorCount = Math.Ceiling((double)this.RailAlertsEle.Count / 2.0);
                this.RailEleHeight = (RailElevatorElement_ITEM_Height * railElevatorCount);

                // Mover Escalator Height Calculations
                var moverEscCount = Math.Ceiling((double)this.MoverAlertsEsc.Count / 2.0);
                this.MoverEscHeight = (RailEscElement_ITEM_Height * moverEscCount);

                // Mover Elevator Height Calculations
                var moverElevatorCount = Math.Ceiling((double)this.MoverAlertsEle.Count / 2.0);
                this.MoverEleHeight = (RailElevatorElement_ITEM_Height * moverElevatorCount);

                BindingContext = this;
            });
        }

        async void Feeds_GetRailTransit()
        {
            if (IsBusy == true)
                return;
            IsBusy = true;

            if (isFirstLoad)
            {
                // just a visual delay to center the loading icon
                await Task.Delay(2000);
                isFirstLoad = false;
            }
            await Task.Delay(1000);

            var ele = await Feeds.GetRailElevatorUpdates();
            var esc = await Feeds.GetRailEscalatorUpdates();

            RailAlertsEsc.Clear();
            RailAlertsEle.Clear();
            RailServices.Clear();

            // toggle the visibilty of the list depending on the number of items

            if (this.Feeds.EscUpdates == null || this.Feeds.EscUpdates.Density == PropertyHelper.Density.Low)
            {
                var EscResultsLabel = (Label)this.FindByName("RailEscResultsLabel");
                if (EscResultsLabel != null)
                    EscResultsLabel.IsVisible = true;
                Button_Rail.Margin = new Thickness(0, 5, 0, 0);
            }
            else
            {
                var EscResultsLabel = (Label)this.FindByName("RailEscResultsLabel");
                if (EscResultsLabel != null)
                    EscResultsLabel.IsVisible = false;
                var EscResultsOkLabel = (Label)this.FindByName("RailEscResultsOkLabel");
                if (EscResultsOkLabel != null)
                    EscResultsOkLabel.IsVisible = false;
                if (this.Feeds.EscUpdates != null)
                {
                    foreach(var item in this.Feeds.EscUpdates.Features)
                    {
                        Rail_ESCService item2 = new Rail_ESCService();
                        item2.name = item.Attributes["name"].ToString();
                        item2.stations = item.Attributes["stations"].ToString();
                        item2.association = item.Attributes;
                        RailAlertsEsc.Add(item2);
                        RailServices.Add(item2);
                    }
                }
            }

            if (this.Feeds.ElevatorUpdates == null || this.Feeds.ElevatorUpdates.Density == PropertyHelper.Density.Low)
            {
                var EleResultsLabel = (Label)this.FindByName("RailEleResultsLabel");
                if (EleResultsLabel != null)
                    EleResultsLabel.IsVisible = true;
                var EscResultsLabel = (Label)this.FindByName("RailEscResultsLabel");
                if (EscResultsLabel != null)
                    EscResultsLabel.Margin = new Thickness(0, 5, 0, 0);
            }
            else
            {
                var EleResultsLabel = (Label)this.FindByName("RailEleResultsLabel");
                if (EleResultsLabel != null)
                    EleResultsLabel.IsVisible = false;
                var EleResultsOkLabel = (Label)this.FindByName("RailEleResultsOkLabel");
                if (EleResultsOkLabel != null)
                    EleResultsOkLabel.IsVisible = false;
                if (this.Feeds.ElevatorUpdates != null)
                {
                    foreach(var item in this.Feeds.ElevatorUpdates.Features)
                    {
                        Rail_ELEService item2 = new Rail_ELEService();
                        item2.name = item.Attributes["name"].ToString();
                        item2.stations = item.Attributes["stations"].ToString();
                        item2.association = item.Attributes;
                        RailAlertsEle.Add(item2);
                        RailServices.Add(item2);
                    }


                }
            }

            RefreshIsBusy();

            IsBusy = false;

        }
        async void Feeds_GetBusTransit()
        {
            if (IsBusy == true)
                return;
            IsBusy = true;

            if (isFirstLoad2)
            {
                // just a visual delay to center the loading icon
                await Task.Delay(2000);
                isFirstLoad2 = false;
            }
            await Task.Delay(1000);

            var ele = await Feeds.GetMoverElevatorUpdates();
            var esc = await Feeds.GetMoverEscalatorUpdates();

            MoverAlertsEsc.Clear();
            MoverAlertsEle.Clear();
            MoverServices.Clear();

            // toggle the visibilty of the list depending on the number of items
            if (this.Feeds.MoverEscUpdates == null || this.Feeds.MoverEscUpdates.Density == PropertyHelper.Density.Low)
            {
                var EscResultsLabel = (Label)this.FindByName("MoverEscResultsLabel");
                if (EscResultsLabel != null)
                    EscResultsLabel.IsVisible = true;
                Button_Mover.Margin = new Thickness(0, 5, 0, 0);
            }
            else
            {
                var EscResultsLabel = (Label)this.FindByName("MoverEscResultsLabel");
                if (EscResultsLabel != null)
                    EscResultsLabel.IsVisible = false;
                var EscResultsOkLabel = (Label)this.FindByName("MoverEscResultsOkLabel");
                if (EscResultsOkLabel != null)
                    EscResultsOkLabel.IsVisible = false;
                if (this.Feeds.MoverEscUpdates != null)
                {
                    foreach (var item in this.Feeds.MoverEscUpdates.Features)
                    {
                        Mover_ESCService item2 = new Mover_ESCService();
                        item2.name = item.Attributes["name"].ToString();
                        item2.stations = item.Attributes["stations"].ToString();
                        item2.association = item.Attributes;
                        MoverAlertsEsc.Add(item2);
                        MoverServices.Add(item2);
                    }
                }
            }

            if (this.Feeds.MoverEleUpdates == null ||this.Feeds.MoverEleUpdates.Density == PropertyHelper.Density.Low)
            {
                var EleResultsLabel = (Label)this.FindByName("MoverEleResultsLabel");
                if (EleResultsLabel != null)
                    EleResultsLabel.IsVisible = true;
                var EscResultsLabel = (Label)this.FindByName("MoverEscResultsLabel");
                if (EscResultsLabel != null)
                    EscResultsLabel.Margin = new Thickness(0, 5, 0, 0);
            }
            else
            {
                var EleResultsLabel = (Label)this.FindByName("MoverEleResultsLabel");
                if (EleResultsLabel != null)
                    EleResultsLabel.IsVisible = false;
                var EleResultsOkLabel = (Label)this.FindByName("MoverEleResultsOkLabel");
                if (EleResultsOkLabel != null)
                    EleResultsOkLabel.IsVisible = false;
                if (this.Feeds.MoverEleUpdates != null)
                {
                    foreach (var item in this.Feeds.MoverEleUpdates.Features)
                    {
                        Mover_ELEService item2 = new Mover_ELEService();
                        item2.name = item.Attributes["name"].ToString();
                        item2.stations = item.Attributes["stations"].ToString();
                        item2.association = item.Attributes;
                        MoverAlertsEle.Add(item2);
                        MoverServices.Add(item2);
                    }
                }
            }

            RefreshIsBusy();

            IsBusy = false;

        }
    }
}
