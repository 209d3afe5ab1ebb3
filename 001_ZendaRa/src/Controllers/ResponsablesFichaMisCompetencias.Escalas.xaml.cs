using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Badge.Abstractions;
using Plugin.Messaging;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#if __ANDROID__
using Plugin.Badge.Abstractions;
using Plugin.CurrentActivity;
using Plugin.Badge;
#endif

namespace ZendaRa.Controllers
{
    public partial class ResponsablesFichaMisCompetencias : ContentPage
    {
		public static string G000_ESCALASMOSTRAR = "0";
	}
}
