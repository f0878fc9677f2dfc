/*
 * Asks the view model for the store URL whenever the page appears with internet access, or pushes
 * a connection-lost page otherwise. While visible, it also repeats the request when App sends the
 * login message. The view model is built once from the constructor's values.
 */
using DallaTo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransitStorePage : ContentPage {

        private string option;
        private string add;
        private TransitStoreViewModel vm;

        /// <summary>
        /// Any exception from getUrl is swallowed, so a failed request leaves the page unchanged.
        /// </summary>
        private void checkLogin() {
            try {
                //Funcion para obtener la URL del Store
                vm.getUrl();
            } catch {
            }
        }

        #region Constructor
        public TransitStorePage(string option, string add = null) {
            InitializeComponent();
            Footer.ActivePage = "store";
            this.option = option;
            this.add = add;

            BindingContext = vm = new TransitStoreViewModel(option, add);
        }
        #endregion

        #region Eventos


        protected override void OnAppearing() {
            base.OnAppearing();
            // Subscribing here and unsubscribing in OnDisappearing keeps the login handler active
            // only while the page is shown.
            MessagingCenter.Subscribe<App>(this, "Login successfull", (sender) => {
                checkLogin();

            });
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                Navigation.PushAsync(new ConnectionLost());
            else
                this.checkLogin();
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<App>(this, "Login successfull");
        }

        private void OnLoginSuccessful(App sender) {
            checkLogin();
        }



    }
    #endregion
}
