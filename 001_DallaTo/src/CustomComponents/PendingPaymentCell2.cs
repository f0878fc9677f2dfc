using Xamarin.Forms;

namespace DallaTo.CustomComponents
{
    public partial class PendingPaymentCell2 : ViewCell
    {
        private int status;

        public PendingPaymentCell2()
        {
            InitializeComponent();
            Color c1Color = Color.FromHex("#D2E0DF");

            Color c2Color = Color.FromHex("#A3283A");

            greenview.BackgroundColor = c1Color;

            redview.BackgroundColor = c2Color;

            status = 0;

            c1.SetValue(Label.TextProperty, "AGREE");

            c2.SetValue(Label.TextProperty, "NOT AGREE");

            label.SetValue(Label.TextProperty, "Click on the payment panel to view full details about the falut(s).");

            label.TextColor = Color.FromHex("#777777");

            label.FontSize = 9;

            status = 0;

            c2.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    if (status == 0)
                    {
                        c2.TextColor = Color.White;

                        redview.BackgroundColor = c2Color;

                        c1.TextColor = Color.FromHex("#D2E0DF");

                        greenview.BackgroundColor = Color.FromHex("#F6FBFB");

                        status = 1;

                        MessagingCenter.Send(this, "Not Agreed", "notagreed");
                    }
                    else
                    {
                        status = 0;

                        c2.TextColor = Color.Black;

                        c1.TextColor = Color.Black;


                        c1.TextColor = Color.White;

                        greenview.BackgroundColor = c1Color;

                        redview.BackgroundColor = Color.FromHex("#F6FBFB");

                        MessagingCenter.Send(this, "Agreed", "agreed");
                    }
                })
                
            });

            c1.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    if (status == 0)
                    {
                        c1.TextColor = Color.White;

                        greenview.BackgroundColor = c1Color;

                        redview.BackgroundColor = Color.FromHex("#F6FBFB");

                        status = 1;

                        MessagingCenter.Send(this, "Agreed", "agreed");
                    }
                    else
                    {
                        status = 0;

                        c1.TextColor = Color.Black;

                        c2.TextColor = Color.Black;

                        c1.TextColor = Color.FromHex("#D2E0DF");

                        greenview.BackgroundColor = Color.FromHex("#F6FBFB");

                        c2.TextColor = Color.White;

                        redview.BackgroundColor = c2Color;

                        MessagingCenter.Send(this, "Not Agreed", "notagreed");
                    }
                })
            });

        }
    }
}
