/*
 * Shows, for one competency of one responsible person, the average rating for each evaluation
 * period in a searchable list. The constructor copies the navigation info into static and instance
 * fields. Each time the page appears, OnAppearing shows the activity indicator and calls Conexion.
 * Conexion posts the model, responsible and competency ids to a web service, turns each returned
 * period into a row view model using the scale colors and values held in
 * ResponsablesFichaMisCompetencias, binds the rows and scrolls back to the last tapped row.
 * Tapping a row that has comments opens its comments page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.DataSource;
using ZendaRa.Conexiones;
using System.Net.Http;
using Newtonsoft.Json;
using ZendaRa.Model;
using ZendaRa.ViewModel;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using ZendaRa.PopUps;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResponsablesFichaMisCompetenciasPeriodos : ContentPage
    {
        /// <summary>
        /// These are static, so they are shared by every instance of the page. Each new instance's
        /// constructor overwrites the ids, and each Conexion call replaces per with a new
        /// collection.
        /// </summary>
        public static ObservableCollection<ResponsablesFichaCompetenciasPeriodosViewModel> per { get; set; }
        public static string NombreCompetencia { get; set; }
        public static string IdModelo { get; set; }
        public static string IdResponsable { get; set; }
        public static string IdCompetencia { get; set; }
        /// <summary>
        /// Holds the IDINTERNO of the last tapped row. Conexion uses it after a reload to select
        /// that row and scroll to it again.
        /// </summary>
        public string idSeleccionado;
        SearchBar searchBar;

        public string IdModeloSeleccionado;
        public string TipoObjeto;
        public string Administrador;
        private async void Handle_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Rows whose COMENTARIOS is null or whitespace do nothing when tapped. These are the
            // same rows that Conexion draws with a "Transparent" comment color.
            ResponsablesFichaCompetenciasPeriodosViewModel seleccionado = e.ItemData as ResponsablesFichaCompetenciasPeriodosViewModel;
            if (!String.IsNullOrWhiteSpace(seleccionado.COMENTARIOS))
            {
                idSeleccionado = seleccionado.IDINTERNO.ToString();
                InfoNavegacion info = new InfoNavegacion()
                {
                    NombreObjeto = seleccionado.PERIODONAME,
                    IdModelo = IdModelo,
                    IdResponsable = IdResponsable,
                    IdCompetencia = IdCompetencia,
                    IdModeloSeleccionado = IdModeloSeleccionado,
                    TipoObjeto = TipoObjeto,
                    Administrador = Administrador
                };
                
                await Navigation.PushAsync(new ResponsablesFichaMisCompetenciasPeriodosComentarios(info,seleccionado.ANNO.ToString(), seleccionado.MES.ToString()));
                // These lines run only after the push completes, so the list is hidden while the
                // comments page is open. On return, OnAppearing reloads the data and Conexion
                // shows the list again.
                controles.IsVisible = false;
                ActIndicador.IsVisible = true;
            }
        }

        private void filterText_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // The sender is kept so that filtrarLista can read its current text. The filter is
            // only applied once a DataSource exists, meaning after the first bind.
            searchBar = sender as SearchBar;
            if (listaCompetencias.DataSource != null)
            {
                listaCompetencias.DataSource.Filter = filtrarLista;
                listaCompetencias.DataSource.RefreshFilter();
            }               
        }
        /// <summary>
        /// Matches rows by a case-insensitive substring of PERIODONAME. For example, the text "mar"
        /// keeps "Marzo". Null text keeps every row, and empty text also keeps every row because
        /// Contains("") is true.
        /// </summary>
        private bool filtrarLista(object obj)
        {
            if (searchBar == null || searchBar.Text == null) { return true; }
            else if ((obj as ResponsablesFichaCompetenciasPeriodosViewModel).PERIODONAME.ToLower().Contains(searchBar.Text.ToLower()))
            {
                return true;
            }
            return false;
        }
        private async void Conexion()
        {
            // Conexion is async void, so any failure must be handled here. A failed request or a
            // null Result, data or Periodos all end in the catch below.
            try
            {
                per = new ObservableCollection<ResponsablesFichaCompetenciasPeriodosViewModel>();
                string servicio = "/wswelretro/wswelretro.asmx/Obtiene_PeriodosCompetenciaResponsable_App";
                FormUrlEncodedContent parametros = new FormUrlEncodedContent(new[]
                                        {
                                             new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                                             new KeyValuePair<string, string>("v_l_IdResponsable", IdResponsable),
                                             new KeyValuePair<string, string>("m_l_IDCompetencia", IdCompetencia)
                                        });

                ConexionWebService conexionWS = new ConexionWebService();
                ResponsablesCompetenciasPeriodosRootObject Result = JsonConvert.DeserializeObject<ResponsablesCompetenciasPeriodosRootObject>(await conexionWS.ObtieneDatos(servicio, parametros,"Períodos de Competencias"));
                int cantidad = Result.data.Periodos.Count;

                if (cantidad == 0)
                {
                    // With no periods there is nothing to show, so a warning popup is pushed and
                    // the page removes itself from the stack.
                    var mensaje = new MensajeNotificacion("W", "La competencia seleccionada no tiene un historial disponible.");
                    await Navigation.PushPopupAsync(mensaje);
                    await Navigation.PopAsync();
                    return;
                }

                for (int i = 0; i < cantidad; i++)
                {
                    string colorComentarios;
                    // A row gets a white comment marker only when it has comments. This matches
                    // the rule in Handle_ItemTapped.
                    if (string.IsNullOrWhiteSpace(Result.data.Periodos[i].COMENTARIOS)) { colorComentarios = "Transparent"; } else { colorComentarios = "#FFFFFF"; }

                    per.Add(new ResponsablesFichaCompetenciasPeriodosViewModel()
                    {
                        IDINTERNO = Result.data.Periodos[i].IDINTERNO,
                        IDCOMPETENCIA = Result.data.Periodos[i].IDCOMPETENCIA,
                        MES = Result.data.Periodos[i].MES,
                        ANNO = Result.data.Periodos[i].ANNO,
                        PERIODO = Result.data.Periodos[i].PERIODO,
                        PERIODONAME = Result.data.Periodos[i].PERIODONAME,
                        VALORCALIF = Result.data.Periodos[i].VALORCALIF,
                        CUMP_PROMESCALA = Result.data.Periodos[i].CUMP_PROMESCALA,
                        COMENTARIOS = Result.data.Periodos[i].COMENTARIOS,
                        ColorHexa = "#FFFFFF",
                        ColorComentarios = colorComentarios,
                        IconSource = "competencias.png",
                        COLORESCALA1 = ResponsablesFichaMisCompetencias.G000_COLORESCALA1,
                        COLORESCALA2 = ResponsablesFichaMisCompetencias.G000_COLORESCALA2,
                        COLORESCALA3 = ResponsablesFichaMisCompetencias.G000_COLORESCALA3,
                        COLORESCALA4 = ResponsablesFichaMisCompetencias.G000_COLORESCALA4,
                        COLORESCALA5 = ResponsablesFichaMisCompetencias.G000_COLORESCALA5,
                        VALORESCALA1 = ResponsablesFichaMisCompetencias.G000_VALORESCALA1,
                        VALORESCALA2 = ResponsablesFichaMisCompetencias.G000_VALORESCALA2,
                        VALORESCALA3 = ResponsablesFichaMisCompetencias.G000_VALORESCALA3,
                        VALORESCALA4 = ResponsablesFichaMisCompetencias.G000_VALORESCALA4,
                        VALORESCALA5 = ResponsablesFichaMisCompetencias.G000_VALORESCALA5,
                        ESCALASMOSTRAR = ResponsablesFichaMisCompetencias.G000_ESCALASMOSTRAR
                    });
                }
                listaCompetencias.ItemsSource = per;

                // The index comes from DisplayItems, which follows the current filter. The loop
                // has no break, so if several rows share the id, the last match is the one left
                // selected.
                if (!String.IsNullOrEmpty(idSeleccionado))
                {
                    foreach (var d in per)
                    {
                        if (d.IDINTERNO.ToString() == idSeleccionado)
                        {
                            var index = listaCompetencias.DataSource.DisplayItems.IndexOf(d);
                            listaCompetencias.CurrentItem = d;
                            listaCompetencias.LayoutManager.ScrollToRowIndex(index, true);
                        }
                    }
                }
                controles.IsVisible = true;
                ActIndicador.IsVisible = false;
            }
            catch (Exception)
            {
                // Only the busy indicator is hidden and a message is shown. The controls stay
                // hidden because OnAppearing hid them before the call.
                BusyIndicator.IsVisible = false;
                Mensaje.Text = "No fue posible obtener los datos de la competencia";
                return;
            }

        }

        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            // Opens the model objects popup with the same model, type and administrator values
            // that this page received.
            await PopupNavigation.PushAsync(new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador));
        }

        /// <summary>
        /// This runs on the first display and again on every return from the comments page, so the
        /// list is fetched from the service each time. Conexion is not awaited, and it updates the
        /// view when its request finishes.
        /// </summary>
        protected override void OnAppearing()
        {
            controles.IsVisible = false;
            ActIndicador.IsVisible = true;
            nombre.Text = "Valor promedio de ''" + NombreCompetencia + "'' en diferentes evaluaciones por período";
            Conexion();
            base.OnAppearing();
        }
        /// <summary>
        /// Because IdModelo, IdResponsable, IdCompetencia and NombreCompetencia are static,
        /// building a second page replaces the values this page uses for its next reload.
        /// </summary>
        public ResponsablesFichaMisCompetenciasPeriodos(InfoNavegacion info)
        {
            InitializeComponent();
            IdModelo = info.IdModelo;
            IdResponsable = info.IdResponsable;
            IdCompetencia = info.IdCompetencia;
            NombreCompetencia = info.NombreObjeto;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            TipoObjeto = info.TipoObjeto;
            Administrador = info.Administrador;
        }
    }
}
