/*
 * Shows a tab page whose list taps open image or document screens for the record currently
 * selected in its hosting tab container. Each time the page appears, OnAppearing copies the record
 * identifiers and permission flags from its parent TabsDinamicos into this page. A later tap
 * bundles them into an InfoNavegacion and pushes the matching page, so OnAppearing must run before
 * a tap.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using ZendaRa.Tabs;
using ZendaRa.ViewModel;
using ZendaRa.Model;

namespace ZendaRa.Controllers
{
    public partial class PlanesTareasMas : ContentPage
    {
        /// <summary>
        /// These static properties are shared by every instance of this page, so each holds
        /// whatever the most recently appearing instance copied in.
        /// </summary>
        private static string TipoObjeto { get; set; }
        private static string TipoRelacion2 { get; set; }
        private static string IdModeloSeleccionado { get; set; }
        private static string IdReferencia { get; set; }
        private static string IdReferencia2 { get; set; }
        private static string IdRegistro { get; set; }
        private static string IdModelo { get; set; }
        private static string Administrador { get; set; }
        private static string IdGrupo { get; set; }
        /// <summary>
        /// Unlike the static properties above, these flags belong to each page instance and are
        /// refreshed in OnAppearing.
        /// </summary>
        public bool Propuesto { get; set; }
        public bool PermiteEditar { get; set; }
        public bool PermiteConsultar { get; set; }
        public bool PermiteBorrar { get; set; }
        public bool PermiteCrear { get; set; }

        private async void List_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // This assumes every list item is a PopUpItems; any other type leaves item null, so
            // reading its Id throws.
            PopUpItems item = e.ItemData as PopUpItems;

            // NavStack takes the navigation stack depth at the moment of the tap.
            InfoNavegacion InfoModelo = new InfoNavegacion
            {
                NavStack = this.Navigation.NavigationStack.Count,
                IdModelo = IdModelo,
                TipoObjeto = TipoObjeto,
                IdReferencia = IdReferencia,
                IdReferencia2 = IdReferencia2,
                IdRegistro = IdRegistro,
                Propuesto = Propuesto,
                PermiteBorrar = PermiteBorrar,
                PermiteConsultar = PermiteConsultar,
                PermiteCrear = PermiteCrear,
                PermiteEditar = PermiteEditar,
                Administrador = Administrador,
                IdGrupo = IdGrupo,
                IdModeloSeleccionado = IdModeloSeleccionado,
                TipoRelacion2 = TipoRelacion2,
                AgregarBtnModelos = true,
            };

            // The static Equals compares the ids as string values; only "2" and "4" open a page,
            // and any other id does nothing.
            if (Equals(item.Id, "2"))
            {
                await Navigation.PushAsync(new Imagenes(InfoModelo));
            }             

            if (Equals(item.Id, "4"))
            {
                await Navigation.PushAsync(new Documentos(InfoModelo));
            } 
        }

        protected override void OnAppearing()
        {
            // The direct parent must be a TabsDinamicos; otherwise tabs is null and the first read
            // throws.
            TabsDinamicos tabs = this.Parent as TabsDinamicos;

            TipoObjeto = tabs.TipoObjeto;
            IdModelo = tabs.IdModelo;
            IdReferencia = tabs.IdReferencia;
            IdReferencia2 = tabs.IdReferencia2;
            IdRegistro = tabs.IdRegistro;
            Administrador = tabs.Administrador;
            IdGrupo = tabs.IdGrupo;
            IdModeloSeleccionado = tabs.IdModeloSeleccionado;
            TipoRelacion2 = tabs.TipoRelacion2;
            Propuesto = tabs.Propuesto;
            PermiteBorrar = tabs.PermiteBorrar;
            PermiteConsultar = tabs.PermiteConsultar;
            PermiteCrear = tabs.PermiteCrear;
            PermiteEditar = tabs.PermiteEditar;

            base.OnAppearing();
        }


        public PlanesTareasMas()
        {
            InitializeComponent();
        }
    }
}
