/*
 * Holds one store menu entry's label, option key, colour string and icon for display.
 */
using Xamarin.Forms;

namespace DallaTo.Models
{
    public class StoreMenuItem
    {
        public string Text { get; set; }
        public string Option { get; set; }
        public string Color { get; set; }
        public ImageSource ImgSrc { get; set; }
        public string Icon{ get; set; }
    }
}
