using Xamarin.Forms;

namespace DallaTo.CustomComponents
{
    // A Button whose Android renderer (Helpers/CustomRenderedButton.cs) keeps the text's case.
    public class CustomRenderedButton : Button
    {
    }
}
