/*
 * Page whose constructor only loads its XAML layout, adding no logic of its own.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    public partial class EvaluacionesPeriodosEditar : ContentPage
    {
        public EvaluacionesPeriodosEditar()
        {
            InitializeComponent();
        }
    }
}
