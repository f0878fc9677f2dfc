using DallaTo.TransitWatchReportModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    // One TransitWatch report the rider sent: what, where, when, its status and its photo.
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportDetails : ContentPage
    {
        public ReportDetails(SentReportStatus report)
        {
            InitializeComponent();
            BindingContext = report;
        }
    }
}
