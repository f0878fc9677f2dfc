// Stand-in for Xamarin.Essentials Launcher and PhoneDialer: what the app opens is recorded in Launcher.Opened for the phone to show.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        // Stand-in only: every uri opened (dialled numbers as "tel:NUMBER"), oldest first.
        public static List<string> Opened { get; } = new List<string>();

        // Stand-in only: the phone has a browser, a dialer and a mail app, no other app, so other schemes do not open.
        public static Task<bool> TryOpenAsync(string uri)
        {
            bool opens = Uri.TryCreate(uri, UriKind.Absolute, out Uri u) && (u.Scheme == "http" || u.Scheme == "https" || u.Scheme == "tel" || u.Scheme == "mailto");
            if (opens)
            {
                Record(uri);
            }
            return Task.FromResult(opens);
        }

        internal static void Record(string target)
        {
            lock (Opened)
            {
                Opened.Add(target);
            }
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            Launcher.Record("tel:" + number);
        }
    }
}
