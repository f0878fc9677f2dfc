/*
 * Shows a page whose list view displays the given transaction collection, which stays bound as
 * supplied.
 */
using System.Collections.ObjectModel;
using DallaTo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StarsHistory : ContentPage
    {

        public StarsHistory(ObservableCollection<Transaction> list)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates thelist from the XAML markup.
            thelist.ItemsSource = list;
        }
    }
}
