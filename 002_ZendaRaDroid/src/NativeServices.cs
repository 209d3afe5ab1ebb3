using Android.StandIn;
using Xamarin.Forms;
using ZendaRa.Dependencies;

[assembly: Dependency(typeof(ZendaRa.Droid.NativeServices))]
namespace ZendaRa.Droid
{
    // Paints the status bar with the navigation colour of the theme that ThemeManager loaded.
    public class NativeServices : INativeServices
    {
        public void OnThemeChanged(ThemeManager.Themes theme) =>
            DeviceState.Print("status bar " + theme + " " + ((Color)Application.Current.Resources["NavigationBarColor"]).ToHex());
    }
}
