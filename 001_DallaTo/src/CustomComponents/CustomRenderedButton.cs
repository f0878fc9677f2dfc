using Xamarin.Forms;

namespace DallaTo.CustomComponents
{
    // A Button whose Android renderer (CustomRenderedButtonRenderer in the Android head) keeps the text's case.
    public class CustomRenderedButton : Button
    {
    }
}
