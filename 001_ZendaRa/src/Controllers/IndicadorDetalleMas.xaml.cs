/*
 * A Xamarin.Forms page hosted inside a TabsDinamicos parent. Each time it appears, it copies the
 * parent's object identifiers and permission flags into its own members. When a list item is
 * tapped, it packs those values into an InfoNavegacion and pushes one of five pages, chosen by the
 * tapped item's Id. OnAppearing must run before any tap so the values are current.
 */
using ZendaRa;
using ZendaRa.Model;
using ZendaRa.ViewModel;
using Syncfusion.ListView.XForms;
using System;
using System.Linq;
using Plugin.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Effects;
using ZendaRa.Tabs;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IndicadorDetalleMas : ContentPage
    {
        /// <summary>
        /// These identifiers are static, so every instance of this page shares them, and the most
        /// recent OnAppearing overwrites them for all instances.
        /// </summary>
        private static string TipoObjeto { get; set; }
        private static string IdReferencia { get; set; }
        private static string IdReferencia2 { get; set; }
        private static string IdModelo { get; set; }
        private static string Administrador { get; set; }
        private static string IdGrupo { get; set; }
        private static string IdModeloSeleccionado { get; set; }
        private static string TipoRelacion2 { get; set; }
        private static string NombreObjeto { get; set; }
        /// <summary>
        /// The permission flags are instance properties, unlike the static identifiers above, and
        /// are passed unchanged to the next page.
        /// </summary>
        public bool Propuesto { get; set; }
        public bool PermiteEditar { get; set; }
        public bool PermiteConsultar { get; set; }
        public bool PermiteBorrar { get; set; }
        public bool PermiteCrear { get; set; }
       
       
        private async void List_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {

            // The 'as' cast yields null when ItemData is not a PopUpItems, and reading item.Id
            // would then throw.
            PopUpItems item = e.ItemData as PopUpItems;
            
            // NavStack records the navigation stack depth at the moment of the tap, before the new
            // page is pushed. IdUsuario is null when no "idUsuario" preference has been stored.
            InfoNavegacion InfoModelo = new InfoNavegacion()
            {
                NavStack = Navigation.NavigationStack.Count,
                IdModelo = IdModelo,
                TipoObjeto = TipoObjeto,
                IdReferencia = IdReferencia,
                IdReferencia2 = IdReferencia2,
                TipoRelacion2 = TipoRelacion2,
                Propuesto = Propuesto,
                PermiteBorrar = PermiteBorrar,
                PermiteConsultar = PermiteConsultar,
                PermiteCrear = PermiteCrear,
                PermiteEditar = PermiteEditar,
                IdModeloSeleccionado = IdModeloSeleccionado,
                AgregarBtnModelos = true,
                NombreObjeto = NombreObjeto,
                IdGrupo = IdGrupo,
                Administrador = Administrador,
                IdUsuario = Xamarin.Essentials.Preferences.Get("idUsuario", null),
            };

            // Each check is independent; an Id matching none of "1" to "5" pushes no page.
            if (object.Equals(item.Id, "1"))
            {

                await Navigation.PushAsync(new Presupuestos(InfoModelo));
               
            }

            if (object.Equals(item.Id, "2"))
            {

                await Navigation.PushAsync(new Imagenes(InfoModelo));

            }

            if (object.Equals(item.Id, "3"))
            {

                await Navigation.PushAsync(new ObjetosRelacionadosTabs(InfoModelo));

            }

            if (object.Equals(item.Id, "4"))
            {

                await Navigation.PushAsync(new Documentos(InfoModelo));

            }

            if (object.Equals(item.Id, "5"))
            {

                await Navigation.PushAsync(new CubosArbol(InfoModelo));

            }



        }

        protected override void OnAppearing()
        {
            // Parent must be a TabsDinamicos; otherwise parent is null and the next line throws.
            TabsDinamicos parent = Parent as TabsDinamicos;

            TipoObjeto = parent.TipoObjeto;
            IdModelo = parent.IdModelo;
            IdReferencia = parent.IdReferencia;
            IdReferencia2 = parent.IdReferencia2;
            TipoRelacion2 = parent.TipoRelacion2;
            Propuesto = parent.Propuesto;
            PermiteBorrar = parent.PermiteBorrar;
            PermiteConsultar = parent.PermiteConsultar;
            PermiteCrear = parent.PermiteCrear;
            PermiteEditar = parent.PermiteEditar;
            IdModeloSeleccionado = parent.IdModeloSeleccionado;
            NombreObjeto = parent.NombreObjeto;
            IdGrupo = parent.IdGrupo;
            Administrador = parent.Administrador;

          
            base.OnAppearing();
        }

        public IndicadorDetalleMas()
        {
            // The members stay unset here and are filled only when the page appears.
            InitializeComponent();
         
        }
    }
}
