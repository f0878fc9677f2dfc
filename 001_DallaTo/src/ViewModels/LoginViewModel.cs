/*
 * Backs a login form. LoginCommand sends the bound username and password to DataStore.Authenticate
 * and reacts to the string it returns. A success is announced through MessagingCenter with the
 * current App as sender; any other string becomes ErrorMsg and is shown in an alert.
 */
using DallaTo.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private string username, password, errorMsg,htext;
        private bool isaccessible;

        public string Username { get => username; set => SetProperty(ref username, value); }
        public string Password { get => password; set => SetProperty(ref password, value); }
        public string ErrorMsg { get => errorMsg; set => SetProperty(ref errorMsg, value); }

        public bool IsAccessible { get => isaccessible; set => SetProperty(ref isaccessible, value); }
        public Command LoginCommand { get; set; }

        public string HeaderText { get => htext; set => SetProperty(ref htext, value); }
        public LoginViewModel()
        {
            HeaderText = "Login";
            LoginCommand = new Command(async () => await ExecuteLoginCommand());
        }

        private async Task ExecuteLoginCommand()
        {
            IsBusy = true;
            try
            {
                var d = await DataStore.Authenticate(username, password);
                // A null reply counts as success, just like the exact text "Successful". Any other
                // text is treated as the error to display.
                if (d == null || d == "Successful")
                {
                    IsAccessible = false;
                    MessagingCenter.Send<App>((App)Application.Current, "Login successfull");
                }
                else
                {
                    ErrorMsg = d;
                    await Application.Current.MainPage.DisplayAlert(Helpers.TranslateExtension.Translate("ERROR"), ErrorMsg, "OK");
                }
            }
            catch
            {

            }
            finally
            {
                // This runs even after a discarded exception, so the busy flag is always cleared.
                IsBusy = false;
            }
        }
    }
}
