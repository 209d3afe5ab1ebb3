using Syncfusion.XForms.Pickers;
using Syncfusion.XForms.Themes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActividadesEditar : ContentPage
    {
    }
}
