/*
 * A back button whose tap pops the current page, from the modal stack when IsPopup is set.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.CustomComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackButton : ContentView
    {
        public bool IsPopup { get; set; } = false;
        public BackButton()
        {
            InitializeComponent();

            Button_BackNav.GestureRecognizers.Add(
                new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // IsPopup defaults to false, so a button on a modal page must set it, or
                        // PopAsync targets the wrong stack.
                        if(IsPopup)
                            Navigation.PopModalAsync();
                        else
                            Navigation.PopAsync();
                    })
                }
            );
        }
    }
}
