// Stand-in for ZXing.Net.Mobile.Forms (and the ZXing.Mobile namespace): the scanner view, and a barcode image view that encodes with ZXing.Net.
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public partial class ZXingScannerView : View
    {
        public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(ZXingScannerView), false);
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);
        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        public bool IsTorchOn { get { return (bool)GetValue(IsTorchOnProperty); } set { SetValue(IsTorchOnProperty, value); } }
        public bool IsScanning { get { return (bool)GetValue(IsScanningProperty); } set { SetValue(IsScanningProperty, value); } }
        public bool IsAnalyzing { get { return (bool)GetValue(IsAnalyzingProperty); } set { SetValue(IsAnalyzingProperty, value); } }
    }

    public partial class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty = BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE, propertyChanged: Changed);
        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), null, propertyChanged: Changed);
        public static readonly BindableProperty BarcodeOptionsProperty = BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView), null, propertyChanged: Changed);

        public BarcodeFormat BarcodeFormat { get { return (BarcodeFormat)GetValue(BarcodeFormatProperty); } set { SetValue(BarcodeFormatProperty, value); } }
        public string BarcodeValue { get { return (string)GetValue(BarcodeValueProperty); } set { SetValue(BarcodeValueProperty, value); } }
        public EncodingOptions BarcodeOptions { get { return (EncodingOptions)GetValue(BarcodeOptionsProperty); } set { SetValue(BarcodeOptionsProperty, value); } }

        // Stand-in only: the encoded code (one cell a module, no quiet zone) and, for a QR code, the text decoded back from it (else the value).
        public BitMatrix Matrix { get; private set; }
        public string EncodedText { get; private set; }

        static void Changed(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ZXingBarcodeImageView)bindable;
            view.Matrix = null;
            view.EncodedText = null;
            if (!string.IsNullOrEmpty(view.BarcodeValue))
            {
                var hints = new Dictionary<EncodeHintType, object>(view.BarcodeOptions?.Hints ?? new Dictionary<EncodeHintType, object>());
                hints[EncodeHintType.MARGIN] = 0;
                view.Matrix = new MultiFormatWriter().encode(view.BarcodeValue, view.BarcodeFormat, 0, 0, hints);
                view.EncodedText = view.BarcodeFormat == BarcodeFormat.QR_CODE ? new ZXing.QrCode.Internal.Decoder().decode(view.Matrix, null)?.Text : view.BarcodeValue;
            }
            view.OnPropertyChanged(nameof(EncodedText));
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
