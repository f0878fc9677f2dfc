using System;
using Xamarin.Forms;

namespace DallaTo.CustomComponents
{
    // A picker that asks its page for the filter list (GetFilterList: fill ItemsSource) and tells it the chosen filter (ActivateFilter).
    public class FilterBox : Picker
    {
        public event EventHandler GetFilterList;
        public event EventHandler ActivateFilter;

        public FilterBox()
        {
            Title = "Filter";
            SelectedIndexChanged += (s, e) => ActivateFilter?.Invoke(this, e);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null)
                GetFilterList?.Invoke(this, EventArgs.Empty);
        }
    }
}
