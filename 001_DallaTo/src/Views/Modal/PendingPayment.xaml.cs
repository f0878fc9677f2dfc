using DallaTo.CustomComponents;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DallaTo.Views.Modal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class PendingPayment : ContentPage
    {
        public PendingPayment()
        {
            InitializeComponent();
        }
    }
}
