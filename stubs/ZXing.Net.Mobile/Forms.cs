// Stand-in for ZXing.Net.Mobile.Forms (and the ZXing.Mobile namespace): a barcode image view that encodes with ZXing.Net.
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public partial class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), null, propertyChanged: Changed);

        public string BarcodeValue { get { return (string)GetValue(BarcodeValueProperty); } set { SetValue(BarcodeValueProperty, value); } }

        // Stand-in only: the text decoded back from the QR code encoded from the value (one cell a module, no quiet zone).
        public string EncodedText { get; private set; }

        static void Changed(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ZXingBarcodeImageView)bindable;
            view.EncodedText = null;
            if (!string.IsNullOrEmpty(view.BarcodeValue))
            {
                var hints = new Dictionary<EncodeHintType, object> { [EncodeHintType.MARGIN] = 0 };
                BitMatrix matrix = new MultiFormatWriter().encode(view.BarcodeValue, BarcodeFormat.QR_CODE, 0, 0, hints);
                view.EncodedText = new ZXing.QrCode.Internal.Decoder().decode(matrix, null)?.Text;
            }
        }
    }
}

namespace ZXing.Mobile
{
    // Imported by one page, which asks nothing of it.
    public class MobileBarcodeScanningOptions
    {
    }
}
