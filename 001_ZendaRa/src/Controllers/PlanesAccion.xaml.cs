/*
 * Shows the action plans linked to the current context as a searchable list and opens a tabbed
 * detail view for the plan the user taps. OnAppearing reads the context identifiers from the
 * parent TabsDinamicos page and calls Conexion. Conexion posts them to the web service, builds the
 * display items and shows the list. Tapping a plan pushes a new TabsDinamicos for it, and its id
 * is kept so that the next reload scrolls back to it. The search text filters the loaded list in
 * memory, and the retry button repeats the load after a failure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IconApp;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.PullToRefresh;
using Newtonsoft.Json;
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.ViewModel;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using ZendaRa.Tabs;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanesAccion : ContentPage
    {
        /// <summary>
        /// Static, so the last loaded list and its count are shared by every instance of this page;
        /// each call to Conexion replaces them.
        /// </summary>
        public static ObservableCollection<PlanesViewModel> planes { get; set; }
        /// <summary>
        /// Set when a plan is tapped and checked after each reload, so coming back to the page
        /// re-selects and scrolls to that plan.
        /// </summary>
        public string idSeleccionado;
        public static int cantPlanes { get; set; }
        public string IdReferencia;
        public string IdModelo;
        public string IdModeloSeleccionado;
        public string Administrador;
        public string IdGrupo;
        /// <summary>
        /// Static as well, so the object type read from the most recent parent is shared by all
        /// instances.
        /// </summary>
        private static string TipoObjeto { get; set; }
        SearchBar searchBar;

        private async void Plan_Tapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            var plan = e.ItemData as PlanesViewModel;

            idSeleccionado = plan.IdPlan;

            // TipoObjeto "4" and the zeroed secondary references describe the tapped plan itself
            // as the object the new tab set shows.
            var Seleccion = new InfoNavegacion
            {
                NavStack = Navigation.NavigationStack.Count,
                IdModelo = this.IdModelo,
                IdModeloSeleccionado = this.IdModeloSeleccionado,
                TipoObjeto = "4", 
                IdReferencia = plan.IdPlan,
                IdReferencia2 = "0",
                TipoRelacion2 = "0",
                IdRegistro = "0",
                NombreObjeto = plan.Plan_Accion,
                Administrador = this.Administrador,
                IdGrupo  = this.IdGrupo
            };

            await Navigation.PushAsync(new TabsDinamicos(Seleccion));

            // Runs once the push has finished, so this page shows only the loading indicator until
            // OnAppearing reloads the list on return.
            ActIndicador.IsVisible = true;
            filterText.IsVisible = false;
            listaPlanes.IsVisible = false;
        }

        private async Task<string> ValidarPropuesto(string idPlan)
        {
            string url = "/wswelretro/wswelretro.asmx/ValidarPropuesto";
            var dict = new Dictionary<string, string>();
            dict.Add("v_l_IdModelo", IdModelo);
            dict.Add("v_Entidad", "251");
            dict.Add("v_l_IdReferencia", idPlan.ToString());
            // Each key and value is URL-encoded and the pairs are joined with "&", producing a
            // body such as v_l_IdModelo=7&v_Entidad=251&v_l_IdReferencia=12.
            var lstparametrosConsulta = dict.Select(i => WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value));
            var content = new StringContent(string.Join("&", lstparametrosConsulta), null, "application/x-www-form-urlencoded");

            VerificarDatos consulta = new VerificarDatos();
            return await consulta.VerificaDatosWS(url, content, "Planes de Acción");
        }

        /// <summary>
        /// The try covers the request, the JSON parsing and the list building, so any failure in
        /// them shows the retry message instead of escaping this async void method.
        /// </summary>
        private async void Conexion()
        {
            try
            {
                string url = "/wswelretro/wswelretro.asmx/Obtiene_Planes_App";
                var postData = new Dictionary<string, string>();
                postData.Add("v_l_IdModelo", IdModelo);
                postData.Add("v_l_IdReferencia", IdReferencia);
                postData.Add("v_l_Tipo", TipoObjeto);
                postData.Add("v_l_IdGrupo", IdGrupo);
                postData.Add("v_l_Administrador", Administrador);

                FormUrlEncodedContent postDataContent = new FormUrlEncodedContent(postData);

                ConexionWebService conexion = new ConexionWebService();
                var result = await conexion.ObtieneDatos(url, postDataContent, "Planes de Acción");
                PlanesRootObject r = JsonConvert.DeserializeObject<PlanesRootObject>(result);

                planes = new ObservableCollection<PlanesViewModel>();
                cantPlanes = r.data.Planes.Count;
                for (int i = 0; i < cantPlanes; i++)
                {
                    var colorConvertido = Color.FromHex(r.data.Planes[i].ColorHexa);
                    // Truncation drops the fraction toward zero, so a completion of 87.9 is
                    // displayed as "87%".
                    var cump = decimal.Truncate(r.data.Planes[i].Cumplimiento);

                    var inicio = r.data.Planes[i].Inicio;
                    // The "d" format is the current culture's short date pattern, so the range
                    // text changes with the device locale.
                    var inicioCorto = String.Format("{0:d}", inicio);

                    var fin = r.data.Planes[i].Fin;
                    var finCorto = String.Format("{0:d}", fin);

                    var fechasPlan = inicioCorto + " - " + finCorto;

                    planes.Add(new PlanesViewModel
                    {
                        IdPlan = r.data.Planes[i].IdPlan,
                        Plan_Accion = r.data.Planes[i].Plan_Accion,
                        Cumplimiento = cump + "%",
                        ColorHexa = r.data.Planes[i].ColorHexa,
                        Inicio = r.data.Planes[i].Inicio,
                        Fin = r.data.Planes[i].Fin,
                        Presupuestos = r.data.Planes[i].Presupuestos,
                        Responsables = r.data.Planes[i].Responsables,
                        CamposAdicionales = r.data.Planes[i].CamposAdicionales,
                        ColorXam = colorConvertido,
                        IconSource = "planes.png",
                        FechasPlan = fechasPlan
                    });
                }

                if (planes.Count > 0)
                {
                    listaPlanes.ItemsSource = planes;
                    if (!String.IsNullOrEmpty(idSeleccionado))
                    {
                        foreach (var plan in planes)
                        {
                            // The plan id is compared as text with the stored selection, and every
                            // match is selected and scrolled to.
                            if (object.Equals(plan.IdPlan.ToString(), idSeleccionado))
                            {
                                // The index comes from DisplayItems, the items as currently shown
                                // after any filter, so the scroll targets the row the user sees.
                                var idx = listaPlanes.DataSource.DisplayItems.IndexOf(plan);
                                listaPlanes.CurrentItem = plan;
                                listaPlanes.LayoutManager.ScrollToRowIndex(idx, true);
                            }
                        }
                    }

                    ActIndicador.IsVisible = false;
                    filterText.IsVisible = true;
                    listaPlanes.IsVisible = true;
                } else
                {
                    // With an empty result only the busy indicator is hidden and the message text
                    // is set; the list and search box keep their current visibility.
                    BusyIndicator.IsVisible = false;
                    Mensaje.Text = "No hay planes de acción asociados";
                }

            } 
            catch (Exception)
            {
                // The retry button and the message are shown together, and sfReintentar_Clicked
                // hides them again before calling Conexion.
                Mensaje.IsVisible = true;
                sfReintentar.IsVisible = true;
                BusyIndicator.IsVisible = false;
                Mensaje.Text = "No fue posible obtener los planes de acción";
            }
        }

        public PlanesAccion()
        {
            InitializeComponent();
        }

        private void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The sender is kept so that FilterContacts can read the latest text each time the
            // filter is re-evaluated.
            searchBar = sender as SearchBar;

            if (listaPlanes.DataSource != null)
            {
                // RefreshFilter re-applies the predicate at once; without it the new text would
                // not take effect on the items already displayed.
                listaPlanes.DataSource.Filter = FilterContacts;
                listaPlanes.DataSource.RefreshFilter();
            }
        }

        /// <summary>
        /// Matching is a case-insensitive substring test on the plan name, so "meta" matches "Plan
        /// de Metas"; with no search bar yet or no text, every plan is kept.
        /// </summary>
        private bool FilterContacts(object obj)
        {
            if (searchBar == null || searchBar.Text == null)
            {
                return true;
            }
            else
            {
                if ((obj as PlanesViewModel).Plan_Accion.ToLower().Contains(searchBar.Text.ToLower()))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private void sfReintentar_Clicked(object sender, EventArgs e)
        {
            BusyIndicator.IsVisible = true;
            sfReintentar.IsVisible = false;
            Mensaje.IsVisible = false;
            Conexion();
        }

        /// <summary>
        /// The list is hidden before the reload so that stale entries are not shown while the new
        /// request runs.
        /// </summary>
        protected override void OnAppearing()
        {
            ActIndicador.IsVisible = true;
            filterText.IsVisible = false;
            listaPlanes.IsVisible = false;
            try
            {
                // If the parent is not a TabsDinamicos, p is null, and reading its properties
                // throws into the catch below, which shows the retry option.
                TabsDinamicos p = Parent as TabsDinamicos;
                TipoObjeto = p.TipoObjeto;
                IdModelo = p.IdModelo;
                IdReferencia = p.IdReferencia;
                IdModeloSeleccionado = p.IdModeloSeleccionado;
                Administrador = p.Administrador;
                IdGrupo = p.IdGrupo;

                // Conexion is not awaited, so OnAppearing finishes before the data arrives; the
                // visibility changes happen later inside Conexion.
                Conexion();
            } 
            catch (Exception)
            {
                BusyIndicator.IsVisible = false;
                Mensaje.Text = "Ocurrió un problema, por favor intente de nuevo.";
                Mensaje.IsVisible = true;
                sfReintentar.IsVisible = true;
            }

            base.OnAppearing();
        }
    }
}
