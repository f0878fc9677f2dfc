using DallaTo.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DallaTo.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        bool isBusy2;
        public bool IsBusy2
        {
            get { return isBusy2; }
            set { SetProperty(ref isBusy2, value); }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        // Pages set it to false when they go away, to stop their polling loops.
        public bool CanContinue { get; set; } = true;

        // Location permission granted and a position known, as DataStore.GetLocation finds it.
        public bool HasLocationOn
        {
            get
            {
                try
                {
                    // Runs both checks on a pool thread and waits for them, so the getter returns
                    // a plain bool. Any exception from the permission check or the location lookup
                    // gives false.
                    return Task.Run(async () =>
                    {
                        if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
                            return false;
                        Location loc = await DataStore.GetLocation();
                        // A fix at exactly 0,0 counts as no position. A non-zero latitude or
                        // longitude is enough.
                        return loc != null && (loc.Latitude != 0 || loc.Longitude != 0);
                    }).Result;
                }
                catch
                {
                    return false;
                }
            }
        }

        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName] string propertyName = "",
            Action onChanged = null)
        {
            // An equal value raises no event and skips onChanged. The return value tells the
            // caller whether the store changed.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            // onChanged runs after the store is updated but before PropertyChanged is raised.
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
