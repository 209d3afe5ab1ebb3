using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
    }
}
