/*
 * Adds park-and-ride lists and per-mode service text on top of the nearby-stop logic it inherits.
 * GetNearParkRides loads every park-and-ride, sorts them by distance, and exposes both the full
 * list and the three closest. LoadInfo fetches additional info for Bus, Rail, Mover, STS and
 * STSphone in sequence. It turns escaped newlines and break tags into blank lines, and it wraps
 * the phone text as styled HTML for a WebView. Both methods swallow exceptions, so a failure
 * leaves earlier values in place.
 */
using DallaTo.Models;
using DallaTo.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
    public class TransitPageViewModel : TransitBaseViewModel
    {
        string moverinfo;
        string railinfo;
        string stsinfo;
        string businfo;
        /// <summary>
        /// Unlike the plain-text info properties, this holds an HTML page for a WebView.
        /// </summary>
        HtmlWebViewSource stsphones;
        public HtmlWebViewSource STSPhones
        {
            get => stsphones; set => SetProperty(ref stsphones, value);
        }
        public string MetrobusInfo
        {
            get => businfo;
            set => SetProperty(ref businfo, value);
        }
        public string MetrorailInfo
        {
            get => railinfo;
            set => SetProperty(ref railinfo, value);
        }
        public string MetromoverInfo
        {
            get => moverinfo;
            set => SetProperty(ref moverinfo, value);
        }
        public string STSInfo
        {
            get => stsinfo;
            set => SetProperty(ref stsinfo, value);
        }

        public TransitPageViewModel()
        {
            GetNearParkRidesCommand = new Command(async () => await GetNearParkRides());
            LoadInfoCommand = new Command(async() => await LoadInfo());
        }

        /// <summary>
        /// allparkride is the sorted working list. parkride holds its first three items and
        /// allparkrides holds all of them.
        /// </summary>
        System.Collections.Generic.List<ParkRide> allparkride;
        ObservableCollection<ParkRide> parkride;
        ObservableCollection<ParkRide> allparkrides;

        public Command GetNearParkRidesCommand;
        public Command LoadInfoCommand;

        public ObservableCollection<ParkRide> NearByParkRide
        {
            get => parkride;
            set => SetProperty(ref parkride, value);
        }
        public ObservableCollection<ParkRide> AllParkRides
        {
            get => allparkrides;
            set => SetProperty(ref allparkrides, value);
        }
        int parkRideHeight;
        public int ParkRideHeight
        {
            get => parkRideHeight;
            set => SetProperty(ref parkRideHeight, value);
        }
        async Task GetNearParkRides()
        {
            try
            {
                allparkride = await Task.Run(() => DataStore.GetParkRides());
                // Sorts ascending by DistanceToMe. OrderBy is stable, so rides at equal distance
                // keep their source order.
                allparkride = allparkride.OrderBy(a => a.DistanceToMe).ToList();
                NearByParkRide = new ObservableCollection<ParkRide>(allparkride.Take(3));
                // 95 per row, so three rides give 285. A shorter source list gives a smaller
                // height, and an empty one gives 0.
                ParkRideHeight = parkride.Count() * 95;
                AllParkRides = new ObservableCollection<ParkRide>(allparkride);
            }
            catch
            {
            }
        }
        async Task LoadInfo()
        {
            try
            {
                // Only on iOS is an extra rule appended that raises the body font to 40px. It
                // comes after the base style.
                string fontsize = Device.RuntimePlatform == "iOS" ? "<style>body{font-size:40px}</style>" : "";
                AdditionalInfo getadditionalinfo = await DataStore.GetAdditionalInfo("Bus");
                // The ?. chain leaves the property null when the info or its content is missing.
                // "\\n" matches a literal backslash followed by n. That sequence and each of the
                // three break-tag forms become two newlines, while a lone "<br>" is left
                // unchanged.
                MetrobusInfo = getadditionalinfo?.InfoContent?.Replace("\\n", System.Environment.NewLine+System.Environment.NewLine)
                    .Replace("<br><br>", System.Environment.NewLine + System.Environment.NewLine)
                    .Replace("<br/>", System.Environment.NewLine + System.Environment.NewLine)
                    .Replace("<br />", System.Environment.NewLine + System.Environment.NewLine);
                // The fetches run one after another. If one throws, the catch ends the method and
                // every later property keeps its previous value.
                getadditionalinfo = await DataStore.GetAdditionalInfo("Rail");
                MetrorailInfo = getadditionalinfo?.InfoContent?.Replace("\\n", System.Environment.NewLine + System.Environment.NewLine)
                    .Replace("<br><br>", System.Environment.NewLine + System.Environment.NewLine)
                    .Replace("<br/>", System.Environment.NewLine + System.Environment.NewLine)
                    .Replace("<br />", System.Environment.NewLine + System.Environment.NewLine);
                getadditionalinfo = await DataStore.GetAdditionalInfo("Mover");
                MetromoverInfo = getadditionalinfo?.InfoContent?.Replace("\\n", System.Environment.NewLine + System.Environment.NewLine)
                    .Replace("<br><br>", System.Environment.NewLine + System.Environment.NewLine)
                    .Replace("<br/>", System.Environment.NewLine + System.Environment.NewLine)
                    .Replace("<br />", System.Environment.NewLine + System.Environment.NewLine);
                getadditionalinfo = await DataStore.GetAdditionalInfo("STS");
                STSInfo = getadditionalinfo?.InfoContent?.Replace("\\n", System.Environment.NewLine + System.Environment.NewLine)
                    .Replace("<br><br>", System.Environment.NewLine + System.Environment.NewLine)
                    .Replace("<br/>", System.Environment.NewLine + System.Environment.NewLine)
                    .Replace("<br />", System.Environment.NewLine + System.Environment.NewLine);

                var page = new HtmlWebViewSource();
                getadditionalinfo = await DataStore.GetAdditionalInfo("STSphone");
                // Concatenating null content gives an empty string, so a missing entry still
                // yields a styled page. The optional iOS font rule comes last, so its body rule
                // applies on top.
                page.Html = getadditionalinfo?.InfoContent + "<style>body { background-color:#20262b;color:white;font-family:Arial } </style>" + fontsize;
                STSPhones = page;

            }
            catch
            {
            }
        }

    }
}
