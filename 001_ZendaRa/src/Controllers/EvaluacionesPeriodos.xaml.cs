/*
 * Shows the evaluation periods applied to one evaluation, lets the user add a period from the
 * model's open periods and opens the evaluation page for a chosen period. Each time the page
 * appears, two web-service loads run in parallel: one fills the shared periods catalog and the
 * combo box, the other fills the applied list shown in the grouped and sorted list view. Adding,
 * tapping, swiping and filtering all work on these two static collections, so adding a period
 * relies on both loads having finished. Navigation data comes in through the constructor and is
 * passed on unchanged to the pages this one opens.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using ZendaRa.Conexiones;
using ZendaRa.Helpers;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
	public partial class EvaluacionesPeriodos : ContentPage
	{
		public string IdModelo;
		public string IdReferencia;
		public string IdUsuario;
		public string IdModeloSeleccionado;
        public string IdSeleccionado;
		/// <summary>
		/// Static, so every instance of this page shares one catalog and one applied list;
		/// OnAppearing nulls and reloads both, and ObtienePeriodos and ObtienePeriodosAplicados
		/// replace them with new collections.
		/// </summary>
		public static ObservableCollection<EvaluacionesPeriodosEvaluacionViewModel> periodos { get; set; }
		public static ObservableCollection<EvaluacionesPeriodosDatosViewModel> periodosAplicados { get; set; }
        public string TipoObjeto;
        public string Administrador;
        public string NombreObjeto;
        public string IdResponsable;
        public string IdGrupo;
        /// <summary>
        /// Position in periodosAplicados of the last swiped row, set by
        /// listaEvaluaciones_SwipeEnded and read by EliminarPeriodo; it is 0 until the first swipe
        /// ends.
        /// </summary>
        int itemIndex;
        /// <summary>
        /// Set only the first time Borrar_BindingContextChanged runs, which then attaches the
        /// delete tap to that icon's parent; later calls find it non-null and do nothing.
        /// </summary>
        IconApp.IconView imagenBorrar;
        IconApp.IconView imagenEditar;
        /// <summary>
        /// Captured from the sender on each text change so filtrarLista, which only receives the
        /// item, can read the current query.
        /// </summary>
        SearchBar searchBar;

        #region Eventos Controles
        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.PushAsync(new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador));
        }

        private void listaEvaluaciones_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
        }

        private void listaEvaluaciones_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e) {
            EvaluacionesPeriodosDatosViewModel data = (e.ItemData as EvaluacionesPeriodosDatosViewModel);
            // Finds the swiped row's position by comparing it with each item; if no item matches,
            // FirstOrDefault gives null and IndexOf gives -1, which makes EliminarPeriodo skip the
            // delete.
            var index = periodosAplicados.IndexOf(periodosAplicados.FirstOrDefault(itemData => itemData == data));
            itemIndex = index;

        }

        async void EliminarPeriodo() {
            try
            {
                // Uses the index left by the last swipe, so the row removed is the one most
                // recently swiped.
                if (itemIndex >= 0)
                {
                    // Closed periods are refused before any confirmation: the swipe is reset and
                    // an error popup is shown.
                    if (object.Equals(periodosAplicados[itemIndex].ESTADO, "Cerrado"))
                    {
                        listaEvaluaciones.ResetSwipe(false);
                        MensajeNotificacion notificacion = new MensajeNotificacion("E", "No es posible eliminar un período en estado ''Cerrado''");
                        await Navigation.PushPopupAsync(notificacion);
                        return;
                    }
                    // The prompt names the period as period-year, for example "5-2023" for period
                    // 5 of 2023.
                    string mensaje = "¿Eliminar el período " + periodosAplicados[itemIndex].G087_IDPERIODO.ToString() + "-" + periodosAplicados[itemIndex].G087_ANNO.ToString() + "?";
                    string accion = await DisplayActionSheet(mensaje, "Cancelar", "Eliminar");
                    if (accion == "Eliminar")
                    {
                        // Removes the row only from the local observable collection, which updates
                        // the bound list view; no web-service call is made here.
                        periodosAplicados.RemoveAt(itemIndex);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        async void EditarPeriodo() {
            await DisplayAlert("Evento", "Editar", "ok");
        }

        private void Editar_BindingContextChanged(object sender, EventArgs e)
        {
            // The null check means the tap command and the icon are set up only once, on the first
            // icon whose binding context changes.
            if (imagenEditar == null)
            {
                imagenEditar = sender as IconApp.IconView;
                (imagenEditar.Parent as View).GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(EditarPeriodo)
                });

                imagenEditar.Source = "editar.png";
            }
        }

        private void Borrar_BindingContextChanged(object sender, EventArgs e)
        {
            if (imagenBorrar == null)
            {
                imagenBorrar = sender as IconApp.IconView;
                (imagenBorrar.Parent as View).GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(EliminarPeriodo)
                });

                imagenBorrar.Source = "borrar.png";
            }
        }

        private async void btnAgregar_Clicked(object sender, EventArgs e)
        {
            // Builds the lookup key as year-month from the two labels that the combo box fills,
            // for example "2023-5".
            var periodoCombo = anno.Text + "-" + mes.Text;
            bool noinsertar = false;
            foreach (var item in periodosAplicados)
            {
                // Rejects the selection if an applied period already has the same year-month key,
                // showing a warning and skipping the insert.
                if (object.Equals((item.G087_ANNO.ToString() + "-" + item.G087_IDPERIODO.ToString()), periodoCombo))
                {
                    MensajeNotificacion notificacion = new MensajeNotificacion("W", "El periodo a aplicar seleccionado ya existe");
                    await Navigation.PushPopupAsync(notificacion);
                    noinsertar = true;
                    break;
                }
            }

            if (!noinsertar)
            {
                // Looks up the selected year-month in the catalog loaded by ObtienePeriodos to
                // copy its dates, state and timestamp into the new row.
                foreach (var item in periodos)
                {
                    if (object.Equals((item.ANNO.ToString() + "-" + item.PERIODO.ToString()), periodoCombo))
                    {
                        periodosAplicados.Add(new EvaluacionesPeriodosDatosViewModel
                        {
                            PERUNION = item.ANNO.ToString() + item.PERIODO.ToString(),
                            G087_IDPERIODO = item.PERIODO,
                            G087_ANNO = item.ANNO,
                            G087_FECHAINICIO = item.FECHAINICIAL,
                            G087_FECHAFIN = item.FECHAFINAL,
                            G087_TIMESTAMP = item.DTIMESTAMP,
                            ESTADO = item.ESTADO,
                            ESTADOVAL = item.ESTADOVAL,
                            IconSource = "periodos.png",
                            ColorHexa = "#FFFFFF"
                            
                        });

                        // Opens the evaluation page for the new period as editable and marks it as
                        // new; the evaluator id goes in both IdReferencia2 and IdResponsable.
                        InfoNavegacion info = new InfoNavegacion {
                            IdModelo = IdModelo,
                            IdReferencia = IdReferencia,
                            TipoObjeto = "eva",
                            IdReferencia2 = IdResponsable,
                            IdModeloSeleccionado = IdModeloSeleccionado,
                            NombreObjeto = NombreObjeto,
                            Mes = item.PERIODO.ToString(),
                            Anno = item.ANNO.ToString(),
                            FechaInicial = item.FECHAINICIAL,
                            FechaFinal = item.FECHAFINAL,
                            TimeStamp = item.DTIMESTAMP,
                            PermiteEditar = true,
                            Administrador = Administrador,
                            IdGrupo = IdGrupo,
                            IdResponsable = IdResponsable,
                            PeriodoEvaluacionNuevo = true
                        };

                        await Navigation.PushAsync(new EvaluacionesEvaluadosEvaluacion(info));
                        // Runs after the pushed page is shown, so the spinner is what appears when
                        // the user comes back, until OnAppearing's reload finishes.
                        controles.IsVisible = false;
                        sfReintentar.IsVisible = false;
                        ActIndicador.IsVisible = true;
                    }
                    
                    // This sits inside the catalog loop, so it is posted once for each catalog
                    // item, whether or not that item matched; each post rebinds the applied list
                    // and shows it.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        listaEvaluaciones.ItemsSource = periodosAplicados;
                        listaEvaluaciones.IsVisible = true;
                        sfReintentar.IsVisible = false;
                        filterText.IsVisible = true;
                        SinPeriodos.IsVisible = false;
                        listaEvaluaciones.RefreshView();
                    });

                }

            }

        }

        private async void listaEvaluaciones_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Group headers (one per year) also raise ItemTapped and are ignored here.
            if (e.ItemType != ItemType.GroupHeader)
            {
                var periodoSeleccionado = e.ItemData as EvaluacionesPeriodosDatosViewModel;
                // Remembers the tapped period as year followed by period, such as "20235", so
                // ObtienePeriodosAplicados can reselect and scroll to it after the page reloads on
                // return.
                this.IdSeleccionado = periodoSeleccionado.G087_ANNO.ToString() + periodoSeleccionado.G087_IDPERIODO.ToString();
                bool permiteEditar = true;
                // A period whose state is "Cerrado" opens read-only; any other state opens
                // editable.
                if (object.Equals(periodoSeleccionado.ESTADO, "Cerrado"))
                {
                    permiteEditar = false;
                }
                InfoNavegacion info = new InfoNavegacion
                {
                    IdModelo = IdModelo,
                    IdReferencia = IdReferencia,
                    TipoObjeto = "eva",
                    IdReferencia2 = IdResponsable,
                    IdModeloSeleccionado = IdModeloSeleccionado,
                    NombreObjeto = NombreObjeto,
                    Mes = periodoSeleccionado.G087_IDPERIODO.ToString(),
                    Anno = periodoSeleccionado.G087_ANNO.ToString(),
                    FechaInicial = periodoSeleccionado.G087_FECHAINICIO,
                    FechaFinal = periodoSeleccionado.G087_FECHAFIN,
                    TimeStamp = periodoSeleccionado.G087_TIMESTAMP,
                    PermiteEditar = permiteEditar,
                    Administrador = Administrador,
                    IdGrupo = IdGrupo,
                    IdResponsable = IdResponsable,
                    PeriodoEvaluacionNuevo = false
                };

                await Navigation.PushAsync(new EvaluacionesEvaluadosEvaluacion(info));
                controles.IsVisible = false;
                ActIndicador.IsVisible = true;

            }
        }
        #endregion

        #region Filtrado
        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;

            // The filter is attached on every text change and RefreshFilter then runs filtrarLista
            // over each item.
            if (listaEvaluaciones.DataSource != null)
            {
                listaEvaluaciones.DataSource.Filter = filtrarLista;
                listaEvaluaciones.DataSource.RefreshFilter();
            }

        }

       // Método de filtrado
    private bool filtrarLista(object obj)
    {
        //si la busqueda esta vacía retornamos todo
        if (searchBar == null || searchBar.Text == null)
        {
            // With no search bar yet or no text, every item is kept.
            return true;
        }

        // filtramos en base a los datos que obtenemos de nuestra lista de items.
        var users = (obj as EvaluacionesPeriodosDatosViewModel);
        // An item is kept when the lowercased query appears in its period number, in its
        // lowercased state, or in its start or end date formatted with the given format string;
        // for example, the query "cerr" keeps every "Cerrado" row.
        if ((users.G087_IDPERIODO.ToString().Contains(searchBar.Text.ToLower()))
            || (users.ESTADO.ToLower().Contains(searchBar.Text.ToLower()))
            || (users.G087_FECHAINICIO.ToString("{0:dd/MM/yyyy}").Contains(searchBar.Text.ToLower()))
            || (users.G087_FECHAFIN.ToString("{0:dd/MM/yyyy}").Contains(searchBar.Text.ToLower())))
        {
            return true;
        }

        return false;
    }
        #endregion

        #region Consultas BD
        async Task ObtienePeriodosAplicados() {
            try
            {
                // A new collection is created on each call, so the list view must be rebound to it
                // below; the old collection stays bound until then.
                periodosAplicados = new ObservableCollection<EvaluacionesPeriodosDatosViewModel>();
                // Posts the model, evaluation and evaluator ids as form fields to the service and
                // reads back JSON whose data.Table holds one row per applied period.
                var url = "/wswelretro/wswelretro.asmx/EvalComp_Obtiene_PERIODOSDATOS_EVALUACION_App";
                var content = new FormUrlEncodedContent(new[]
                {

                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IDEvaluacion", IdReferencia),
                    new KeyValuePair<string, string>("v_l_IDEvaluador", IdResponsable)
                });
                var con = new ConexionWebService();
                var json = await con.ObtieneDatos(url, content, "Períodos aplicados");
                EvaluacionesPeriodosDatosModel.EvaluacionesPeriodosRoot res = JsonConvert.DeserializeObject<EvaluacionesPeriodosDatosModel.EvaluacionesPeriodosRoot>(json);
                if (res.data.Table.Count > 0)
                {
                    for (int i = 0; i < res.data.Table.Count; i++)
                    {
                        // Each row is copied into a view model with a fixed icon and white
                        // background colour.
                        periodosAplicados.Add(new EvaluacionesPeriodosDatosViewModel()
                        {
                            PERUNION = res.data.Table[i].PERUNION,
                            G087_IDPERIODO = res.data.Table[i].G087_IDPERIODO,
                            G087_ANNO = res.data.Table[i].G087_ANNO,
                            G087_FECHAINICIO = res.data.Table[i].G087_FECHAINICIO,
                            G087_FECHAFIN = res.data.Table[i].G087_FECHAFIN,
                            G087_TIMESTAMP = res.data.Table[i].G087_TIMESTAMP,
                            ESTADO = res.data.Table[i].ESTADO,
                            ESTADOVAL = res.data.Table[i].ESTADOVAL,
                            IconSource = "periodos.png",
                            ColorHexa = "#FFFFFF"
                        });
                    }

                    // This method runs on a worker thread from Task.Run, so all control updates
                    // are posted to the UI thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        listaEvaluaciones.ItemsSource = periodosAplicados;
                        listaEvaluaciones.IsVisible = true;
                        sfReintentar.IsVisible = false;
                        filterText.IsVisible = true;
                        SinPeriodos.IsVisible = false;
                        // Restores the row tapped before navigating away: it is made current and
                        // the list scrolls to its position among the displayed items, which
                        // include the year group headers.
                        if (!string.IsNullOrEmpty(IdSeleccionado))
                        {
                            foreach (var item in periodosAplicados)
                            {
                                if (object.Equals(item.G087_ANNO.ToString() + item.G087_IDPERIODO.ToString(), IdSeleccionado))
                                {
                                    var index = listaEvaluaciones.DataSource.DisplayItems.IndexOf(item);
                                    listaEvaluaciones.CurrentItem = item;
                                    listaEvaluaciones.LayoutManager.ScrollToRowIndex(index, true);
                                }
                            }
                        }
                    });
                }
                else
                {
                    // An empty result shows the no-periods label and the retry button and hides
                    // the list and search box.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        listaEvaluaciones.IsVisible = false;
                        sfReintentar.IsVisible = true;
                        filterText.IsVisible = false;
                        SinPeriodos.IsVisible = true;
                    });
                }
            }
            catch (Exception)
            {
                // Any failure, in the request, the deserialising or the mapping, gives the same
                // view as an empty result, so the user can retry.
                Device.BeginInvokeOnMainThread(() =>
                {
                    listaEvaluaciones.IsVisible = false;
                    sfReintentar.IsVisible = true;
                    filterText.IsVisible = false;
                    SinPeriodos.IsVisible = true;
                });
            }
            
           
        }

        async Task ObtienePeriodos() {
            // Holds the combo box labels in the same order as periodos, so a combo index is also a
            // catalog index for comboBox_SelectionChanged.
            List<string> listaPeriodos = new List<string>();
            try
            {
                periodos = new ObservableCollection<EvaluacionesPeriodosEvaluacionViewModel>();
                // Asks the service for the periods defined for the model; only the model id is
                // sent.
                var url = "/wswelretro/wswelretro.asmx/EvalComp_Obtiene_Periodos_Evaluacion_App";
                var content = new FormUrlEncodedContent(new[]
                {

                new KeyValuePair<string, string>("v_l_IdModelo", IdModelo)

            });
                var con = new ConexionWebService();
                string json = await con.ObtieneDatos(url, content, "Períodos");
                EvaluacionesPeriodosEvaluacionRoot res = JsonConvert.DeserializeObject<EvaluacionesPeriodosEvaluacionRoot>(json);
                if (res.data.Table.Count > 0)
                {
                    for (int i = 0; i < res.data.Table.Count; i++)
                    {
                        string cb1 = res.data.Table[i].NOMBRE;
                        string cb2 = res.data.Table[i].LLAVE;
                        // Each label reads as name followed by the key in brackets.
                        listaPeriodos.Add(cb1 + " (" + cb2 + ")");

                        periodos.Add(new EvaluacionesPeriodosEvaluacionViewModel()
                        {
                            PERIODO = res.data.Table[i].PERIODO,
                            ANNO = res.data.Table[i].ANNO,
                            NOMBRE = res.data.Table[i].NOMBRE,
                            ESTADO = res.data.Table[i].ESTADO,
                            ESTADOVAL = res.data.Table[i].ESTADOVAL,
                            FECHAINICIAL = res.data.Table[i].FECHAINICIAL,
                            FECHAFINAL = res.data.Table[i].FECHAFINAL,
                            FECHAAPERTURA = res.data.Table[i].FECHAAPERTURA,
                            FECHACIERRE = res.data.Table[i].FECHACIERRE,
                            DESCRIP = res.data.Table[i].DESCRIP,
                            DTIMESTAMP = res.data.Table[i].DTIMESTAMP,
                            TIENEEVAL = res.data.Table[i].TIENEEVAL,
                            LLAVE = res.data.Table[i].LLAVE
                        });
                    }
                    // The first period becomes the default: its label is the watermark and its
                    // month and year fill the labels that btnAgregar_Clicked reads.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        comboBox.Watermark = listaPeriodos[0];
                        mes.Text = res.data.Table[0].PERIODO.ToString();
                        anno.Text = res.data.Table[0].ANNO.ToString();
                        comboBox.ComboBoxSource = listaPeriodos;
                        // The add button is shown only when at least one period was returned.
                        btnAgregar.IsVisible = true;
                    });
                }
                else
                {
                    // With no periods, the month and year labels hold "No disponible", which no
                    // year-month key can match, and the add button is left as it is.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        comboBox.Watermark = "Sin períodos abiertos";
                        mes.Text = "No disponible";
                        anno.Text = "No disponible";
                    });
                }

            }
            catch (Exception)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    comboBox.Watermark = "No disponible";
                    mes.Text = "No disponible";
                    anno.Text = "No disponible";
                });
            }
        }

        private void comboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // Guards against the catalog not being loaded yet and against an index out of range,
            // including -1 when nothing is selected.
            if (periodos != null && periodos.Count > 0 && comboBox.SelectedIndex >= 0 && comboBox.SelectedIndex < periodos.Count)
            {
                int index = comboBox.SelectedIndex;
                // Copies the chosen period's month and year into the labels from which
                // btnAgregar_Clicked builds its year-month key.
                mes.Text = periodos[index].PERIODO.ToString();
                anno.Text = periodos[index].ANNO.ToString();
            }
        }

        #endregion

        #region Metodo Inicio - Fin
        protected override async void OnAppearing()
        {
            // Both shared collections are cleared before reloading, so handlers that run before
            // the loads finish see null.
            periodosAplicados = null;
            periodos = null;
            // Rows are grouped by year, and the groups are sorted by year in ascending order.
            listaEvaluaciones.DataSource.GroupDescriptors.Clear();
            listaEvaluaciones.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                PropertyName = "G087_ANNO"
            });

            listaEvaluaciones.DataSource.SortDescriptors.Clear();
            listaEvaluaciones.DataSource.SortDescriptors.Add(new SortDescriptor()
            {
                PropertyName = "G087_ANNO", Direction = Syncfusion.DataSource.ListSortDirection.Ascending
            });

            // Task.Run starts both loads on the thread pool at once; each posts its own control
            // updates to the UI thread.
            var t = Task.WhenAll(new List<Task>{
                                                   Task.Run(ObtienePeriodos),
                                                   Task.Run(ObtienePeriodosAplicados) });
            try
            {
                // Waits asynchronously until both loads finish, showing the spinner meanwhile.
                // The indicator is hidden and the controls shown only once both tasks
                // have ended, whether or not they failed.
                if (!t.IsCompleted)
                {
                    controles.IsVisible = false;
                    ActIndicador.IsVisible = true;
                    await t;
                }
                controles.IsVisible = true;
                ActIndicador.IsVisible = false;
            }
            catch (Exception ex)
            {
                // Shows the full exception text in an error popup.
                MensajeNotificacion notificacion = new MensajeNotificacion("E", "Error: " + ex);
                await Navigation.PushPopupAsync(notificacion);
            }
        }

        private void sfReintentar_Clicked(object sender, EventArgs e)
        {
            // Reloads only the applied periods, without waiting and without showing the spinner;
            // the catalog and combo box are left as they are.
            Task.Run(ObtienePeriodosAplicados);
        }

        public EvaluacionesPeriodos(InfoNavegacion info)
        {
            InitializeComponent();
            // Copies the navigation data into fields that the loads and the pages opened from here
            // use later.
            NombreObjeto = info.NombreObjeto;
            nombre.Text = NombreObjeto;
            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            IdReferencia = info.IdReferencia;
            TipoObjeto = info.TipoObjeto;
            Administrador = info.Administrador;
            IdResponsable = info.IdResponsable;
            IdGrupo = info.IdGrupo;

        }



        #endregion

    }
}
