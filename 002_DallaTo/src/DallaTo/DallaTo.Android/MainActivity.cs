/*
 * Launcher activity that starts the Forms app: base.OnCreate, then Forms.Init, which must come
 * before LoadApplication creates the shared App.
 */
using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DallaTo.Droid
{
    [Activity(Label = "DallaTo", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Forms.Init(this, bundle);
            LoadApplication(new App());
        }
    }
}
