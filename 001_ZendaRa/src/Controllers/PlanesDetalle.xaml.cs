/*
 * Shows one action plan and its task tree. When the page appears, OnAppearing copies identifiers
 * from the parent TabsDinamicos and calls Conexion. Conexion posts them to a web service for the
 * plan header, then calls ObtieneTareas, which fetches every task and splits them into root tasks
 * (TareaPadre) and child tasks (TareaHijas). The tree view shows the roots, and
 * ExecuteOnDemandLoading builds each node's children from TareaHijas through GetSubMenu, either
 * eagerly for all levels or when a node is tapped. Tapping or holding a task opens a new
 * TabsDinamicos page, and the id kept in idSeleccionado highlights that task again after the
 * reload that follows.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.Tabs;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.TreeView.Engine;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TreeView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanesDetalle : ContentPage
    {
        /// <summary>
        /// Root-level tasks bound to the tree; after ObtieneTareas this is the same collection
        /// object as TareaPadre, and the text filter searches it.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> ImageNodeInfo { get; set; }
        public ObservableCollection<ItemsArbolSync> TareaPadre;
        /// <summary>
        /// Every non-root task from the last load, kept flat; GetSubMenu picks a node's children
        /// from it by Padre.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> TareaHijas;
        /// <summary>
        /// The tree's node collection captured right after the roots are bound; the text filter
        /// walks it to reach already-populated descendants.
        /// </summary>
        TreeViewNodeCollection Nodes;
        List<ItemsArbolSync> FilteredSource;
        /// <summary>
        /// Static, so every instance of this page shares it, and each Conexion run replaces it.
        /// </summary>
        public static ObservableCollection<PlanesViewModel> detallePlan { get; set; }
        public static string nombrePlan { get; set; }
        /// <summary>
        /// Read from the CargarNiveles preference; when false, every level of the tree is loaded
        /// eagerly, and when true, children are built only when a node is tapped.
        /// </summary>
        public bool cargarNiveles;
        public decimal cumpPlan;
        /// <summary>
        /// Timestamp of the first plan from the last load; an empty value means nothing has been
        /// loaded yet, so no change warning is shown.
        /// </summary>
        public string TimeStamp;
        public string TipoObjeto;
        public string IdReferencia;
        public string IdReferencia2;
        public string TipoRelacion2;
        public string IdRegistro;
        public string IdModelo;
        public bool Propuesto;
        /// <summary>
        /// Id of the task last tapped or held; after the tree reloads it is matched by BuscarEnNodo
        /// to highlight and scroll to that task.
        /// </summary>
        public string idSeleccionado;
        public string Administrador;
        public string IdGrupo;
        public string IdModeloSeleccionado;

        private void TreeView_QueryNodeSize(object sender, QueryNodeSizeEventArgs e)
        {
            // Measures the node's content so each row takes the height it needs; Handled tells the
            // tree to use this height.
            e.Height = e.GetActualNodeHeight();
            e.Handled = true;
        }


        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            var inputText = e.NewTextValue;
            // An empty filter restores the full root list and runs the loader on each root again,
            // so their children are rebuilt.
            if (string.IsNullOrEmpty(inputText))
            {
                treeView.ItemsSource = ImageNodeInfo;

                foreach (var node in treeView.Nodes)
                {
                    this.ExecuteOnDemandLoading(node);
                }
            }
            else
            {
                // Case-insensitive substring match against root names only, e.g. "rev" matches
                // "Revisión".
                FilteredSource = ImageNodeInfo.Where(x => x.ItemName.ToLower().Contains(e.NewTextValue.ToLower())).ToList();
                // When no root matches, the search goes down through the children already
                // populated under each root in Nodes and collects the matching descendants into
                // the same list.
                if (FilteredSource.Count == 0)
                {
                    foreach (var node in Nodes)
                    {
                        SearchIndNode(node, inputText, sender);
                    }
                }

                // Matching descendants then appear as top-level nodes, and the loop below builds
                // their children from TareaHijas.
                treeView.ItemsSource = FilteredSource;

                foreach (TreeViewNode node in treeView.Nodes)
                {
                    this.ExecuteOnDemandLoading(node);
                }
            }

        }

        private void SearchIndNode(TreeViewNode node, string inputText, object sender)
        {
            if (node.ChildNodes.Count < 0) return;
            foreach (var node2 in node.ChildNodes)
            {
                // Same lower-cased substring test as the root filter; a match is added and its
                // subtree is still searched.
                if ((node2.Content as ItemsArbolSync).ItemName.ToLower().Contains(inputText.ToLower()))
                {
                    FilteredSource.Add(node2.Content as ItemsArbolSync);
                }
                if (node2.ChildNodes != null) SearchIndNode(node2, inputText, sender);//<---- DRILL FOR MORE CHILD
            }
        }

        /// <summary>
        /// Depth-first walk over all loaded nodes; Buscar runs on every node, so earlier matches
        /// are cleared as the walk goes on.
        /// </summary>
        void BuscarEnNodo(TreeViewNodeCollection nodes, string inputText)
        {
            foreach (var node in nodes)
            {
                Buscar(inputText, node);
                if (node.HasChildNodes)
                {
                    BuscarEnNodo(node.ChildNodes, inputText);
                }
            }
        }

        void Buscar(string text, TreeViewNode treeViewNode)
        {
            if (string.IsNullOrEmpty(text))
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
            }
            else
            {
                // Exact id match, not a substring; the matching node becomes the current item and
                // is scrolled into view, and every other visited node has its MatchingSearch flag
                // cleared.
                if ((treeViewNode.Content as ItemsArbolSync).Id.Equals(text))
                {
                    (treeViewNode.Content as ItemsArbolSync).MatchingSearch = true;
                    var currentItem = treeViewNode.Content;
                    treeView.CurrentItem = currentItem;
                    treeView.BringIntoView(currentItem);
                    return;
                }

                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
            }
        }

        /// <summary>
        /// True only when the bound item reports HasChildNodes.
        /// </summary>
        private bool CanExecuteOnDemandLoading(object sender)
        {
            if (((sender as TreeViewNode).Content as ItemsArbolSync).HasChildNodes == true)
                return true;
            else
                return false;
        }

        private void ExecuteOnDemandLoading(object obj)
        {
            TreeViewNode node = obj as TreeViewNode;

            //Si el Nodo cargado ya posée nodos hijos
            if (node.ChildNodes.Count > 0)
            {
                node.IsExpanded = true;
                return;
            }

            //Show expander animation on demand loading.
            node.ShowExpanderAnimation = true;

            ItemsArbolSync arbolInfo = node.Content as ItemsArbolSync;
            // The rest runs on the UI thread after a 100 ms delay, while the expander animation is
            // showing.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(100);

                // Each call creates new ItemsArbolSync copies from TareaHijas, so repeated loads
                // never share item objects with the flat list.
                var subNodes = GetSubMenu(arbolInfo.Id);

                node.PopulateChildNodes(subNodes);

                // In eager mode each new child is loaded in turn, which walks the whole tree depth
                // first; after every population the whole tree is searched for idSeleccionado, so
                // the task is found once its branch has been built.
                if (cargarNiveles == false)
                {
                    foreach (TreeViewNode node2 in node.ChildNodes)
                    {
                        this.ExecuteOnDemandLoading(node2);
                    }

                    if (idSeleccionado != null)
                        BuscarEnNodo(treeView.Nodes, idSeleccionado);
                }
                //Expand childnodes if contains.
                if (subNodes.Count() > 0)
                {
                    node.IsExpanded = true;
                }

                node.ShowExpanderAnimation = false;

                // Runs after each node load, replacing the loading indicator with the task view.
                ActIndicadorTareas.IsVisible = false;
                TareasView.IsVisible = true;
            });
        }

        /// <summary>
        /// Linear scan of TareaHijas by parent id; e.g. with children whose Padre values are "5",
        /// "5" and "7", GetSubMenu("5") returns two items, and an unknown id returns an empty
        /// collection.
        /// </summary>
        public IEnumerable<ItemsArbolSync> GetSubMenu(string iD)
        {
            var SubImageNodeInfo = new ObservableCollection<ItemsArbolSync>();

            for (var i = 0; i < TareaHijas.Count; i++)
            {
                if (object.Equals(TareaHijas[i].Padre, iD))
                {
                    SubImageNodeInfo.Add(new ItemsArbolSync
                    {
                        Modelo = TareaHijas[i].Modelo,
                        Id = TareaHijas[i].Id,
                        Padre = TareaHijas[i].Padre,
                        IdPlan = TareaHijas[i].IdPlan,
                        ItemName = TareaHijas[i].ItemName,
                        ImageIcon = TareaHijas[i].ImageIcon,
                        Cumplimiento = TareaHijas[i].Cumplimiento,
                        ColorHexa = TareaHijas[i].ColorHexa,
                        CountTareasHijas = TareaHijas[i].CountTareasHijas,
                        FechasTarea = TareaHijas[i].FechasTarea
                    });
                }
            }

            return SubImageNodeInfo;
        }

        private async void TreeView_ItemTapped(object sender, Syncfusion.XForms.TreeView.ItemTappedEventArgs e)
        {
            var arbolInfo = e.Node.Content as ItemsArbolSync;

            // A task counts as a leaf when its child count is "0" or blank; leaves open a detail
            // page, and other tasks expand in place.
            if (object.Equals(arbolInfo.CountTareasHijas, "0") || String.IsNullOrWhiteSpace(arbolInfo.CountTareasHijas))
            {
                idSeleccionado = arbolInfo.Id;
                var Navegar = new InfoNavegacion
                {
                    NavStack = Navigation.NavigationStack.Count,
                    IdModelo = IdModelo,
                    TipoObjeto = "20",
                    IdReferencia = arbolInfo.Id,
                    IdReferencia2 = arbolInfo.IdPlan.ToString(),
                    IdModeloSeleccionado = IdModeloSeleccionado,
                    IdRegistro = arbolInfo.Id,
                    TareaPadre = false,
                    Propuesto = Propuesto,
                    AgregarBtnModelos = false,
                    TipoRelacion2 = "4",
                    Administrador = Administrador,
                    IdGrupo = IdGrupo
                };

                // The detail page receives this task's id as reference and record, its plan id,
                // the current model and group, and fixed TipoObjeto "20" and TipoRelacion2 "4".
                await Navigation.PushAsync(new TabsDinamicos(Navegar));

                // The page is left in its loading state, because OnAppearing reloads everything
                // when the user returns.
                ActIndicadorTareas.IsVisible = true;
                TareasView.IsVisible = false;
            }

            else
            {
                this.ExecuteOnDemandLoading(e.Node);
            }
        }

        /// <summary>
        /// A long press opens the detail page for any task, leaf or not; TareaPadre tells that page
        /// whether the task has children.
        /// </summary>
        private async void Handle_ItemHolding(object sender, ItemHoldingEventArgs e)
        {
            var arbolInfo = e.Node.Content as ItemsArbolSync;
            bool tareasHijas;

            if (object.Equals(arbolInfo.CountTareasHijas, "0") || String.IsNullOrWhiteSpace(arbolInfo.CountTareasHijas))
            {
                tareasHijas = false;
            }
            else
            {
                tareasHijas = true;
            }
            idSeleccionado = arbolInfo.Id;
            var Navegar = new InfoNavegacion
            {
                NavStack = Navigation.NavigationStack.Count,
                IdModelo = IdModelo,
                TipoObjeto = "20",
                IdReferencia = arbolInfo.Id,
                IdReferencia2 = arbolInfo.IdPlan.ToString(),
                IdRegistro = arbolInfo.Id,
                TareaPadre = tareasHijas,
                Propuesto = Propuesto,
                IdModeloSeleccionado = IdModeloSeleccionado,
                AgregarBtnModelos = false,
                TipoRelacion2 = "4",
                Administrador = Administrador,
                IdGrupo = IdGrupo
            };

            await Navigation.PushAsync(new TabsDinamicos(Navegar));

            ActIndicadorTareas.IsVisible = true;
            TareasView.IsVisible = false;
        }

        /// <summary>
        /// Resets the header area to its busy state and reruns the full load, tasks included.
        /// </summary>
        void btnReintentar_Clicked(System.Object sender, System.EventArgs e)
        {
            ActIndicador.IsVisible = true;
            BusyIndicator.IsVisible = true;
            BusyIndicator.IsBusy = true;
            searchBar.IsVisible = false;
            treeView.IsVisible = false;
            btnReintentar.IsVisible = false;
            Mensaje.IsVisible = false;
            Conexion();
        }

        /// <summary>
        /// Retrying tasks also reruns Conexion, so the plan header is fetched again before the
        /// tasks.
        /// </summary>
        void btnReintentarTareas_Clicked(System.Object sender, System.EventArgs e)
        {
            BusyIndicatorTareas.IsVisible = true;
            BusyIndicatorTareas.IsBusy = true;
            btnReintentarTareas.IsVisible = false;
            MensajeTareas.IsVisible = false;
            Conexion();
        }


        /// <summary>
        /// Async void, so callers do not wait for it and its failures never reach them; every
        /// failure is handled by its own catch.
        /// </summary>
        private async void Conexion()
        {
            try
            {
                var subURL = "/wswelretro/wswelretro.asmx/Obtiene_Planes_App";

                // The request is form-encoded; v_l_Tipo is always sent as "0", and the other
                // values come from the navigation context.
                var keyValues = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("v_l_IdModelo",IdModelo),
                    new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                    new KeyValuePair<string, string>("v_l_Tipo","0"),
                    new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                    new KeyValuePair<string, string>("v_l_Administrador", Administrador)
                };

                var content = new FormUrlEncodedContent(keyValues);
                var conexion = new ConexionWebService();
                var json = await conexion.ObtieneDatos(subURL, content, "Plan de Acción");

                var res = JsonConvert.DeserializeObject<PlanesRootObject>(json);

                detallePlan = new ObservableCollection<PlanesViewModel>();

                int cantPlanes = res.data.Planes.Count;

                // Only the first plan's timestamp is compared; if it differs from the one kept
                // from the previous load, the user is told that another user changed the data.
                if (!string.IsNullOrEmpty(TimeStamp) && !object.Equals(TimeStamp, res.data.Planes[0].Timestamp))
                {
                    var noti = new MensajeNotificacion("W", "Los datos fueron modificados por otro usuario, por lo que fueron actualizados.");
                    await Navigation.PushPopupAsync(noti);
                }

                TimeStamp = res.data.Planes[0].Timestamp;

                for (var i = 0; i < cantPlanes; i++)
                {
                    detallePlan.Add(new PlanesViewModel
                    {
                        IdPlan = res.data.Planes[i].IdPlan,
                        Plan_Accion = res.data.Planes[i].Plan_Accion,
                        Cumplimiento = res.data.Planes[i].Cumplimiento.ToString(),
                        ColorHexa = res.data.Planes[i].ColorHexa,
                        Inicio = res.data.Planes[i].Inicio,
                        Fin = res.data.Planes[i].Fin,
                        Presupuestos = res.data.Planes[i].Presupuestos,
                        Responsables = res.data.Planes[i].Responsables,
                        CamposAdicionales = res.data.Planes[i].CamposAdicionales,
                        IconSource = "planes.png",
                        Timestamp = TimeStamp
                    });
                }

                // Only the plan whose IdPlan equals IdReferencia fills the header, e.g. a
                // Cumplimiento of 42.5 shows as "42.5%" and sets the bar to 42.5.
                for (var i = 0; i < detallePlan.Count; i++)
                {
                    if (object.Equals(res.data.Planes[i].IdPlan, IdReferencia))
                    {
                        IdReferencia = res.data.Planes[i].IdPlan.ToString();
                        nombrePlan = res.data.Planes[i].Plan_Accion;
                        cumpPlan = res.data.Planes[i].Cumplimiento;
                        Color colorCumplimiento = Color.FromHex(res.data.Planes[i].ColorHexa);

                        Plan.Text = nombrePlan;
                        Cumplimiento.Text = cumpPlan.ToString() + "%";
                        Fechas.Text = (res.data.Planes[i].Inicio) + " - " + (res.data.Planes[i].Fin);
                        BarPointer.Value = Convert.ToDouble(res.data.Planes[i].Cumplimiento);
                        BarPointer.Color = colorCumplimiento;
                        Peso.Text = res.data.Planes[i].PESO;
                    }
                }

                controles.IsVisible = true;

                ActIndicador.IsVisible = false;

                // Tasks are requested only after the header has loaded; a header failure skips
                // them.
                ObtieneTareas();
            }
            catch (Exception)
            {
                // Any failure in the request, the JSON parsing or the header update ends here and
                // shows the retry button.
                BusyIndicator.IsVisible = false;
                Mensaje.Text = "No fue posible obtener datos del plan de acción";
                Mensaje.IsVisible = true;
                btnReintentar.IsVisible = true;
            }
        }

        private async void ObtieneTareas()
        {
            try
            {
                // Both lists are recreated on every load, so tasks from an earlier load never mix
                // into the new tree.
                TareaPadre = new ObservableCollection<ItemsArbolSync>();
                TareaHijas = new ObservableCollection<ItemsArbolSync>();

                var subURL = "/wswelretro/wswelretro.asmx/Obtiene_TareasPlanes_App";

                // The plan id sent is IdReferencia, which Conexion may have just reset from the
                // matching plan; v_l_IdTareaPadre "-1" and v_l_IdTarea "0" are fixed values.
                var keyValues = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("v_l_IdModelo",IdModelo),
                    new KeyValuePair<string, string>("v_l_IdPlan", IdReferencia),
                    new KeyValuePair<string, string>("v_l_IdTareaPadre", "-1"),
                    new KeyValuePair<string, string>("v_l_IdTarea", "0"),
                    new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo)
                };

                var content = new FormUrlEncodedContent(keyValues);
                var conexion = new ConexionWebService();
                var json = await conexion.ObtieneDatos(subURL, content, "Tareas");
                var res = JsonConvert.DeserializeObject<PlanesTareasRootObject>(json);

                int cantTareas = res.data.Tareas.Count;

                for (var i = 0; i < cantTareas; i++)
                {
                    var img = "tareas_hijas";

                    var fechaInicial = (res.data.Tareas[i].Inicio);
                    var fechaFinal = (res.data.Tareas[i].Fin);
                    // Both dates are formatted as day/month/four-digit year when they are date
                    // values and are joined with " - ".
                    var fechasTarea = String.Format("{0:dd/MM/yyyy}", fechaInicial) + " - " + String.Format("{0:dd/MM/yyyy}", fechaFinal);

                    var cantHijos = res.data.Tareas[i].CantHijos;

                    // Tasks with children get the "tareas_hijas" icon, and those with a "0" or
                    // blank child count get "tareas".
                    if (object.Equals(cantHijos, "0") || String.IsNullOrWhiteSpace(cantHijos))
                    {
                        img = "tareas";
                    }

                    Color InicioFin = Color.FromHex(res.data.Tareas[i].ColorHexa);
                    var porcentaje = res.data.Tareas[i].Cumplimiento;

                    // A parent id of "0" marks a root task; every other task goes into the flat
                    // child list that GetSubMenu reads.
                    if (object.Equals(res.data.Tareas[i].IDPadre, "0"))
                    {
                        TareaPadre.Add(new ItemsArbolSync
                        {
                            Modelo = IdModelo,
                            Id = res.data.Tareas[i].IdTarea,
                            Padre = res.data.Tareas[i].IDPadre,
                            IdPlan = res.data.Tareas[i].IdPlan,
                            ItemName = res.data.Tareas[i].Tarea,
                            ImageIcon = img,
                            Cumplimiento = porcentaje.ToString() + "%",
                            ColorHexa = res.data.Tareas[i].ColorHexa,
                            CountTareasHijas = res.data.Tareas[i].CantHijos,
                            FechasTarea = fechasTarea
                        });
                    }
                    else
                    {
                        TareaHijas.Add(new ItemsArbolSync
                        {
                            Modelo = IdModelo,
                            Id = res.data.Tareas[i].IdTarea,
                            Padre = res.data.Tareas[i].IDPadre,
                            IdPlan = res.data.Tareas[i].IdPlan,
                            ItemName = res.data.Tareas[i].Tarea,
                            ImageIcon = img,
                            Cumplimiento = porcentaje.ToString() + "%",
                            ColorHexa = res.data.Tareas[i].ColorHexa,
                            CountTareasHijas = res.data.Tareas[i].CantHijos,
                            FechasTarea = fechasTarea
                        });
                    }
                }

                // The roots become the tree source; children are not bound here but built per node
                // by ExecuteOnDemandLoading.
                ImageNodeInfo = TareaPadre;

                treeView.ItemsSource = ImageNodeInfo;
                Nodes = treeView.Nodes;

                if (ImageNodeInfo.Count > 0)
                {
                    // In eager mode the loading indicator is hidden by ExecuteOnDemandLoading once
                    // each node finishes, and in lazy mode it is hidden right away.
                    if (cargarNiveles == false)
                    {
                        foreach (var node in treeView.Nodes)
                        {
                            this.ExecuteOnDemandLoading(node);
                        }
                    }
                    else
                    {
                        ActIndicadorTareas.IsVisible = false;
                        TareasView.IsVisible = true;
                    }
                }
                else
                {
                    // With no tasks the busy indicator is hidden and a message text is set; no
                    // retry button is offered.
                    BusyIndicatorTareas.IsVisible = false;
                    MensajeTareas.Text = "No hay tareas asociadas al plan";
                }
            }
            catch (Exception)
            {
                // Failures in fetching, parsing or building tasks show a message and the task
                // retry button.
                BusyIndicatorTareas.IsVisible = false;
                MensajeTareas.Text = "Ocurrió un problema al obtener las tareas.";
                btnReintentarTareas.IsVisible = true;
            }
        }

        /// <summary>
        /// Runs on every appearance, including the return from a task's detail page, so plan and
        /// tasks are always reloaded.
        /// </summary>
        protected async override void OnAppearing()
        {
            ActIndicadorTareas.IsVisible = true;
            TareasView.IsVisible = false;
            try
            {
                // The page expects to be hosted in TabsDinamicos; any other parent makes principal
                // null, the next line throws, and the catch shows an error popup.
                TabsDinamicos principal = Parent as TabsDinamicos;
                TipoObjeto = principal.TipoObjeto;
                IdModelo = principal.IdModelo;
                IdReferencia = principal.IdReferencia;
                IdReferencia2 = principal.IdReferencia2;
                IdRegistro = principal.IdRegistro;
                Propuesto = principal.Propuesto;
                IdModeloSeleccionado = principal.IdModeloSeleccionado;
                TipoRelacion2 = principal.TipoRelacion2;
                Administrador = principal.Administrador;
                IdGrupo = principal.IdGrupo;
                // Not awaited, so errors inside Conexion are handled there and never reach the
                // catch below.
                Conexion();
            }
            catch (Exception)
            {
                var noti = new MensajeNotificacion("E", "Ocurrio un problema al procesar los datos del Plan.");
                await Navigation.PushPopupAsync(noti);
                BusyIndicator.IsVisible = false;
                Mensaje.Text = "Ocurrió un problema, por favor intente de nuevo.";
            }
            base.OnAppearing();
        }

        public PlanesDetalle()
        {
            InitializeComponent();

            // Read once per page instance; it defaults to false, which means eager loading of all
            // levels.
            cargarNiveles = Preferences.Get("CargarNiveles", false);
        }
    }
}
