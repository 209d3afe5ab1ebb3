/*
 * Shows a page whose list taps open follow-up pages for the current record. Each time the page
 * appears, it copies the record's context and permission flags from its parent tab container. When
 * an item is tapped, that context is packed into an InfoNavegacion and handed to the pushed page.
 * OnAppearing must run before a tap, or the tap passes unset values.
 */
using ZendaRa.Model;
using ZendaRa.Tabs;
using ZendaRa.ViewModel;
using Syncfusion.ListView.XForms;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanesAccionMas : ContentPage
    {

        /// <summary>
        /// These context values are static, so all instances of this page share them; whichever
        /// instance appeared last sets what every tap forwards.
        /// </summary>
        static String TipoObjeto { get; set; }
        static String IdReferencia { get; set; }
        static String IdReferencia2 { get; set; }
        static String TipoRelacion2 { get; set; }
        static String IdRegistro { get; set; }
        static String IdModelo { get; set; }
        static String IdModeloSeleccionado { get; set; }
        static String NombreObjeto { get; set; }
        static String Administrador { get; set; }
        static String IdGrupo { get; set; }

        /// <summary>
        /// Unlike the context values above, these flags are per instance; both sets are refilled in
        /// OnAppearing.
        /// </summary>
        public bool Propuesto { get; set; }
        public bool PermiteEditar { get; set; }
        public bool PermiteConsultar { get; set; }
        public bool PermiteBorrar { get; set; }
        public bool PermiteCrear { get; set; }




        /// <summary>
        /// NavStack records the navigation depth at tap time, and AgregarBtnModelos is always true
        /// for pages opened from here.
        /// </summary>
        async void List_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            //Item que pasa a los tabs de este formulario
            InfoNavegacion InfoModelo = new InfoNavegacion()
            {
                NavStack = Navigation.NavigationStack.Count,
                IdModelo = IdModelo,
                IdModeloSeleccionado = IdModeloSeleccionado,
                TipoObjeto = TipoObjeto,
                Propuesto = Propuesto,
                PermiteBorrar = PermiteBorrar,
                PermiteConsultar = PermiteConsultar,
                PermiteCrear = PermiteCrear,
                PermiteEditar = PermiteEditar,
                IdReferencia = IdReferencia,
                IdReferencia2 = IdReferencia2,
                TipoRelacion2 = TipoRelacion2,
                IdRegistro = IdRegistro,
                AgregarBtnModelos = true,
                NombreObjeto = NombreObjeto,
                Administrador = Administrador,
                IdGrupo = IdGrupo
            };
            // The tapped item's Id chooses the page: "2" opens Imagenes and "3" opens
            // ObjetosRelacionadosTabs. Any other Id pushes nothing.
            PopUpItems item = e.ItemData as PopUpItems;
            if (object.Equals(item.Id, "2"))
            {
                await Navigation.PushAsync(new Imagenes(InfoModelo));
            }
            if (object.Equals(item.Id, "3"))
            {

                await Navigation.PushAsync(new ObjetosRelacionadosTabs(InfoModelo));
            }

        }
        protected override void OnAppearing()
        {

            // The page must be hosted by a TabsDinamicos, since every value below is read from it.
            var parent = Parent as TabsDinamicos;
            TipoObjeto = parent.TipoObjeto;
            IdModelo = parent.IdModelo;
            IdModeloSeleccionado = parent.IdModeloSeleccionado;
            IdReferencia = parent.IdReferencia;
            IdReferencia2 = parent.IdReferencia2;
            TipoRelacion2 = parent.TipoRelacion2;
            IdRegistro = parent.IdRegistro;
            NombreObjeto = parent.NombreObjeto;
            Administrador = parent.Administrador;
            IdGrupo = parent.IdGrupo;
            Propuesto = parent.Propuesto;
            PermiteBorrar = parent.PermiteBorrar;
            PermiteConsultar = parent.PermiteConsultar;
            PermiteCrear = parent.PermiteCrear;
            PermiteEditar = parent.PermiteEditar;
            base.OnAppearing();
        }
        /// <summary>
        /// The constructor only loads the XAML; the record context arrives later, in OnAppearing.
        /// </summary>
        public PlanesAccionMas()
        {
            InitializeComponent();
        }
    }
}
