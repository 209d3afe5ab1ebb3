using ZendaRa.Models;
using ZendaRa.Utils;
using Syncfusion.SfListView.XForms;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ZendaRa.Controllers
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ResponsablesFichaMisCompetencias : ContentPage
	{
		
	}
}
