/*
 * Xamarin.Forms page whose constructor only builds its markup-defined content through
 * InitializeComponent.
 */
using Xamarin.Forms;
using ZendaRa.ViewModel;

namespace ZendaRa.Controllers
{
    public partial class ConfiguracionTemas : ContentPage
    {
        public ConfiguracionTemas()
        {
            InitializeComponent();
        }
    }
}
