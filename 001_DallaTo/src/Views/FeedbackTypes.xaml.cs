/*
 * Lists feedback types from FeedbackListViewModel and opens the Feedback page on the tapped type's
 * FeedbackLink.
 */
using DallaTo.Models;
using DallaTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    // The kinds of feedback a rider can send; a row opens its form.
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackTypes : ContentPage
    {
        public FeedbackTypes()
        {
            InitializeComponent();
            // IsBusy is true before LoadTypesCommand runs, so the page starts in its busy state.
            var vm = new FeedbackListViewModel { IsBusy = true };
            BindingContext = vm;
            vm.LoadTypesCommand.Execute(null);
        }

        async void TypeTapped(object sender, ItemTappedEventArgs e)
        {
            await Navigation.PushAsync(new Feedback(((FeedBackType)e.Item).FeedbackLink));
        }
    }
}
