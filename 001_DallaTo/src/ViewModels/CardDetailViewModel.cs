/*
 * Holds the EasyCard passed to the constructor so a detail page can bind to SelectedEasyCard.
 */
using DallaTo.Models;

namespace DallaTo.ViewModels
{
    public class CardDetailViewModel:TransitBaseViewModel
    {
        public EasyCard SelectedEasyCard { get; set; }
        public CardDetailViewModel(EasyCard myitem)
        {
            SelectedEasyCard = myitem;
        }
    }
}
