/*
 * Loads the comments recorded for each period of one competency for one responsible, year and
 * month from a web service, shows them in a Syncfusion list and filters that list as the user
 * types. The constructor copies the navigation ids and starts the asynchronous load. The load
 * picks a test or production server from stored preferences, posts the ids as form fields and
 * deserializes the reply. With no rows it shows a warning popup and leaves the page; otherwise it
 * fills the shared collection and swaps the loading indicator for the controls. A button opens a
 * popup listing the model's objects.
 */
using ZendaRa.Model;
using ZendaRa.ViewModel;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Net.Http.Headers;
using Newtonsoft.Json;
using ZendaRa.PopUps;

using Essentials = Xamarin.Essentials;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResponsablesFichaMisCompetenciasPeriodosComentarios : ContentPage
    {
        /// <summary>
        /// Static, so all instances of this page share it; each load replaces it with a new
        /// collection before filling it.
        /// </summary>
        public static ObservableCollection<ResponsablesFichaMisCompetenciasPeriodosComentariosViewModel> comentarios { get; set; }
        /// <summary>
        /// IdModelo, IdResponsable, IdCompetencia, Anno and Mes feed the request, while IdModelo,
        /// IdModeloSeleccionado, TipoObjeto and Administrador are handed to the ObjetosModelo
        /// popup.
        /// </summary>
        public string IdModelo, IdResponsable, IdCompetencia, Anno, Mes, IdModeloSeleccionado, TipoObjeto, Administrador, IdGrupo;
        /// <summary>
        /// Set by the text-changed handler and read by the filter predicate; it stays null until
        /// the user first types.
        /// </summary>
        SearchBar searchBar;

        public ResponsablesFichaMisCompetenciasPeriodosComentarios(InfoNavegacion info, string anno, string mes)
        {
            InitializeComponent();
            IdModelo = info.IdModelo;
            IdResponsable = info.IdResponsable;
            IdCompetencia = info.IdCompetencia;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            TipoObjeto = info.TipoObjeto;
            Administrador = info.Administrador;
            IdGrupo = info.IdGrupo;
            Anno = anno;
            Mes = mes;
            // Conexion is async void, so the constructor returns before any data arrives and the
            // page stays in its loading state meanwhile.
            Conexion();
        }

        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;
            // DataSource only exists once ItemsSource has been set after a successful load, so
            // typing before then installs no filter.
            if (listaComentarios.DataSource != null)
            {
                listaComentarios.DataSource.Filter = filtrarLista;
                listaComentarios.DataSource.RefreshFilter();
            }
        }

        private bool filtrarLista(object obj)
        {
            // An empty search text matches every row, because every string contains the empty
            // string; "Meta" matches a comment "meta cumplida" since both sides are lowercased.
            if (searchBar == null || searchBar.Text == null)
                return true;
            else if ((obj as ResponsablesFichaMisCompetenciasPeriodosComentariosViewModel).COMENTARIOS.ToLower().Contains(searchBar.Text.ToLower()))
                return true;
            else
                return false;
        }

        private async void Conexion()
        {
            try
            {
                comentarios = new ObservableCollection<ResponsablesFichaMisCompetenciasPeriodosComentariosViewModel>();
                HttpClient client = new HttpClient();

                // The ConexionPrueba flag defaults to false, which selects the production
                // preferences.
                bool conexionPrueba = Essentials.Preferences.Get("ConexionPrueba", false);
                string server = null;
                string directory = null;

                //VALIDACION DE ENTORNO PRUEBA Y PRODUCTIVO
                if (conexionPrueba)
                {
                    server = Essentials.Preferences.Get("Server2", null);
                    directory = Essentials.Preferences.Get("Directory2", null);
                }
                else
                {
                    // The stored connection-type value is placed directly in front of the server
                    // value to form the base address.
                    server = Essentials.Preferences.Get("TipoConexionApp", null) 
                        + Essentials.Preferences.Get("Server", null);

                    directory = Essentials.Preferences.Get("Directory", null);
                }

                // The address takes the form server/directory followed by the service path.
                var uri = server + "/" + directory + "/wswelretro/wswelretro.asmx/Obtiene_ComentariosXPeriodosCompetenciaResponsable_App";
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdResponsable", IdResponsable),
                    new KeyValuePair<string, string>("m_l_IDCompetencia", IdCompetencia),
                    new KeyValuePair<string, string>("m_l_Anno", Anno),
                    new KeyValuePair<string, string>("m_l_Mes", Mes),
                });
                var response = await client.PostAsync(uri, content);
                // A non-success status throws here and is handled by the catch block.
                response.EnsureSuccessStatusCode();
                var responseString = await response.Content.ReadAsStringAsync();
                ResponsablesFichaMisCompetenciasPeriodosComentariosModelRootObject modelos = JsonConvert.DeserializeObject<ResponsablesFichaMisCompetenciasPeriodosComentariosModelRootObject>(responseString);

                int cantidadFilas = modelos.data.Table.Count;
                // With zero rows the warning popup is shown and the page pops itself, returning
                // the user to the previous page.
                if (cantidadFilas.Equals(0))
                {
                    var notificacion = new MensajeNotificacion("W", "El período seleccionado no tiene comentarios asociados.");
                    await Navigation.PushPopupAsync(notificacion, true);
                    await Navigation.PopAsync();
                    return;
                }
                for (int i = 0; i < cantidadFilas; i++)
                {
                    // Each row copies four fields from the reply and gets a fixed white background
                    // and the same icon.
                    comentarios.Add(new ResponsablesFichaMisCompetenciasPeriodosComentariosViewModel()
                    {
                        PERIODO = modelos.data.Table[i].PERIODO,
                        G088_IDPERIODO = modelos.data.Table[i].G088_IDPERIODO,
                        G088_ANNO = modelos.data.Table[i].G088_ANNO,
                        COMENTARIOS = modelos.data.Table[i].COMENTARIOS,
                        ColorHexa = "#FFFFFF",
                        IconSource = "comentarios.png"
                    });

                }
                // Assigning ItemsSource is what creates the DataSource the search filter relies
                // on.
                listaComentarios.ItemsSource = comentarios;
                controles.IsVisible = true;
                ActIndicador.IsVisible = false;
            }
            catch (Exception)
            {
                // Network, status and deserialization failures all end here: the busy indicator is
                // hidden and a message is shown, while the list stays empty.
                BusyIndicator.IsVisible = false;
                Mensaje.Text = "No fue posible obtener los datos de la competencia";
            }
        }

        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.PushAsync(new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador), true);
        }
    }
}
