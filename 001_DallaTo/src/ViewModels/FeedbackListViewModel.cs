/*
 * Loads feedback categories from DataStore. The entry typed "info" supplies the Header text, and
 * every other entry becomes a choice in Types, ordered by OrderNum.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using DallaTo.Models;
using DallaTo.Services;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
    public class FeedbackListViewModel : BaseViewModel
    {
        string header;
        public string Header
        {
            get
            {
                return header;
            }
            set
            {
                SetProperty(ref header, value);
            }
        }

        ObservableCollection<FeedBackType> types;

        public ObservableCollection<FeedBackType> Types
        {
            get
            {
                return types;
            }
            set
            {
                SetProperty(ref types, value);
            }
        }
        public Command LoadTypesCommand;
        public FeedbackListViewModel()
        {
            LoadTypesCommand = new Command(async () => await LoadList());
        }
        async Task<bool> LoadList()
        {
            try
            {

                // If the store returns null, the Where below throws and the exception is
                // swallowed, keeping the earlier Header and Types.
                var res = await DataStore.GetFeedBackTypes();
                // Only the first "info" entry is used; if there is none, Header becomes null.
                Header = res.Where(a => a.FeedbackType == "info").FirstOrDefault()?.FeedbackContent;
                Types = new ObservableCollection<FeedBackType>(res.Where(a => a.FeedbackType != "info").OrderBy(a=>a.OrderNum));
            }
            catch
            {

            }
            // Returns false on every path.
            IsBusy = false;
            return false;
        }
    }
}
