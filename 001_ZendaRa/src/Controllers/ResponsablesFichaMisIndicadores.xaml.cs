/*
 * Shows the indicators assigned to one responsible person within a model, along with that person's
 * overall compliance, and lets the user filter and open them. OnAppearing copies the model,
 * responsible, group and administrator ids from the parent tab page. It then sets grouping by
 * model name and sorting by indicator name on the list, and starts RealizarConexiones, which runs
 * the roles, compliance and indicators loads in parallel against the web service. Each loader
 * deserializes JSON and hands its results to the controls on the main thread; the compliance value
 * then feeds ObtieneRangos for the gauge colour. Tapping an indicator opens a tabbed detail page
 * and remembers its id, so the next load of the list scrolls back to it.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.Tabs;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    public partial class ResponsablesFichaMisIndicadores : ContentPage
    {
        /// <summary>
        /// Id of the last tapped indicator, kept across reloads so ObtieneObjetos can select and
        /// scroll to the same row again.
        /// </summary>
        public String idSeleccionado;
        /// <summary>
        /// Compliance percentage written by ObtieneCumplimientos and read by ObtieneRangos, so it
        /// must be set before ObtieneRangos runs.
        /// </summary>
        double cumplimiento;
        /// <summary>
        /// Last search bar that raised TextChanged; filtrarLista reads its text, because the filter
        /// predicate receives only the item.
        /// </summary>
        SearchBar searchBar;
        public string IdModelo;
        public string IdResponsable;
        public string IdModeloSeleccionado;
        /// <summary>
        /// Count of indicators below 100 percent compliance, shown as the badge on the parent tabs;
        /// OnAppearing resets it to zero before the loads start.
        /// </summary>
        public int IndAtrasados;
        string IdGrupo;
        string Administrador;

        /// <summary>
        /// Static, so the collection is shared by every instance of this page; each indicators load
        /// replaces it with a new one.
        /// </summary>
        public static ObservableCollection<ResponsablesMisIndicadoresViewModel> ind { get; set; }
        /// <summary>
        /// Static role list, replaced on each roles load; the combo box itself is fed a separate
        /// list of descriptions.
        /// </summary>
        public static ObservableCollection<RolesResponsableViewModel> roles { get; set; }

        /// <summary>
        /// Looks the key up in the application resources; when the key is absent, TryGetValue
        /// leaves the out value at null, and null is returned.
        /// </summary>
        object GetResourceValue(string keyName)
        {
            Application.Current.Resources.TryGetValue(keyName, out var resourceValue);

            return resourceValue;
        }

        /// <summary>
        /// Opens the detail tabs for a tapped indicator; taps on group headers are ignored.
        /// </summary>
        async void Handle_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (e.ItemType != ItemType.GroupHeader)
            {
                ResponsablesMisIndicadoresViewModel objeto = (e.ItemData as ResponsablesMisIndicadoresViewModel);

                // Stored before navigating so the reload can find this indicator by id and scroll
                // to it.
                idSeleccionado = objeto.IDINDICADOR.ToString();

                // The model comes from the tapped row, not from IdModelo, because the list groups
                // indicators from several models; TipoObjeto "3" and the zeroed second reference
                // and record ids are fixed for indicators.
                InfoNavegacion infoNavegacion = new InfoNavegacion()
                {
                    IdModelo = objeto.IDMODELO.ToString(),
                    IdReferencia = idSeleccionado,
                    IdReferencia2 = "0",
                    TipoObjeto = "3",
                    TipoRelacion2 = "0",
                    IdRegistro = "0",
                    IdModeloSeleccionado = IdModeloSeleccionado,
                    Administrador = Administrador,
                    IdGrupo = IdGrupo,
                    FichaResponsables = true
                };

                await Navigation.PushAsync(new TabsDinamicos(infoNavegacion));
                // After the detail page is pushed, the list is hidden behind the activity
                // indicator, so stale data is not shown before the next load replaces it.
                ActIndicador.IsVisible = true;
                controles.IsVisible = false;
            }
        }

        /// <summary>
        /// Builds the form body by URL-encoding each key and value and joining the pairs with
        /// "&amp;", with operation fixed at "3". It returns whatever VerificaDatosWS yields for the
        /// model, group, object type and reference.
        /// </summary>
        async Task<string> VerificarPermisos(string idModelo, string tipoObjeto, string idReferencia)
        {
            var uri = "/wswelretro/wswelretro.asmx/Obtiene_Seguridad_Entidad_App";

            var formContent = new StringContent(string.Join("&", new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", idModelo),
                    new KeyValuePair<string,string>("v_l_IdGrupo", IdGrupo),
                    new KeyValuePair<string,string>("v_l_IdTipo", tipoObjeto),
                    new KeyValuePair<string,string>("v_l_IdReferencia", idReferencia),
                    new KeyValuePair<string,string>("v_l_Operacion", "3")
                }.Select(i => WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value))),
                Encoding.UTF8, "application/x-www-form-urlencoded");

            VerificarDatos verificarDatos = new VerificarDatos();
            return await verificarDatos.VerificaDatosWS(uri, formContent, "Verificación de Permisos");
        }

        async Task ObtieneRoles()
        {
            List<string> listaRoles = new List<string>();
            try
            {
                roles = new ObservableCollection<RolesResponsableViewModel>();

                var uri = "/wswelretro/wswelretro.asmx/Obtiene_Roles_Responsables_App";

                var formContentModelo = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo)
                });

                ConexionWebService conexionWebService = new ConexionWebService();
                RolesResponsableRootObject dataRoles = JsonConvert.DeserializeObject<RolesResponsableRootObject>(
                    await conexionWebService.ObtieneDatos(uri, formContentModelo, "Roles"));

                var numRoles = dataRoles.data.Table.Count;

                listaRoles.Add("Todos");
                for (var i = 0; i < numRoles; i++)
                {
                    listaRoles.Add(dataRoles.data.Table[i].RRL_DESCRIPCION);

                    roles.Add(new RolesResponsableViewModel()
                    {
                        RRL_IDROL = dataRoles.data.Table[i].RRL_IDROL,
                        RRL_DESCRIPCION = dataRoles.data.Table[i].RRL_DESCRIPCION,
                        RRL_ANOTACIONES = dataRoles.data.Table[i].RRL_ANOTACIONES
                    });
                }
                
                // The combo box is a UI control and this method runs on a pool thread, so the
                // assignment is marshalled to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    comboBox.ComboBoxSource = listaRoles;
                });
            }
            catch
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    listaRoles.Add("Todos");
                    comboBox.ComboBoxSource = listaRoles;
                });
            }
        }

        /// <summary>
        /// Asks RangosConexion for the colour matching the current cumplimiento in this model's
        /// ranges, then paints the gauge pointer with that colour and value.
        /// </summary>
        async Task ObtieneRangos()
        {
            RangosConexion rangosConexion = new RangosConexion();
            Color colorResponsable = await rangosConexion.ObtieneRangos(IdModelo, "1", IdModelo, cumplimiento);

            Device.BeginInvokeOnMainThread(() =>
            {
                BarPointer.Color = colorResponsable;
                BarPointer.Value = cumplimiento;
            });
        }
        /// <summary>
        /// Installs the name filter and re-applies it on every keystroke; assigning Filter replaces
        /// the predicate set by comboBox_SelectionChanged, so only the most recently set filter is
        /// in effect.
        /// </summary>
        void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;
            if (listaIndicadores.DataSource != null)
            {
                listaIndicadores.DataSource.Filter = new Predicate<object>(filtrarLista);
                listaIndicadores.DataSource.RefreshFilter();
            }
        }

        /// <summary>
        /// Case-insensitive substring match on NOMBRE. For example, the text "ven" keeps an item
        /// named "Ventas", and an empty text keeps every item, because every string contains "".
        /// </summary>
        bool filtrarLista(object obj)
        {
            //filtro de texto.
            if (searchBar == null || searchBar.Text == null)
            {
                return true;
            }
            else if ((obj as ResponsablesMisIndicadoresViewModel).NOMBRE.ToLower().Contains(searchBar.Text.ToLower()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Waits the given number of milliseconds, then runs the action on whatever context the
        /// await resumes on.
        /// </summary>
        public async Task DelayActionAsync(int delay, Action action)
        {
            await Task.Delay(delay);
            action.Invoke();
        }

        /// <summary>
        /// Fetches the responsible's compliance for the model and shows the first row's
        /// CUMP_INDICADORES as text and on the gauge.
        /// </summary>
        async Task ObtieneCumplimientos()
        {
            try
            {
                var uri = "/wswelretro/wswelretro.asmx/Obtiene_CumplimientosResponsable_App";

                var formContentModelo = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdResponsable", IdResponsable)
                });

                ConexionWebService conexionWebService = new ConexionWebService();
                string res = await conexionWebService.ObtieneDatos(uri, formContentModelo, "Cumplimiento");
                ResponsablesCumplimientosRootObject cumplimientos = JsonConvert.DeserializeObject<ResponsablesCumplimientosRootObject>(res);

                // With no compliance rows, a warning popup is shown and the labels and gauge keep
                // their previous values.
                if (object.Equals(cumplimientos.data.Table1.Count, 0))
                {
                    MensajeNotificacion mensajeNotificacion = new MensajeNotificacion(
                        "W", "No hay datos de cumplimiento relacionados al responsable seleccionado."
                    );
                    await Navigation.PushPopupAsync(mensajeNotificacion);
                    return;
                }
                
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Formatted with two decimals, so 87.5 is shown as "87.50%".
                    Cumplimiento.Text = cumplimientos.data.Table1[0].CUMP_INDICADORES.ToString("0.00") + "%";
                    // Must be assigned before ObtieneRangos is started on the next lines, since
                    // that method reads this field for both the colour lookup and the pointer
                    // value.
                    cumplimiento = cumplimientos.data.Table1[0].CUMP_INDICADORES;
                    objeto.Text = "Indicadores";
                    BarPointer.Value = cumplimientos.data.Table1[0].CUMP_INDICADORES;
                    ObtieneRangos();
                });
            }
            catch (Exception)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    PopupNavigation.PushAsync(new MensajeNotificacion("E", "No fue posible obtener el cumplimiento de los indicadores"));
                });
            }
        }

        /// <summary>
        /// Installs the role filter when the selection changes; like the text filter, it replaces
        /// whatever predicate was set before.
        /// </summary>
        private void comboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (listaIndicadores.DataSource != null)
            {
                listaIndicadores.DataSource.Filter = new Predicate<object>(FiltrarActividades);
                listaIndicadores.DataSource.RefreshFilter();
            }
        }

        bool FiltrarActividades(object obj)
        {
            if (comboBox.SelectedItem == null || object.Equals(comboBox.SelectedItem.ToString(), "Todos"))
            {
                return true;
            }
            else if ((obj as ResponsablesMisIndicadoresViewModel).ROL.Contains(comboBox.SelectedItem.ToString()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads the responsible's indicators, counts those behind target, and binds them to the
        /// list sorted by name.
        /// </summary>
        async Task ObtieneObjetos()
        {
            try
            {
                ind = new ObservableCollection<ResponsablesMisIndicadoresViewModel>();

                var uri = "/wswelretro/wswelretro.asmx/Obtiene_EntidadesResponsable_App";

                var formContentModelo = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdResponsable", IdResponsable)
                });

                ConexionWebService conexionWebService = new ConexionWebService();
                ResponsablesEntidadesModelRootObject entidad = JsonConvert.DeserializeObject<ResponsablesEntidadesModelRootObject>(await conexionWebService.ObtieneDatos(uri, formContentModelo, "Indicadores"));

                // An empty result does not throw, so the overall load still counts as successful;
                // the empty branch below only hides the busy indicator and shows a message.
                if(entidad.data.Indicadores.Count > 0)
                {
                    var cantidad = entidad.data.Indicadores.Count;
                    for (var i = 0; i < cantidad; i++)
                    {
                        // Anything under 100 counts as behind. For example, compliances of 100, 85
                        // and 40 add 2 to the badge count.
                        if(entidad.data.Indicadores[i].CUMPLIMIENTO < 100)
                        {
                            IndAtrasados++;
                        }

                        ind.Add(new ResponsablesMisIndicadoresViewModel()
                        {
                            IdentUnico = entidad.data.Indicadores[i].IdentUnico,
                            IDINDICADOR = entidad.data.Indicadores[i].IDINDICADOR,
                            IDENTIDAD = entidad.data.Indicadores[i].IDENTIDAD,
                            TIPO = entidad.data.Indicadores[i].TIPO,
                            NOMBRE = entidad.data.Indicadores[i].NOMBRE,
                            IDUSUARIO = entidad.data.Indicadores[i].IDUSUARIO,
                            DESCRIPCION = entidad.data.Indicadores[i].DESCRIPCION,
                            DTIMESTAMP = entidad.data.Indicadores[i].DTIMESTAMP,
                            PERIODO = entidad.data.Indicadores[i].PERIODO,
                            CUMPLIMIENTO = entidad.data.Indicadores[i].CUMPLIMIENTO,
                            PorcCumplimiento = entidad.data.Indicadores[i].PorcCumplimiento,
                            CUMPLIMIENTOVAL = entidad.data.Indicadores[i].CUMPLIMIENTOVAL,
                            VALORREAL = entidad.data.Indicadores[i].VALORREAL,
                            VALORMETA = entidad.data.Indicadores[i].VALORMETA,
                            COLOR = entidad.data.Indicadores[i].COLOR,
                            PESO = entidad.data.Indicadores[i].PESO,
                            UNIDADMED = entidad.data.Indicadores[i].UNIDADMED,
                            UND_NOMBRE = entidad.data.Indicadores[i].UND_NOMBRE,
                            IDMODELO = entidad.data.Indicadores[i].IDMODELO,
                            NOMB_RESPONSABLE = entidad.data.Indicadores[i].NOMB_RESPONSABLE,
                            MODELONAME = entidad.data.Indicadores[i].MODELONAME,
                            PorcCumplimientoResp = entidad.data.Indicadores[i].PorcCumplimientoResp,
                            CumplimientoResp = entidad.data.Indicadores[i].CumplimientoResp,
                            IDROL = entidad.data.Indicadores[i].IDROL,
                            ROL = entidad.data.Indicadores[i].ROL,
                            IconSource = "indicadores.png", IconoGrupo = "Modelos.png", IconoSubGrupo = "indicadores.png",
                            ColorHexa = entidad.data.Indicadores[i].COLORHEXA
                        });
                    }

                    // Binding and badge updates touch UI elements, so they run on the main thread
                    // after the collection is fully built.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                    //Actualizamos badge
                    (this.Parent as ResponsablesFichaTabs).ActualizarBadges("Ind", IndAtrasados);

                    // A sorted copy is bound rather than ind itself, so the list order does not
                    // depend on the order the service returned.
                    ObservableCollection<ResponsablesMisIndicadoresViewModel> indOrdenados =
                    new ObservableCollection<ResponsablesMisIndicadoresViewModel>(ind.OrderBy(i => i.NOMBRE));

                    listaIndicadores.ItemsSource = indOrdenados;

                    // Restores the selection after a reload: the index is looked up in
                    // DisplayItems, the list's own displayed sequence, and the row is then
                    // scrolled into view with animation.
                    if (!string.IsNullOrEmpty(idSeleccionado))
                    {
                        foreach (ResponsablesMisIndicadoresViewModel objeto in indOrdenados)
                        {
                            if (object.Equals(objeto.IDINDICADOR.ToString(), idSeleccionado))
                            {
                                int indice = listaIndicadores.DataSource.DisplayItems.IndexOf(objeto);
                                listaIndicadores.CurrentItem = objeto;
                                listaIndicadores.LayoutManager.ScrollToRowIndex(indice, true);
                            }
                        }
                    }
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        BusyIndicator.IsVisible = false;
                        Mensaje.Text = "No hay indicadores asociados";
                    });
                }
            }
            catch (Exception)
            {
                // Rethrown, so an indicators failure faults the combined task in
                // RealizarConexiones and shows the retry button.
                throw;
            }
        }

        protected override async void OnAppearing()
        {
            // The page expects to be hosted in ResponsablesFichaTabs; the ids are copied again on
            // every appearance.
            var parent = this.Parent as ResponsablesFichaTabs;
            IdModelo = parent.IdModelo;
            IdResponsable = parent.IdResponsable;
            IdModeloSeleccionado = parent.IdModeloSeleccionado;
            IndAtrasados = 0;
            Administrador = parent.Administrador;
            IdGrupo = parent.IdGrupo;

            // Cleared before adding, so repeated appearances do not stack duplicate grouping or
            // sorting descriptors.
            this.listaIndicadores.DataSource.GroupDescriptors.Clear();
            this.listaIndicadores.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                PropertyName = "MODELONAME",
            });
            this.listaIndicadores.DataSource.SortDescriptors.Clear();
            this.listaIndicadores.DataSource.SortDescriptors.Add(new SortDescriptor()
            {
                PropertyName = "NOMBRE",
                Direction = ListSortDirection.Ascending,
            });

            // Not awaited; the method runs up to its first await and then returns, so
            // base.OnAppearing is called while the loads are still in progress.
            RealizarConexiones();

            base.OnAppearing();
        }

        /// <summary>
        /// Retries all three loads with the ids already copied in OnAppearing.
        /// </summary>
        private void sfReintentar_Clicked(object sender, EventArgs e)
        {
            RealizarConexiones();
        }

        /// <summary>
        /// Puts the page into its loading state, runs all loads, and then shows either the content
        /// or an error with a retry button.
        /// </summary>
        private async void RealizarConexiones()
        {
            controles.IsVisible = false;
            BusyIndicator.IsBusy = true;
            sfReintentar.IsVisible = false;
            ActIndicador.IsVisible = true;

            // The three loads run on pool threads and are awaited without blocking the UI thread;
            // each loader marshals its own UI updates with BeginInvokeOnMainThread.
            Task carga = Task.WhenAll(new List<Task>()
            {
                Task.Run(ObtieneRoles),
                Task.Run(ObtieneCumplimientos),
                Task.Run(ObtieneObjetos),
            });

            try
            {
                // Awaiting rethrows a task failure; it is swallowed here and the outcome is read
                // from Status below instead.
                await carga;
            }
            catch (Exception)
            { }
            // The roles and compliance loaders catch their own exceptions, so their failed web
            // calls still end as RanToCompletion; the indicators loader lets its exceptions
            // escape, and the Faulted branch then shows the retry button.
            if (carga.Status == TaskStatus.RanToCompletion)
            {
                // Success shows the controls even if the roles or compliance calls failed
                // internally, since those loaders only report errors through popups or defaults.
                ActIndicador.IsVisible = false;
                controles.IsVisible = true;
            }
            else if (carga.Status == TaskStatus.Faulted)
            {
                // Stops the spinner, shows the error text and offers sfReintentar, whose handler
                // starts this method again.
                BusyIndicator.IsBusy = false;
                Mensaje.Text = "Ocurrió un problema al cargar los datos";
                sfReintentar.IsVisible = true;
            }
        }

        public ResponsablesFichaMisIndicadores()
        {
            // Builds the XAML-defined controls referenced by name throughout this class, such as
            // listaIndicadores, comboBox and BarPointer.
            InitializeComponent();
        }
    }
}
