using Xamarin.Forms;

namespace ZendaRa
{
    public partial class App : Application
    {
    }
}
