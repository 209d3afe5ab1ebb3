/*
 * This is the launcher activity: Forms.Init must run with the bundle before LoadApplication hands
 * the shared App to Xamarin.Forms.
 */
using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ZendaRa.Droid
{
    [Activity(Label = "ZendaRa", MainLauncher = true)]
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
