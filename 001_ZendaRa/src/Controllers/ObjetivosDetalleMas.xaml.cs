using IconApp;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using ZendaRa.ViewModel;
using Xamarin.Essentials;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfBusyIndicator.XForms;
using Rg.Plugins.Popup.Animations;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.ObjectModel;
using ZendaRa.Model;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ObjetivosDetalleMas : ContentPage
    {
        #region Parametros provenientes de otra clase para el filto utilizado aqui
        /// <summary>
        /// Static, so one value per type, shared by every instance of this page; OnAppearing
        /// overwrites them each time any instance appears, and a tap reads whatever the last
        /// appearing instance stored.
        /// </summary>
        static string TipoObjeto { get; set; }
        static string IdReferencia { get; set; }
        static string IdReferencia2 { get; set; }
        static string TipoRelacion2 { get; set; }
        static string IdModelo { get; set; }
        static string IdModeloSeleccionado { get; set; }
        static string NombreObjeto { get; set; }
        static string IdGrupo { get; set; }
        static string Administrador { get; set; }
       
        #endregion

        #region Variables para opciones de acceso
        /// <summary>
        /// Instance access flags, copied from the parent tab page in OnAppearing and forwarded
        /// unchanged to the next screen.
        /// </summary>
        public bool Propuesto { get; set; }
        public bool PermiteEditar { get; set; } //Permitira que el objeto se verifique o edite
        public bool PermiteConsultar { get; set; } //Permitira que el objeto sea abierto (solo si es de tipo APP o Edita)
        public bool PermiteBorrar { get; set; } //Permitira que el objeto sea eliminado
        public bool PermiteCrear { get; set; } //Permitira agregar algo nuevo (solo si es de tipo CON o Edita)
       

        #endregion

        #region Eventos del Listview


        /// <summary>
        /// Builds one InfoNavegacion snapshot from the current fields and pushes the screen
        /// matching the tapped item's Id ("1" to "6"). An Id outside that range pushes nothing.
        /// </summary>
        private async void List_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            PopUpItems item = e.ItemData as PopUpItems;

            // NavStack records the stack depth at the moment of the tap, before the new page is
            // pushed.
            var InfoModelo =
           new ViewModel.InfoNavegacion
           {
               NavStack = Navigation.NavigationStack.Count,
               IdModelo = IdModelo,
               IdModeloSeleccionado = IdModeloSeleccionado,
               TipoObjeto = TipoObjeto,
               IdReferencia = IdReferencia,
               IdReferencia2 = IdReferencia2,
               TipoRelacion2 = TipoRelacion2,
               Propuesto = Propuesto,
               //App, Borrar, Editar y Crear
               PermiteBorrar = PermiteBorrar,
               PermiteConsultar = PermiteConsultar,
               PermiteCrear = PermiteCrear,
               PermiteEditar = PermiteEditar,
               AgregarBtnModelos = true,
               NombreObjeto = NombreObjeto, //Se esta agregando para que en la siguiente pagina tambien aparezca el nombre del elemento
               Administrador = Administrador,
               IdGrupo = IdGrupo,
               IdUsuario = Preferences.Get("idUsuario", null),
           };


            // Equals(object, object) compares the string values here, so the Id must match the
            // text exactly, with no spaces and the same case.
            if (Equals(item.Id, "1"))
            {
                await Navigation.PushAsync(new Presupuestos(InfoModelo));
            }

            if (Equals(item.Id, "2"))
            {
                await Navigation.PushAsync(new Imagenes(InfoModelo));
            }

            if (Equals(item.Id, "3"))
            {
                await Navigation.PushAsync(new Tabs.ObjetosRelacionadosTabs(InfoModelo));
            }

            if (Equals(item.Id, "4"))
            {
                await Navigation.PushAsync(new Documentos(InfoModelo));
            }

            if (Equals(item.Id, "5"))
            {
                await Navigation.PushAsync(new CubosArbol(InfoModelo));
            }

            if (Equals(item.Id, "6"))
            {
                // Option "6" opens without InfoModelo, so it receives none of the object context
                // or permissions.
                await Navigation.PushAsync(new Geolocalizacion());
            }

            
        }

     
        #endregion
        /// <summary>
        /// Copies the context from the enclosing TabsDinamicos each time the page appears, so
        /// values the tabs change between visits are picked up. The cast yields null when the page
        /// is not hosted directly in a TabsDinamicos, and the first property read then throws.
        /// </summary>
        protected override void OnAppearing() // Se dispara al aparecer la pagina
        {
            
            Tabs.TabsDinamicos padre = this.Parent as Tabs.TabsDinamicos;
            TipoObjeto = padre.TipoObjeto;
            IdModelo = padre.IdModelo;
            IdModeloSeleccionado = padre.IdModeloSeleccionado;
            IdReferencia = padre.IdReferencia;
            IdReferencia2 = padre.IdReferencia2;
            TipoRelacion2 = padre.TipoRelacion2;
            IdGrupo = padre.IdGrupo;
            Administrador = padre.Administrador;
            Propuesto = padre.Propuesto;

            PermiteBorrar = padre.PermiteBorrar;
            PermiteConsultar = padre.PermiteConsultar;
            PermiteCrear = padre.PermiteCrear;
            PermiteEditar = padre.PermiteEditar;
            NombreObjeto = padre.NombreObjeto;
            

            base.OnAppearing();
        }
        public ObjetivosDetalleMas()
        {
            InitializeComponent();
          
        }

    }

}
