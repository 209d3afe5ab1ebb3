/*
 * Loads the pending activities, tasks and indicators of one responsible person for one model from
 * a web service, then shows them in a Syncfusion list inside a popup. The constructor stores the
 * ids and starts ObtieneObjetos without awaiting it. ObtieneObjetos rebuilds the static pendientes
 * collection, binds it to the list and turns off the shimmer, or closes the popup with a notice
 * when nothing is pending. OnAppearing sets the grouping by model and object kind and the name
 * sort. Typing in the search bar installs filtrarLista as the list filter. Tapping an item
 * replaces the main page with a tab page for that item and closes every popup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.Tabs;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResumenPendientes : PopupPage
    {
        /// <summary>
        /// Set once by the constructor. IdModelo and IdResponsable form the web service request.
        /// Together with Administrador and IdGrupo they are copied into the navigation info when an
        /// item is tapped.
        /// </summary>
        private string IdModelo;
        private string IdResponsable;
        private string NombreModelo;
        private string Administrador;
        private string IdGrupo;
        /// <summary>
        /// Holds the IdReferencia of the last tapped item as text. It is sent as both IdReferencia
        /// and IdRegistro.
        /// </summary>
        public string idSeleccionado;
        /// <summary>
        /// Remembered from the last TextChanged so filtrarLista can read the current text. It stays
        /// null until the user types, and until then every item passes the filter.
        /// </summary>
        private SearchBar searchBar;
        /// <summary>
        /// Read-only access to the list declared in XAML. Every method here reaches the list
        /// through this property.
        /// </summary>
        public SfListView Lista
        {
            get { return lista_Objetos; }

        }
        /// <summary>
        /// Static, so the collection is shared by every instance of the popup. Each call to
        /// ObtieneObjetos replaces it with a new, empty collection before filling it.
        /// </summary>
        public static ObservableCollection<ResumenPendientesViewModel> pendientes { get; set; }
        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }
        /// <summary>
        /// Pops every popup on the stack, not just this one. It is async void and swallows
        /// exceptions, so callers cannot await it and a failed close goes unnoticed.
        /// </summary>
        public async void CloseAllPopup()
        {
            try
            {
                // Clears all the popup pages in the navigation stack
                await PopupNavigation.Instance.PopAllAsync();
            }
            catch (System.Exception ex)
            {
            }
        }
        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;
            // Before the list has a data source there is nothing to filter, so the keystroke is
            // ignored. Afterwards the filter is reassigned and re-evaluated on every change of
            // text.
            if (Lista.DataSource != null)
            {
                Lista.DataSource.Filter = filtrarLista;
                Lista.DataSource.RefreshFilter();

            }
        }
        /// <summary>
        /// Case-insensitive substring match on NombreObjeto. For example, typing "PLAN" keeps an
        /// item named "Revisar plan". Empty text matches everything, because any string contains
        /// the empty string.
        /// </summary>
        bool filtrarLista(object obj)
        {
            if (searchBar == null || searchBar.Text == null)
                return true;
            if ((obj as ResumenPendientesViewModel).NombreObjeto.ToLower().Contains(searchBar.Text.ToLower()))
            {
                return true;
            }
            return false;
        }

        private async void ObtieneObjetos()
        {
            try
            {
                pendientes = new ObservableCollection<ResumenPendientesViewModel>();


                // Posted as a form-encoded body with the two fields below. The response text is
                // deserialized as ResponsablesEntidadesModelRootObject.
                string Url = "/wswelretro/wswelretro.asmx/Obtiene_EntidadesResponsable_App";


                HttpContent content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdResponsable", IdResponsable)

                });

                ConexionWebService ConexionWebService = new ConexionWebService();

                var content2 = await ConexionWebService.ObtieneDatos(Url, content, "Objetos del Modelo");

                var ModelObj =
                    JsonConvert.DeserializeObject<ResponsablesEntidadesModelRootObject>(content2);

                // Each of the three lists must be present in the response; a missing one throws
                // and ends up in the catch below, which stops the shimmer and shows an error.
                int ObjAc = ModelObj.data.Actividades.Count;
                int ObjTar = ModelObj.data.Tareas.Count;
                int ObjInd = ModelObj.data.Indicadores.Count;

                // Counts pending items across all three lists. Only this total decides whether the
                // list is shown or the popup closes.
                int TotalPendientes = 0;

                if (ObjAc > 0)
                {                  
                    int cont = 0;
                    for (int i = 0; i < ObjAc; i++)
                    {
                        DateTime fi = ModelObj.data.Actividades[i].FechaInicial;
                        DateTime ff = ModelObj.data.Actividades[i].FechaFinal;
                        // Positive once the current time has passed FechaFinal. For example, an
                        // activity that ended 10 days ago gives about 10, and with Cumplimiento 80
                        // it is listed. An end date later today gives a negative value, so the
                        // item is skipped.
                        var days = (DateTime.Now - ff).TotalDays;
                        // Start and end dates are shown as day/month/year joined by " - ". Only
                        // activities and tasks get this field.
                        string fechas = string.Format("{0:dd/MM/yyyy}", fi) + " - " + string.Format("{0:dd/MM/yyyy}", ff);
                        if (days > 0 && ModelObj.data.Actividades[i].Cumplimiento < 100)
                        {
                            cont++;
                            TotalPendientes++;
                            // Only activity rows carry IdInterno, IdActividad, TFormas from
                            // TipoRelacion, and Evaluacion. Evaluacion is CumplimientoResp with
                            // two decimals plus "%", so 87.5 becomes "87.50%". The fixed
                            // TipoObjeto codes are passed unchanged into the navigation info.
                            pendientes.Add(new ResumenPendientesViewModel
                            {
                                IdModelo = ModelObj.data.Actividades[i].IDMODELO.ToString(),
                                IdentUnico = ModelObj.data.Actividades[i].IdentUnico,
                                IdInterno = ModelObj.data.Actividades[i].IDInterno,
                                IdActividad = ModelObj.data.Actividades[i].IDActividad,
                                IdReferencia = ModelObj.data.Actividades[i].IDReferencia,
                                NombreObjeto = ModelObj.data.Actividades[i].Actividad,
                                Cumplimiento = ModelObj.data.Actividades[i].Cumplimiento,
                                PorcCumplimiento = ModelObj.data.Actividades[i].PorcCumplimiento,
                                Evaluacion = ModelObj.data.Actividades[i].CumplimientoResp.ToString("0.00") + "%",
                                IdGrupo = IdGrupo,
                                COLOR = ModelObj.data.Actividades[i].COLOR,
                                IconSource = "actividades.png",
                                IconoGrupo = "Modelos.png",
                                IconoSubGrupo = "actividades.png",
                                ColorHexa = ModelObj.data.Actividades[i].COLORHEXA,
                                NombreModelo = ModelObj.data.Actividades[i].MODELONAME,
                                TipoObjeto = "186",
                                TipoObjeto2 = "0",
                                TFormas = ModelObj.data.Actividades[i].TipoRelacion.ToString(),
                                FechasComb = fechas,
                                NombreTipoObjeto = "Actividades"
                            });
                      
                        }
                    }  
                    
                }

                if (ObjTar > 0)
                {
                    int cont = 0;
                    for (int i = 0; i < ObjTar; i++)
                    {
                        DateTime fi = ModelObj.data.Tareas[i].FechaInicial;
                        DateTime ff = ModelObj.data.Tareas[i].FechaFinal;
                        var days = (DateTime.Now - ff).TotalDays;
                        string fechas = string.Format("{0:dd/MM/yyyy}", fi) + " - " + string.Format("{0:dd/MM/yyyy}", ff);
                        if (days > 0 && ModelObj.data.Tareas[i].Cumplimiento < 100)
                        {

                            bool tareaPadre;

                            // object.Equals compares both type and value. Only a string "0" makes
                            // the task a non-parent; any other value, including null or a
                            // non-string zero, marks it as a parent.
                            if (object.Equals(ModelObj.data.Tareas[i].TIPOTAREA, "0"))
                            {                                                             
                                tareaPadre = false;                                                        
                            }
                            else
                            {
                                tareaPadre = true;
                            }

                            cont++;
                            TotalPendientes++;
                            // Tasks put IDPlan in IdReferencia2 and leave IdActividad, IdInterno,
                            // Evaluacion and TFormas at their defaults.
                            pendientes.Add(new ResumenPendientesViewModel
                            {
                                IdModelo = ModelObj.data.Tareas[i].IDMODELO.ToString(),
                                IdentUnico = ModelObj.data.Tareas[i].IdentUnico,
                                IdReferencia = ModelObj.data.Tareas[i].IDTarea,
                                IdReferencia2 = ModelObj.data.Tareas[i].IDPlan,
                                NombreObjeto = ModelObj.data.Tareas[i].Tarea,
                                Cumplimiento = ModelObj.data.Tareas[i].Cumplimiento,
                                PorcCumplimiento = ModelObj.data.Tareas[i].PorcCumplimiento,
                                TareaPadre = tareaPadre,
                                IdGrupo = IdGrupo,
                                COLOR = ModelObj.data.Tareas[i].COLOR,
                                IconSource = "tareas.png",
                                IconoGrupo = "Modelos.png",
                                IconoSubGrupo = "tareas.png",
                                ColorHexa = ModelObj.data.Tareas[i].COLORHEXA,
                                NombreModelo = ModelObj.data.Tareas[i].MODELONAME,
                                TipoObjeto = "20",
                                TipoObjeto2 = "4",
                                FechasComb = fechas,
                                NombreTipoObjeto = "Tareas"
                            });                     

                        }
                    }
                }

                if (ObjInd > 0)
                {
                    int cont = 0;
                    for (int i = 0; i < ObjInd; i++)
                    {
                        // Indicators have no date check. They count as pending only when
                        // CUMPLIMIENTO is below 100.
                        if (ModelObj.data.Indicadores[i].CUMPLIMIENTO < 100)
                        {
                            cont++;
                            TotalPendientes++;
                            pendientes.Add(new ResumenPendientesViewModel
                            {
                                IdModelo = ModelObj.data.Indicadores[i].IDMODELO.ToString(),
                                IdentUnico = ModelObj.data.Indicadores[i].IdentUnico,
                                IdReferencia = ModelObj.data.Indicadores[i].IDINDICADOR,
                                NombreObjeto = ModelObj.data.Indicadores[i].NOMBRE,
                                Cumplimiento = ModelObj.data.Indicadores[i].CUMPLIMIENTO,
                                PorcCumplimiento = ModelObj.data.Indicadores[i].PorcCumplimiento,
                                COLOR = ModelObj.data.Indicadores[i].COLOR,
                                IconSource = "indicadores.png",
                                IconoGrupo = "Modelos.png",
                                IconoSubGrupo = "indicadores.png",
                                ColorHexa = ModelObj.data.Indicadores[i].COLORHEXA,
                                NombreModelo = ModelObj.data.Indicadores[i].MODELONAME,
                                TipoObjeto = "3",
                                TipoObjeto2 = "0",
                                NombreTipoObjeto = "Indicadores"
                            }); 
                    
                        }
                    }
                }

                // With at least one pending item, the collection becomes the list source and the
                // loading shimmer stops.
                if (TotalPendientes > 0)
                {

                    Lista.ItemsSource = pendientes;
                    shimmer.IsActive = false;

                }
                else
                {
                    // PopAsync removes the topmost popup, which is this one while nothing else has
                    // been pushed over it. The notice is pushed afterwards so it is not the page
                    // being popped.
                    await PopupNavigation.Instance.PopAsync();
                    var successNotification =
                    new MensajeNotificacion("S", "No tiene pendientes para este modelo.");
                    await PopupNavigation.Instance.PushAsync(successNotification);
                }


            }
            catch (Exception ex)
            {
                // Any failure lands here, such as a failed request, a deserialization error or a
                // missing list. The shimmer change and the error popup are run on the main thread.
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    shimmer.IsActive = false;
                    await PopupNavigation.Instance.PushAsync(new MensajeNotificacion("E", "No se pudieron obtener los pendientes."));
                });
            }
        }

        private void lista_Objetos_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Group headers are also tappable in SfListView. They carry no
            // ResumenPendientesViewModel and are ignored.
            if (e.ItemType != ItemType.GroupHeader)
            {
                ResumenPendientesViewModel itemModelo = e.ItemData as ResumenPendientesViewModel;
                idSeleccionado = itemModelo.IdReferencia.ToString();

                // Merges item fields with this popup's ids into one object for TabsDinamicos.
                // FichaResponsables is always true from this screen. Fields not set for a kind of
                // item, such as IdActividad on tasks, pass through as their default values.
                InfoNavegacion Info = new InfoNavegacion
                {
                    IdModelo = itemModelo.IdModelo,
                    IdReferencia = idSeleccionado,
                    IdReferencia2 = itemModelo.IdReferencia2.ToString(),
                    IdActividad = itemModelo.IdActividad.ToString(),
                    IdInterno = itemModelo.IdInterno.ToString(),
                    TipoObjeto = itemModelo.TipoObjeto,
                    TipoRelacion2 = itemModelo.TipoObjeto2,
                    IdRegistro = idSeleccionado,
                    TareaPadre = itemModelo.TareaPadre,
                    IdModeloSeleccionado = IdModelo,
                    Administrador = Administrador,
                    IdGrupo = IdGrupo,
                    IdResponsable = IdResponsable,
                    NombreObjeto = itemModelo.NombreObjeto,
                    TFormas = itemModelo.TFormas,
                    Evaluacion = itemModelo.Evaluacion,
                    FichaResponsables = true,

                };

                // Replaces the whole main page rather than pushing onto the current navigation.
                // CloseAllPopup then runs afterwards so no popup stays on top of the new page.
                Application.Current.MainPage = new MenuPage
                {
                    Detail = new NavigationPage(
                        new TabsDinamicos(Info)
                    )
                };

                CloseAllPopup();
            }
        }

        /// <summary>
        /// Descriptors are cleared first so that appearing again does not stack duplicates. Items
        /// are grouped first by model name, then by object kind, and sorted by name in ascending
        /// order within each group.
        /// </summary>
        protected override void OnAppearing()
        {
            Lista.DataSource.GroupDescriptors.Clear();
            Lista.DataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor()
            {
                PropertyName = "NombreModelo",

            });

            Lista.DataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor()
            {
                PropertyName = "NombreTipoObjeto"
            });

            Lista.DataSource.SortDescriptors.Clear();
            Lista.DataSource.SortDescriptors.Add(new Syncfusion.DataSource.SortDescriptor()
            {
                PropertyName = "NombreObjeto",
                Direction = Syncfusion.DataSource.ListSortDirection.Ascending
            });
            base.OnAppearing();
        }

        /// <summary>
        /// InitializeComponent must run first so the list and the shimmer exist. The fields must be
        /// set before ObtieneObjetos, because its request reads IdModelo and IdResponsable.
        /// </summary>
        public ResumenPendientes(string nombreModelo, string idModelo, string idResponsable, string administrador, string idGrupo)
        {
            InitializeComponent();
            NombreModelo = nombreModelo;
            IdModelo = idModelo;
            IdResponsable = idResponsable;
            Administrador = administrador;
            IdGrupo = idGrupo;
            // Not awaited. The constructor returns while the request is still in flight, and the
            // results arrive later through the continuation inside ObtieneObjetos.
            ObtieneObjetos();
        }

        private void comboBoxTipoObjeto_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
        }
    }
}
