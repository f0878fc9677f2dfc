/*
 * Shows a pass and keeps its QR code current: ShowCode writes the local time into
 * pass.qr_data.Time and serializes qr_data to JSON as the barcode value, once in the constructor
 * and then on a timer started at each appearing.
 */
using System;
using DallaTo.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views
{
    // An active pass and the QR code to ride with it: its qr_data, stamped with the time it is shown and redrawn every RefreshSeconds.
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrCodePage : ContentPage
    {
        EasyPassActive pass;
        /// <summary>
        /// A timer stops once this counter no longer equals the value it captured.
        /// </summary>
        int shown;

        public QrCodePage(EasyPassActive pass)
        {
            InitializeComponent();
            this.pass = pass;
            BindingContext = pass;
            ShowCode();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // For example, the first appearing makes shown 1 and its timer keeps mine = 1. Leaving
            // makes shown 2, so that timer's next tick returns false and ends it. Reappearing
            // starts a new timer with 3. A RefreshSeconds of 0 or less starts no timer.
            int mine = ++shown;
            if (pass.RefreshSeconds > 0)
            {
                Device.StartTimer(TimeSpan.FromSeconds(pass.RefreshSeconds), () =>
                {
                    if (mine != shown)
                        return false;
                    ShowCode();
                    return true;
                });
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            shown++;
        }

        void ShowCode()
        {
            if (pass.qr_data == null)
                return;
            pass.qr_data.Time = DateTime.Now.ToString("yyyyMMddHHmmss");
            QrCode.BarcodeValue = JsonConvert.SerializeObject(pass.qr_data);
        }
    }
}
