// Stand-in for Xamarin.Android (Mono.Android): activities, bundles, resource ids and the native button, driven by the phone.
using System;

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.OS
{
    public sealed class Bundle
    {
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.OS;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        // Stand-in only: the system starting the activity (the phone calls it).
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Widget
{
    using Android.Content;

    public class Button
    {
        public Button(Context context)
        {
        }

        // Stand-in only: what SetAllCaps set (an Android button shows its text in capitals by default).
        public bool AllCaps { get; private set; } = true;

        public void SetAllCaps(bool allCaps)
        {
            AllCaps = allCaps;
        }

        public void SetMinimumHeight(int minHeight)
        {
        }
    }
}
