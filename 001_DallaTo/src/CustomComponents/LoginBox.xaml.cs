/*
 * Login panel that owns its own LoginViewModel as BindingContext: the login button runs the view
 * model's LoginCommand, while register and reset push TransitStorePage in "register" or "forgot"
 * mode onto the enclosing navigation.
 */
using System;
using DallaTo.ViewModels;
using DallaTo.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.CustomComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginBox : ContentView
    {
        LoginViewModel vm;
        /// <summary>
        /// Forwards to the view model, so it can only be used after the constructor has created vm.
        /// </summary>
        public string HeaderText
        {
            get { return vm.HeaderText; }
            set { vm.HeaderText = value; }
        }

        public LoginBox()
        {
            InitializeComponent();
            BindingContext = vm = new LoginViewModel();
        }

        void Login_Clicked(object sender, EventArgs e)
        {
            vm.LoginCommand.Execute(null);
        }

        void Register_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new TransitStorePage("register"));
        }

        void Reset_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new TransitStorePage("forgot"));
        }
    }
}
