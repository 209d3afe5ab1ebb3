/*
 * A Xamarin.Forms page that shows one responsible person's tasks within a model, with an overall
 * task-compliance gauge, a role picker and a search bar. Each time the page appears it starts
 * three background loads (roles, compliance and tasks). Each load posts form-encoded ids to a web
 * service, deserializes the JSON and updates controls on the main thread. Tapping a task checks
 * whether its plan is proposed and opens a tabbed detail page. The tapped task and plan ids are
 * kept so the next reload scrolls back to that row. The search bar and role picker each assign the
 * list's single Filter delegate, so only the last one used is in effect.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.Tabs;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResponsablesFichaMisTareas : ContentPage
    {
        /// <summary>
        /// Static, so all instances of this page share it; ObtieneObjetos replaces it with a new
        /// collection on every load.
        /// </summary>
        public static ObservableCollection<ResponsablesMisTareasViewModel> tareas { get; set; }
        public double cumplimiento;
        /// <summary>
        /// Set when a task is tapped and read after the next reload to reselect that row; both must
        /// match, because the same task id can appear under more than one plan.
        /// </summary>
        public string idSeleccionado, idPlanSeleccionado;
        public string IdModelo, IdResponsable, IdModeloSeleccionado, TipoObjeto;
        public string Administrador;
        string IdGrupo;
        /// <summary>
        /// Static and rebuilt by ObtieneRoles on every load; it holds the full role rows, while the
        /// picker only gets their descriptions.
        /// </summary>
        public static ObservableCollection<RolesResponsableViewModel> roles {get; set; }
        /// <summary>
        /// Count of tasks past their end date and below 100% compliance; OnAppearing resets it and
        /// ObtieneObjetos increments it.
        /// </summary>
        public int TareasAtrasadas;
        /// <summary>
        /// Captured from the TextChanged sender so filtrarLista can read the current text; it stays
        /// null until the user first types.
        /// </summary>
        SearchBar searchBar;

        /// <summary>
        /// Copies the navigation ids from info for the web service calls and for later navigation.
        /// The group header template receives this page as a parent value.
        /// </summary>
        public ResponsablesFichaMisTareas(InfoNavegacion info)
        {
            InitializeComponent();
            listaTareas.ItemTemplate = CrearPlantillaTarea();
            listaTareas.GroupHeaderTemplate = new DataTemplate(new PlantillaEncabezadoGrupo { parentValues = new object[] { this } }.LoadDataTemplate);
            IdModelo = info.IdModelo;
            IdResponsable = info.IdResponsable;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            TipoObjeto = info.TipoObjeto;
            Administrador = info.Administrador;
            IdGrupo = info.IdGrupo;
        }
        /// <summary>
        /// TryGetValue leaves val at its default when the key is absent, so callers get null for a
        /// missing resource.
        /// </summary>
        private object GetResourceValue(string keyName)
        {
            App.Current.Resources.TryGetValue(keyName, out var val);
            return val;
        }

        private async void Handle_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Group header taps are ignored; only task rows navigate.
            if (e.ItemType != ItemType.GroupHeader)
            {
                ResponsablesMisTareasViewModel item = e.ItemData as ResponsablesMisTareasViewModel;
                idSeleccionado = item.IdTarea.ToString();
                idPlanSeleccionado = item.IDPlan.ToString();

                try
                {
                    bool TareaPadre;
                    // Only a TIPOTAREA of exactly "0" marks a non-parent task; any other value,
                    // including null, makes TareaPadre true.
                    if (Equals(item.TIPOTAREA, "0"))
                    {
                        TareaPadre = false;
                    }
                    else
                    {
                        TareaPadre = true;
                    } ;
                    // The list is disabled while the web check and navigation are awaited, so
                    // repeated taps cannot push several pages.
                    listaTareas.IsEnabled = false;

                    // If this call throws, the catch below shows a warning and re-enables the list
                    // without navigating.
                    var Propuesto = await ValidarPropuesto(item.IDPlan.ToString());

                    // NavStack records the current navigation depth. The remaining ids come from
                    // the tapped row and from this page's own navigation info.
                    InfoNavegacion info = new InfoNavegacion
                    {
                        NavStack = Navigation.NavigationStack.Count,
                        IdModelo = item.IDMODELO.ToString(),
                        TipoObjeto = "20",
                        IdReferencia = item.IdTarea.ToString(),
                        IdReferencia2 = item.IDPlan.ToString(),
                        IdRegistro = item.IdTarea.ToString(),
                        TareaPadre = TareaPadre,
                        Propuesto = Propuesto,
                        IdModeloSeleccionado = IdModeloSeleccionado,
                        TipoRelacion2 = "4",
                        NombreObjeto = item.Tarea,
                        Administrador = Administrador,
                        IdGrupo = IdGrupo,
                        AgregarBtnModelos = false,
                        FichaResponsables = true
                    };

                    await Navigation.PushAsync(new TabsDinamicos(info));

                    listaTareas.IsEnabled = true;
                    // Puts the page into its loading state before it reappears; OnAppearing
                    // reloads, and ObtieneObjetos hides the indicator again once data arrives.
                    ActIndicador.IsVisible = true;
                    controles.IsVisible = false;
                } catch (Exception ex)
                {
                    MensajeNotificacion m = new MensajeNotificacion("W", "No fue posible verificar si el plan seleccionado se encuentra dentro del flujo de aprobación. Intente nuevamente.");
                    await Navigation.PushPopupAsync(m);
                    listaTareas.IsEnabled = true;
                }
            }
        }

        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;

            // DataSource is checked first because the list may not have one before its ItemsSource
            // is set.
            if (listaTareas.DataSource != null)
            {
                listaTareas.DataSource.Filter = filtrarLista;
                listaTareas.DataSource.RefreshFilter();
            }
        }

        private bool filtrarLista(object obj)
        {
            // With no text, every row passes. An empty string also passes all rows, because
            // Contains("") is true.
            if (searchBar == null || searchBar.Text == null)
            {
                return true;
            }

            // Case-insensitive substring match on the task name; for example, "Revisar informe"
            // matches the search "REV".
            if ((((ResponsablesMisTareasViewModel)(obj)).Tarea).ToLower().Contains(searchBar.Text.ToLower()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Asks the service whether the plan is in a proposed state, sending the model id, the
        /// entity code "251" and the plan id. The reply goes through Convert.ToBoolean, so a value
        /// it cannot parse throws, and the tap handler turns that into its warning popup.
        /// </summary>
        async Task<bool> ValidarPropuesto(string idPlan)
        {
            string endpoint = "/wswelretro/wswelretro.asmx/ValidarPropuesto";

            var items = new[]
            {
                new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                new KeyValuePair<string, string>("v_Entidad", "251"),
                new KeyValuePair<string, string>("v_l_IdReferencia", idPlan),
            }.Select(i => WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value));

            // Each key and value is URL-encoded and the pairs are joined with "&" into a form
            // body.
            var content = new StringContent(String.Join("&", items), null, "application/x-www-form-urlencoded");

            VerificarDatos verificar = new VerificarDatos();
            var verifica = await verificar.VerificaDatosWS(endpoint, content, "Tareas - Permisos");

            return Convert.ToBoolean(verifica);
        }

        /// <summary>
        /// Loads the responsible person's task compliance and shows the first row's CUMP_TAREAS as
        /// text and on the gauge. An empty table shows a popup and leaves the gauge untouched.
        /// </summary>
        async Task ObtieneCumplimientos()
        {
            try
            {
                var dataContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdResponsable", IdResponsable)
                });


                string endpoint = "/wswelretro/wswelretro.asmx/Obtiene_CumplimientosResponsable_App";
                ConexionWebService conexion = new ConexionWebService();
                var result = await conexion.ObtieneDatos(endpoint, dataContent, "Cumplimiento");
                ResponsablesCumplimientosRootObject res = JsonConvert.DeserializeObject<ResponsablesCumplimientosRootObject>(result);

                if (Equals(res.data.Table1.Count, 0))
                {
                    MensajeNotificacion m = new MensajeNotificacion("W", "No hay datos de cumplimiento relacionados al responsable seleccionado.");
                    await Navigation.PushPopupAsync(m);
                    return;
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    cumplimiento = res.data.Table1[0].CUMP_TAREAS;
                    // Formatted with two decimals in the current culture; for example, 87.5 shows
                    // as "87.50%".
                    Cumplimiento.Text = cumplimiento.ToString("0.00") + "%";
                    objeto.Text = "Tareas";
                    BarPointer.Value = res.data.Table1[0].CUMP_TAREAS;
                    // Called only after cumplimiento is assigned, because ObtieneRangos reads that
                    // field to choose the gauge color.
                    ObtieneRangos();
                });
            } catch (Exception ce)
            {
                // Any failure, including a null data or table in the reply, hides the busy
                // indicator and shows a fixed message.
                Device.BeginInvokeOnMainThread(() =>
                {
                    BusyIndicator.IsVisible = false;
                    Mensaje.Text = "No fue posible obtener los datos de las tareas";
                });
            }
        }
        async Task ObtieneRoles()
        {
            List<string> listaRoles = new List<string>();
            listaRoles.Add("Todos");

            try
            {

                roles = new ObservableCollection<RolesResponsableViewModel>();

                var dataContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                });


                string endpoint = "/wswelretro/wswelretro.asmx/Obtiene_Roles_Responsables_App";
                ConexionWebService conexion = new ConexionWebService();
                var result = await conexion.ObtieneDatos(endpoint, dataContent, "Roles");
                RolesResponsableRootObject res = JsonConvert.DeserializeObject<RolesResponsableRootObject>(result);

                // i holds the row count and j is the index, so the loop visits each row once.
                for (int i = res.data.Table.Count, j = 0; j < i; j++)
                {
                    listaRoles.Add(res.data.Table[j].RRL_DESCRIPCION);

                    roles.Add(new RolesResponsableViewModel()
                    {
                        RRL_IDROL = res.data.Table[j].RRL_IDROL,
                        RRL_DESCRIPCION = res.data.Table[j].RRL_DESCRIPCION,
                        RRL_ANOTACIONES = res.data.Table[j].RRL_ANOTACIONES,
                    });

                }
            }
            catch { }

            Device.BeginInvokeOnMainThread(() =>
            {
                comboBox.ComboBoxSource = listaRoles;
            });
        }

        /// <summary>
        /// Loads the tasks, marks overdue ones, sorts them by name and binds them to the list. It
        /// then restores the previously tapped row, if any, and switches from the loading indicator
        /// to the controls.
        /// </summary>
        async Task ObtieneObjetos()
        {
            try
            {
                tareas = new ObservableCollection<ResponsablesMisTareasViewModel>();

                var dataContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdResponsable", IdResponsable)
                });


                string endpoint = "/wswelretro/wswelretro.asmx/Obtiene_EntidadesResponsable_App";
                ConexionWebService conexion = new ConexionWebService();
                var result = await conexion.ObtieneDatos(endpoint, dataContent, "Tareas");
                ResponsablesEntidadesModelRootObject res = JsonConvert.DeserializeObject<ResponsablesEntidadesModelRootObject>(result);

                if (res.data.Tareas.Count > 0)
                {
                    for (int i = res.data.Tareas.Count, j = 0; j < i; j++)
                    {
                        var Mostrar = "false";
                        // Default text color from the app resources; overdue rows replace it with
                        // red.
                        var ColorTexto = (Color)GetResourceValue("PrimaryTextColor");

                        DateTime fechaInicial = res.data.Tareas[j].FechaInicial;
                        DateTime fechaFinal = res.data.Tareas[j].FechaFinal;
                        DateTime fechaActual = DateTime.Now;
                        string Fechas = string.Format("{0:dd/MM/yyyy}", fechaInicial) + " - " + string.Format("{0:dd/MM/yyyy}", fechaFinal);

                        // Days elapsed since the end date, including fractions; it is positive
                        // only once the end date has passed. For example, an end date 2.5 days ago
                        // gives 2.5.
                        double Atraso = (fechaActual - fechaFinal).TotalDays;

                        // A task is overdue only if both conditions hold; a task 3 days past its
                        // end but at 100 compliance is not counted or highlighted.
                        if ((Atraso > 0) && (res.data.Tareas[j].Cumplimiento<100))
                        {
                            TareasAtrasadas = TareasAtrasadas + 1;

                            ColorTexto = Color.Red;
                            // The warning flag is stored as the string "true" or "false", not as a
                            // bool.
                            Mostrar = "true";
                        }

                        tareas.Add(new ResponsablesMisTareasViewModel()
                        {
                            IdentUnico = res.data.Tareas[j].IdentUnico,
                            FechaInicial = res.data.Tareas[j].FechaInicial,
                            FechaFinal = res.data.Tareas[j].FechaFinal,
                            Cumplimiento = res.data.Tareas[j].Cumplimiento,
                            PorcCumplimiento = res.data.Tareas[j].PorcCumplimiento,
                            PESO = res.data.Tareas[j].PESO,
                            IdTarea = res.data.Tareas[j].IDTarea,
                            Tarea = res.data.Tareas[j].Tarea,
                            IDPlan = res.data.Tareas[j].IDPlan,
                            PlanAccion = res.data.Tareas[j].PlanAccion,
                            COLOR = res.data.Tareas[j].COLOR,
                            TIPOTAREA = res.data.Tareas[j].TIPOTAREA,
                            IDMODELO = res.data.Tareas[j].IDMODELO,
                            MODELONAME = res.data.Tareas[j].MODELONAME,
                            PorcCumplimientoResp = res.data.Tareas[j].PorcCumplimientoResp,
                            CumplimientoResp = res.data.Tareas[j].CumplimientoResp,
                            IDROL = res.data.Tareas[j].IDROL,
                            ROL = res.data.Tareas[j].ROL,
                            IconSource = "tareas.png",
                            IconoGrupo = "Modelos.png",
                            IconoSubGrupo = "planes.png",
                            ColorHexa = res.data.Tareas[j].COLORHEXA,
                            Atraso = Atraso,
                            FechasComb = Fechas,
                            IconoAdvertencia = Mostrar,
                            ColorTextoAdvertencia = ColorTexto
                        });
                    }

                    // A name-ordered copy is bound to the list. The grouping and PlanAccion sort
                    // set in OnAppearing then arrange it on screen.
                    ObservableCollection<ResponsablesMisTareasViewModel> ObjOrdenados = new ObservableCollection<ResponsablesMisTareasViewModel>(tareas.OrderBy(i => i.Tarea));

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        listaTareas.ItemsSource = ObjOrdenados;

                        if (!string.IsNullOrEmpty(idSeleccionado))
                        {
                            foreach (var obj in ObjOrdenados)
                            {
                                if (Equals(obj.IdTarea.ToString(), idSeleccionado))
                                {
                                    if (Equals(obj.IDPlan.ToString(), idPlanSeleccionado))
                                    {
                                        // The index is taken from DisplayItems, which includes
                                        // group headers, so it matches the visual row to scroll
                                        // to.
                                        var displayIndex = listaTareas.DataSource.DisplayItems.IndexOf(obj);
                                        listaTareas.CurrentItem = obj;
                                        listaTareas.LayoutManager.ScrollToRowIndex(displayIndex, true);
                                    }
                                }
                            }
                        }

                        ActIndicador.IsVisible = false;
                        controles.IsVisible = true;
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Reached when the service returns zero tasks; the busy indicator is
                        // hidden and a message is shown instead.
                        BusyIndicator.IsVisible = false;
                        Mensaje.Text = "No hay tareas asociadas";
                    });
                }

            }
            catch (Exception e)
            {
                // The full exception text, not a friendly message, is written to Mensaje.
                Device.InvokeOnMainThreadAsync(() =>
                {
                    BusyIndicator.IsVisible = false;
                    Mensaje.Text = e.ToString();
                });
            }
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
        private void comboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (listaTareas.DataSource != null)
            {
                // Replaces any search-text filter; the two filters are not combined.
                listaTareas.DataSource.Filter = FiltrarTareas;
                listaTareas.DataSource.RefreshFilter();
            }
        }

        private bool FiltrarTareas(object obj)
        {
            if(comboBox.SelectedItem == null || Equals(comboBox.SelectedItem.ToString(), "Todos"))
            {
                return true;
            }

            // Case-sensitive substring test on the row's ROL text, so a row matches when the
            // selected role name appears anywhere within it.
            if ((((ResponsablesMisTareasViewModel)(obj)).ROL).Contains(comboBox.SelectedItem.ToString()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches the gauge color for the current cumplimiento from the range service. It passes
        /// IdModelo twice with "1", then sets the gauge color and value on the main thread.
        /// </summary>
        async void ObtieneRangos()
        {
            RangosConexion conexion = new RangosConexion();
            var result = await conexion.ObtieneRangos(IdModelo, "1", IdModelo, cumplimiento);

            Device.BeginInvokeOnMainThread(() =>
            {
                BarPointer.Color = result;
                BarPointer.Value = cumplimiento;
            });

        }
        /// <summary>
        /// Runs on each appearance. It resets the overdue count, shows the loading indicator and
        /// starts the three loads on thread-pool threads. The loads run concurrently and may finish
        /// after this method returns, each handling its own errors.
        /// </summary>
        protected override void OnAppearing()
        {
            TareasAtrasadas = 0;

            ActIndicador.IsVisible = true;
            controles.IsVisible = false;

            List<Task> taskList = new List<Task>
            {
                Task.Run(ObtieneRoles),
                Task.Run(ObtieneCumplimientos),
                Task.Run(ObtieneObjetos)
            };

            try
            {
                Task.WhenAll(taskList);
            }
            catch (Exception e)
            { }

            // Descriptors are cleared first so repeated appearances do not stack duplicates. Rows
            // are grouped by model name, with action-plan subgroups inside each.
            listaTareas.DataSource.GroupDescriptors.Clear();
            listaTareas.DataSource.GroupDescriptors.Add(new GroupDescriptor() { PropertyName = "MODELONAME" });
            listaTareas.DataSource.GroupDescriptors.Add(new GroupDescriptor() { PropertyName = "PlanAccion" });

            listaTareas.DataSource.SortDescriptors.Clear();
            // Sorts by action plan in ascending order, so the plan subgroups follow that order.
            listaTareas.DataSource.SortDescriptors.Add(new SortDescriptor() { PropertyName = "PlanAccion", Direction = ListSortDirection.Ascending });

            base.OnAppearing();
        }

        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            // Opens the model objects popup with animation, passing this page's model, object type
            // and administrator values.
            await PopupNavigation.PushAsync(new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador), true);
        }
    }
}
