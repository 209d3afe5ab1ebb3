/*
 * Builds a two-tab page from an InfoNavegacion object. The constructor first copies the navigation
 * fields into public string properties, then creates an activities detail page and an image
 * gallery page and adds them as tabs. Only the gallery is given the InfoNavegacion object itself;
 * the activities page is created with no arguments.
 */
using ZendaRa.Controllers;
using ZendaRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActividadesTabs : TabbedPage
    {
        public string IdModelo { get; set; }
        public string IdActividad { get; set; }
        public string IdInterno { get; set; }
        public string IdReferencia { get; set; }
        public string TFormas { get; set; }
        public string TipoObjeto { get; set; }
        public string IdReferencia2 { get; set; }
        public string TipoRelacion2 { get; set; }
        public string IdModeloSeleccionado { get; set; }
        public string Administrador { get; set; }
        public string IdGrupo { get; set; }
        public string IdUsuario { get; set; }
        public string Evaluacion { get; set; }
        public ActividadesTabs(InfoNavegacion info)
        {
            // Loads the XAML-declared content before any tab is added in code, so tabs added below
            // come after anything declared there.
            InitializeComponent();

            IdModelo = info.IdModelo;
            IdActividad = info.IdActividad;
            IdInterno = info.IdInterno;
            IdReferencia = info.IdReferencia;
            TFormas = info.TFormas;
            // Filled from info.TFormas, the same source as TFormas, so the two properties always
            // hold the same value.
            TipoObjeto = info.TFormas;
            IdReferencia2 = info.IdReferencia2;
            TipoRelacion2 = info.TipoRelacion2;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            Administrador = info.Administrador;
            IdUsuario = info.IdUsuario;
            IdGrupo = info.IdGrupo;
            Evaluacion = info.Evaluacion;

            ResponsablesFichaActividadesDetalle ActividadesTab = new ResponsablesFichaActividadesDetalle()
            {
                IconImageSource = "actividades",
                Title = "Actividades"
            };
            Imagenes Galeria = new Imagenes(info) { IconImageSource = "galeria", Title = "Imágenes" };

            // Tabs appear in the order they are added: Actividades first, Imágenes second.
            this.Children.Add(ActividadesTab);
            this.Children.Add(Galeria);

        }
    }
}
