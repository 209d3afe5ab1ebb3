/*
 * Shows one responsible person's activities within a model as a grouped list, with a compliance
 * gauge, a text filter and a role filter. When the page appears it copies its identifiers from the
 * parent tab container and starts three background loads: role names for the combo box, the
 * person's compliance percentage (which then colors the gauge through a range lookup), and the
 * activity list. Each load posts a URL-encoded form to a web service, deserializes the JSON reply
 * and updates controls on the main thread. Tapping an activity opens a tabbed detail page and
 * records its internal id, so the next load can select and scroll back to that row.
 */
using ZendaRa.Conexiones;
using ZendaRa.Controllers;
using ZendaRa.Model;
using ZendaRa.Tabs;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZendaRa.Controllers
{
    public partial class ResponsablesFichaMisActividades : ContentPage
    {
        /// <summary>
        /// Internal id of the last tapped activity; ObtieneObjetos compares each loaded item
        /// against it to restore the selection and scroll position.
        /// </summary>
        public string idSeleccionado;
        /// <summary>
        /// Compliance percentage set by ObtieneCumplimientos; ObtieneRangos then reads it to choose
        /// the gauge color and value.
        /// </summary>
        public double cumplimiento;
        /// <summary>
        /// This and the identifiers below are copied from the parent ResponsablesFichaTabs in
        /// OnAppearing and sent as form fields or navigation data.
        /// </summary>
        public string IdModelo;
        public string IdResponsable;
        public string IdModeloSeleccionado;
        public string IdGrupo;
        public string IdUsuario;
        public string Administrador;

        /// <summary>
        /// Number of overdue activities. OnAppearing resets it to zero, ObtieneObjetos adds one per
        /// overdue item, and the total is passed to the parent's badge.
        /// </summary>
        public int ActAtrasadas;
        /// <summary>
        /// Holds the last SearchBar that raised TextChanged, so FilterMethod can read its current
        /// text.
        /// </summary>
        SearchBar searchBar;
        /// <summary>
        /// Static, so it is shared by every instance of the page; ObtieneObjetos replaces it with a
        /// new collection on each load.
        /// </summary>
        public static ObservableCollection<ResponsablesMisActividadesViewModel> act { get; set; }
        /// <summary>
        /// Static role list, rebuilt by ObtieneRoles on each load.
        /// </summary>
        public static ObservableCollection<RolesResponsableViewModel> roles { get; set; }

        /// <summary>
        /// Looks up an application-wide resource by key; TryGetValue leaves value null when the key
        /// is absent.
        /// </summary>
        private object GetResourceValue(string keyName)
        {
            Application.Current.Resources.TryGetValue(keyName, out var value);
            return value;
        }

        /// <summary>
        /// Opens the detail tabs for a tapped activity. Taps on group headers are ignored.
        /// </summary>
        private async void Handle_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (e.ItemType != ItemType.GroupHeader)
            {
                var Actividad = e.ItemData as ResponsablesMisActividadesViewModel;
                // Recorded before navigating, so the reload when the page reappears can find this
                // item again.
                idSeleccionado = Actividad.IDInterno.ToString();
                // Carries the activity's ids and relation type to TabsDinamicos, plus the user,
                // group and model context of this page. Evaluacion passes the responsible's
                // compliance for that activity.
                InfoNavegacion infoNav = new InfoNavegacion()
                {
                    IdModelo = Actividad.IDMODELO.ToString(),
                    IdActividad = Actividad.IDActividad.ToString(),
                    IdInterno = Actividad.IDInterno.ToString(),
                    IdReferencia = Actividad.IDReferencia.ToString(),
                    TFormas = Actividad.TipoRelacion.ToString(),
                    TipoObjeto = "186",
                    IdReferencia2 = "0",
                    TipoRelacion2 = "0",
                    IdModeloSeleccionado = IdModeloSeleccionado,
                    AgregarBtnModelos = false,
                    NombreObjeto = Actividad.Actividad,
                    IdGrupo = IdGrupo,
                    IdUsuario = IdUsuario,
                    Administrador = Administrador,
                    Evaluacion = Actividad.PorcCumplimientoResp

                };
                await Navigation.PushAsync(new TabsDinamicos(infoNav));
                // Shows the loading indicator and hides the controls while the detail page is
                // open. When the page reappears, ObtieneObjetos reverses this after the list is
                // rebuilt.
                ActIndicador.IsVisible = true;
                controles.IsVisible = false;
            }
        }

        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stores the sender because FilterMethod is called by the data source without access
            // to the event.
            searchBar = sender as SearchBar;
            // DataSource is null until the list has a source, so typing before the data loads does
            // nothing.
            if (listaActividades.DataSource != null)
            {
                // Assigning Filter replaces any predicate already set, including the role filter
                // from comboBox_SelectionChanged, so only the most recently used control filters
                // the list.
                this.listaActividades.DataSource.Filter = FilterMethod;
                this.listaActividades.DataSource.RefreshFilter();
            }
        }

        /// <summary>
        /// Case-insensitive substring match on the activity name. For example, the text "rev" keeps
        /// an activity named "Revisión mensual". Null text keeps every item, and empty text does
        /// too, because Contains("") is true.
        /// </summary>
        private bool FilterMethod(object obj)
        {
            if (searchBar == null || searchBar.Text == null)
            {
                return true;
            }

            if ((obj as ResponsablesMisActividadesViewModel).Actividad.ToLower().Contains(searchBar.Text.ToLower()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private async Task ObtieneRoles()
        {
            var listaRoles = new List<string>();
            listaRoles.Add("Todos");
            try
            {
                roles = new ObservableCollection<RolesResponsableViewModel>();
                var url = "/wswelretro/wswelretro.asmx/Obtiene_Roles_Responsables_App";
                var datos = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo)
                });
                ConexionWebService conexionWS = new ConexionWebService();
                var respuesta = await conexionWS.ObtieneDatos(url, datos, "Roles");
                var res = JsonConvert.DeserializeObject<RolesResponsableRootObject>(respuesta);
                // Each row of the reply adds its description to the combo list and a full role
                // object to roles.
                var tamaño = res.data.Table.Count;
                for (int i = 0; i < tamaño; i++)
                {
                    listaRoles.Add(res.data.Table[i].RRL_DESCRIPCION);
                    roles.Add(new RolesResponsableViewModel()
                    {
                        RRL_IDROL = res.data.Table[i].RRL_IDROL,
                        RRL_DESCRIPCION = res.data.Table[i].RRL_DESCRIPCION,
                        RRL_ANOTACIONES = res.data.Table[i].RRL_ANOTACIONES

                    });
                }
            }
            catch (Exception)
            {

            }
            Device.BeginInvokeOnMainThread(() =>
            {
                comboBox.ComboBoxSource = listaRoles;
            });

        }

        /// <summary>
        /// Asks RangosConexion for the color of the range that contains cumplimiento, then applies
        /// that color and the value to the gauge pointer.
        /// </summary>
        private async Task ObtieneRangos()
        {
            var Rangos = new RangosConexion();
            var color = await Rangos.ObtieneRangos(IdModelo, "1", IdModelo, cumplimiento);

            Device.BeginInvokeOnMainThread(() =>
            {
                BarPointer.Color = color;
                BarPointer.Value = cumplimiento;
            });
        }
        /// <summary>
        /// Loads the responsible's overall activity compliance and shows it as text and on the
        /// gauge.
        /// </summary>
        private async Task ObtieneCumplimientos()
        {
            
            try
            {
                var url = "/wswelretro/wswelretro.asmx/Obtiene_CumplimientosResponsable_App";
                var datos = new FormUrlEncodedContent(new[]
                         {
                        new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                        new KeyValuePair<string, string>("v_l_IdResponsable", IdResponsable)
                    });
                ConexionWebService conexionWS = new ConexionWebService();
                var cons = await conexionWS.ObtieneDatos(url, datos, "Cumplimiento");
                var res = JsonConvert.DeserializeObject<ResponsablesCumplimientosRootObject>(cons);
                // An empty Table1 shows a warning popup and returns, leaving the gauge and text
                // unchanged.
                if (Equals(res.data.Table1.Count, 0))
                {
                    var notificacion = new PopUps.MensajeNotificacion("W", "No hay datos de cumplimiento relacionados al responsable seleccionado.");
                    await Navigation.PushPopupAsync(notificacion);
                    return;
                }

                Device.BeginInvokeOnMainThread(() =>
                {

                    // Only the first row of Table1 is used.
                    cumplimiento = res.data.Table1[0].CUMP_ACTIVIDADES;
                    // Formats with two decimals; for example, 87.5 is shown as "87.50%".
                    Cumplimiento.Text = $"{cumplimiento.ToString("0.00")}%";
                    objeto.Text = $"Actividades";
                    BarPointer.Value = res.data.Table1[0].CUMP_ACTIVIDADES;
                    // Called after cumplimiento is set in this same block, so the range lookup
                    // uses the new value.
                    ObtieneRangos();
                });

            }
            catch (Exception)
            {
                // On any failure, hides the busy indicator and shows an error message in its
                // place.
                Device.BeginInvokeOnMainThread(() =>
                {
                    BusyIndicator.IsVisible = false;
                    Mensaje.Text = "No fue posible obtener los datos de las actividades";
                });
            }
        }
        /// <summary>
        /// Downloads the responsible's activities, marks the overdue ones, fills the list and
        /// updates the parent's overdue badge.
        /// </summary>
        private async Task ObtieneObjetos()
        {

            try
            {
                act = new ObservableCollection<ResponsablesMisActividadesViewModel>();
                var url = "/wswelretro/wswelretro.asmx/Obtiene_EntidadesResponsable_App";
                var datos = new FormUrlEncodedContent(new[]
                 {
                        new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                        new KeyValuePair<string, string>("v_l_IdResponsable", IdResponsable)
                    });
                ConexionWebService conexionWS = new ConexionWebService();
                var entidadesConex = await conexionWS.ObtieneDatos(url, datos, "Actividades");
                var data = JsonConvert.DeserializeObject<ResponsablesEntidadesModelRootObject>(entidadesConex);
                // When no activities are returned, control skips to the "No hay actividades
                // asociadas" message below.
                if (data.data.Actividades.Count > 0)
                {
                    var tamaño = data.data.Actividades.Count;
                    for (int i = 0; i < tamaño; i++)
                    {


                        // Defaults for an activity that is not overdue: no warning icon and the
                        // theme's primary text color.
                        string iconoAdv = "false";
                        Color advColor = (Color)GetResourceValue("PrimaryTextColor");

                        string icon = "Modelos";
                        string icon2 = "reportetrabajo";
                        DateTime fechaInicial = data.data.Actividades[i].FechaInicial;
                        DateTime fechaFinal = data.data.Actividades[i].FechaFinal;
                        DateTime fechaActual = DateTime.Now;
                        // Combined date range in the form "dd/MM/yyyy - dd/MM/yyyy".
                        string fechaComb = $"{String.Format("{0:dd/MM/yyyy}", fechaInicial)} - {String.Format("{0:dd/MM/yyyy}", fechaFinal)}";
                        // Positive when the end date is in the past. For example, an end date 2.5
                        // days ago gives 2.5; at 99% compliance the activity is marked overdue in
                        // red, while at 100% it is not.
                        Double atr = (fechaActual - fechaFinal).TotalDays;
                        if (atr > 0 && data.data.Actividades[i].Cumplimiento < 100)
                        {
                            advColor = Color.Red;
                            iconoAdv = "true";
                            ActAtrasadas = ActAtrasadas + 1;
                        }
                        // Activities whose entity is "Agenda" get a different subgroup icon; all
                        // others keep "reportetrabajo".
                        if (Equals(data.data.Actividades[i].NombEntidad, "Agenda"))
                        {
                            icon2 = "agendatrabajo";
                        }
                        act.Add(new ResponsablesMisActividadesViewModel()
                        {
                            IdentUnico = data.data.Actividades[i].IdentUnico,
                            FechaInicial = data.data.Actividades[i].FechaInicial,
                            FechaFinal = data.data.Actividades[i].FechaFinal,
                            Cumplimiento = data.data.Actividades[i].Cumplimiento,
                            PorcCumplimiento = data.data.Actividades[i].PorcCumplimiento,
                            PESO = data.data.Actividades[i].PESO,
                            Actividad = data.data.Actividades[i].Actividad,
                            IDActividad = data.data.Actividades[i].IDActividad,
                            IDInterno = data.data.Actividades[i].IDInterno,
                            IDReferencia = data.data.Actividades[i].IDReferencia,
                            COLOR = data.data.Actividades[i].COLOR,
                            NombReferencia = data.data.Actividades[i].NombReferencia,
                            NombEntidad = data.data.Actividades[i].NombEntidad,
                            TipoRelacion = data.data.Actividades[i].TipoRelacion,
                            ID_RESPONSABLE = data.data.Actividades[i].ID_RESPONSABLE,
                            NAMERESP = data.data.Actividades[i].NAMERESP,
                            IDMODELO = data.data.Actividades[i].IDMODELO,
                            MODELONAME = data.data.Actividades[i].MODELONAME,
                            PorcCumplimientoResp = data.data.Actividades[i].PorcCumplimientoResp,
                            CumplimientoResp = data.data.Actividades[i].CumplimientoResp,
                            IDROL = data.data.Actividades[i].IDROL,
                            ROL = data.data.Actividades[i].ROL,
                            IconSource = "actividades.png",
                            IconoGrupo = icon,
                            IconoSubGrupo = icon2,
                            ColorHexa = data.data.Actividades[i].COLORHEXA,
                            Atraso = atr,
                            FechasComb = fechaComb,
                            IconoAdvertencia = iconoAdv,
                            ColorTextoAdvertencia = advColor

                        });
                    }
                    (this.Parent as ResponsablesFichaTabs).ActualizarBadges("Act", ActAtrasadas);

                    // Sorted by activity name into a new collection. OnAppearing also adds a
                    // SortDescriptor on NombReferencia to the list's data source.
                    var ObjOrdenados = new ObservableCollection<ResponsablesMisActividadesViewModel>(act.OrderBy(i => i.Actividad));
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        listaActividades.ItemsSource = ObjOrdenados;
                        // Restores the row tapped before navigating away by selecting it and
                        // scrolling to its index among the displayed items.
                        if (string.IsNullOrEmpty(idSeleccionado) == false)
                        {
                            foreach (var item in ObjOrdenados)
                            {
                                if (Equals(item.IDInterno.ToString(), idSeleccionado))
                                {
                                    int itemIndex = this.listaActividades.DataSource.DisplayItems.IndexOf(item);
                                    this.listaActividades.CurrentItem = item;
                                    this.listaActividades.LayoutManager.ScrollToRowIndex(itemIndex, true);
                                }
                            }
                        }

                        // Reveals the list and hides the loading indicator that OnAppearing or
                        // Handle_ItemTapped turned on.
                        controles.IsVisible = true;
                        ActIndicador.IsVisible = false;
                    });
                    // Returns so that the empty-list message below is not shown.
                    return;

                }

                await Device.InvokeOnMainThreadAsync(() =>
               {
                   BusyIndicator.IsVisible = false;
                   Mensaje.Text = "No hay actividades asociadas";

               });

            }
            catch (Exception)
            {
                // Any exception during download or parsing ends here with a generic retry message.
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    BusyIndicator.IsVisible = false;
                    Mensaje.Text = "Ocurrió un problema, por favor intente de nuevo.";

                });
            }
        }
        /// <summary>
        /// Waits the given number of milliseconds, then runs the action on whatever context the
        /// continuation resumes on.
        /// </summary>
        public async Task DelayActionAsync(int delay, Action action)
        {
            await Task.Delay(delay);
            action.Invoke();
        }



        /// <summary>
        /// Applies the role filter when the combo selection changes. Like the text filter, this
        /// replaces any predicate already set.
        /// </summary>
        private void comboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (listaActividades.DataSource != null)
            {
                this.listaActividades.DataSource.Filter = FilterMethodRol;
                this.listaActividades.DataSource.RefreshFilter();
            }
        }

        private bool FilterMethodRol(object obj)
        {

            if (comboBox.SelectedItem == null || Equals(comboBox.SelectedItem.ToString(), "Todos"))
            {
                return true;
            }

            if ((obj as ResponsablesMisActividadesViewModel).ROL.Contains(comboBox.SelectedItem.ToString()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Runs each time the page is shown, including on return from the detail tabs, so every
        /// appearance reloads all of the data.
        /// </summary>
        protected async override void OnAppearing()
        {
            ActIndicador.IsVisible = true;
            controles.IsVisible = false;
            // Reset here because ObtieneObjetos only adds to the counter; without the reset the
            // badge would grow on each appearance.
            ActAtrasadas = 0;
            // This cast requires the page's Parent to be ResponsablesFichaTabs. Any other parent
            // makes fichaTabs null, and the next line throws.
            var fichaTabs = (this.Parent as ResponsablesFichaTabs);
            IdModelo = fichaTabs.IdModelo;
            IdResponsable = fichaTabs.IdResponsable;
            IdModeloSeleccionado = fichaTabs.IdModeloSeleccionado;
            IdUsuario = fichaTabs.IdUsuario;
            IdGrupo = fichaTabs.IdGrupo;
            Administrador = fichaTabs.Administrador;

            // The three loads run on thread-pool threads and use BeginInvokeOnMainThread or
            // InvokeOnMainThreadAsync for any control changes.
            var tasks = new List<Task>();
            tasks.Add(Task.Run(ObtieneRoles));
            tasks.Add(Task.Run(ObtieneCumplimientos));
            tasks.Add(Task.Run(ObtieneObjetos));
            try
            {
                Task.WhenAll(tasks);
            }
            catch (Exception ex)
            {
                var notificacion = new PopUps.MensajeNotificacion("E", $"Error: {ex}");
                await Navigation.PushPopupAsync(notificacion);

            }
            // Cleared first so that repeated appearances do not stack duplicate descriptors. Items
            // are grouped by model name, then by reference name within each model.
            listaActividades.DataSource.GroupDescriptors.Clear();
            listaActividades.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                PropertyName = "MODELONAME"
            });
            listaActividades.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                PropertyName = "NombReferencia"
            });
            listaActividades.DataSource.SortDescriptors.Clear();
            listaActividades.DataSource.SortDescriptors.Add(new SortDescriptor()
            {
                PropertyName = "NombReferencia",
                Direction = Syncfusion.DataSource.ListSortDirection.Ascending

            });

            base.OnAppearing();
        }
        /// <summary>
        /// Builds the XAML controls. Data loading waits until OnAppearing, when the parent tab
        /// container is available.
        /// </summary>
        public ResponsablesFichaMisActividades()
        {
            InitializeComponent();
        }


    }
}
