/*
 * Chooses which of two panels to show by reading the account from DataStore and checking
 * IsOptedIn. The two visibility flags are always set as opposites, and a null account, a false
 * IsOptedIn or any exception shows the not-enrolled panel.
 */
using DallaTo.Models;
using DallaTo.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DallaTo.ViewModels
{
    public class OptinViewModel : BaseViewModel
    {
        bool optinstack,notoptinstack;
        public bool EnrolledStackVisible { get => optinstack; set => SetProperty(ref optinstack, value); }
        public bool NotEnrolledStackVisible { get => notoptinstack; set => SetProperty(ref notoptinstack, value); }
        public Command CheckOptinCommand;
        public OptinViewModel()
        {
            // The lambda starts CheckOptin and discards the returned task without awaiting it.
            CheckOptinCommand = new Command(() => CheckOptin());
        }
        private async Task CheckOptin()
        {
            try
            {
                var acc = await DataStore.GetAccount();
                if(acc!=null && acc.IsOptedIn) {
                    EnrolledStackVisible = true;
                    NotEnrolledStackVisible = false;
                }
                else { 
                    EnrolledStackVisible = false;
                    NotEnrolledStackVisible = true;
                }

            }
            catch { 
                EnrolledStackVisible = false;
                NotEnrolledStackVisible = true;
            }
        }
    }
}
