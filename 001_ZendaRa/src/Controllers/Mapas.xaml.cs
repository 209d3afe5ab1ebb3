/*
 * A Xamarin.Forms page whose layout is defined in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Mapas : ContentPage
    {
        public Mapas()
        {
            // Builds the XAML layout; must run before any named element is used.
            this.InitializeComponent();
        }
    }
}
