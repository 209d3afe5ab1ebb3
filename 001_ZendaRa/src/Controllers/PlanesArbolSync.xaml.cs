/*
 * Loads a tree of categories and plans from a web service and shows it in a Syncfusion tree view
 * whose children are filled in on demand. Conexion posts the page's identifiers to the service and
 * sorts each returned record into CatPadre, CatHijas or Plan. It then binds one of these as the
 * root level. ExecuteOnDemandLoading asks GetSubMenu for the children whose Padre matches a node's
 * Id and attaches them; unless the CargarNiveles preference is set, it recurses until the whole
 * tree is loaded. The search bar swaps the bound source for a flat filtered list, and tapping a
 * plan opens TabsDinamicos and remembers its Id so the reload on return can highlight it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using ZendaRa.Model;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Newtonsoft.Json;
using ZendaRa.Conexiones;
using Syncfusion.XForms.TreeView;
using Syncfusion.TreeView.Engine;
using System.Net.Http;
using System.Linq;
using Xamarin.Essentials;
using ZendaRa.Tabs;
using ZendaRa.PopUps;
using System.Threading.Tasks;
using ZendaRa.ViewModel;

namespace ZendaRa.Controllers
{
    public partial class PlanesArbolSync : ContentPage
    {
        /// <summary>
        /// Rebuilt on every Conexion call: CatPadre holds records whose Padre is "C0", CatHijas
        /// holds Tipo "0" records under another parent, and Plan holds every Tipo "1" record;
        /// GetSubMenu reads CatHijas and Plan to build children.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> CatPadre, CatHijas, Plan;
        /// <summary>
        /// Root node collection captured right after the first binding in Conexion; the filter
        /// walks it to find descendants when no root-level item matches.
        /// </summary>
        private TreeViewNodeCollection Nodes;
        /// <summary>
        /// Liste only hold the filtered records.
        /// </summary>
        private List<ItemsArbolSync> FilteredSource;

        /// <summary>
        /// Gets or sets the children and file details.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> ImageNodeInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Read from preferences in the constructor; false means every level is loaded eagerly on
        /// each load, true means one level per tap.
        /// </summary>
        public bool cargarNiveles;
        public string IdModelo;
        public string IdModeloSeleccionado;
        public string TipoObjeto;
        public string IdReferencia;
        /// <summary>
        /// Id of the last tapped plan; after each on-demand population the whole tree is searched
        /// for a node with this Id so it can be marked and scrolled into view.
        /// </summary>
        public string idSeleccionado;
        public string Administrador;
        public string IdGrupo;

        private void TreeView_QueryNodeSize(object sender, QueryNodeSizeEventArgs e)
        {
            // Uses the node's measured height so rows grow to fit their content; Handled must be
            // true for the tree to apply this height instead of its default.
            e.Height = e.GetActualNodeHeight();
            e.Handled = true;
        }

        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            var text = e.NewTextValue;

            // An empty query restores the full root list and reloads its children, because
            // replacing ItemsSource gives the tree new nodes with no children.
            if (string.IsNullOrEmpty(text))
            {
                treeView.ItemsSource = ImageNodeInfo;

                foreach (var node in treeView.Nodes)
                {
                    this.ExecuteOnDemandLoading(node);
                }

                return;
            }

            // Case-insensitive substring match on root-level names only; for example "aud" keeps a
            // root named "Auditoria" and drops "Ventas".
            this.FilteredSource = ImageNodeInfo.Where(x => x.ItemName.ToLower().Contains(e.NewTextValue.ToLower())).ToList();

            // Descendants are searched only when no root matches, and every descendant whose name
            // matches is appended as a flat root entry.
            if (this.FilteredSource.Count == 0)
            {
                foreach (var node in Nodes)
                {
                    this.SearchIndNode(node, text, sender);
                }
            }

            treeView.ItemsSource = this.FilteredSource;

            // The filtered items become root nodes, so their children are loaded again from
            // GetSubMenu.
            foreach (var node in treeView.Nodes)
            {
                this.ExecuteOnDemandLoading(node);
            }
        }

        /// <summary>
        /// Recursive depth-first walk that appends every matching descendant of the given node to
        /// FilteredSource; the node passed in is not tested itself.
        /// </summary>
        private void SearchIndNode(TreeViewNode node, string inputText, object sender)
        {
            if (node.ChildNodes.Count < 0)
                return;

            foreach (var subNode in node.ChildNodes)
            {
                if (subNode.Content is ItemsArbolSync imageNodeInfo)
                {
                    if (imageNodeInfo.ItemName.ToLower().Contains(inputText.ToLower()))
                    {
                        FilteredSource.Add(subNode.Content as ItemsArbolSync);
                    }
                }

                if (subNode.ChildNodes != null)
                {
                    this.SearchIndNode(subNode, inputText, sender);
                }
            }
        }

        /// <summary>
        /// Visits every node at every loaded depth and calls Buscar on each, so the MatchingSearch
        /// flag is refreshed on all of them.
        /// </summary>
        void BuscarEnNodo(TreeViewNodeCollection nodes, string inputText)
        {
            foreach (var item in nodes)
            {
                Buscar(inputText, item);

                if (item.HasChildNodes)
                {
                    BuscarEnNodo(item.ChildNodes, inputText);
                }
            }
        }

        /// <summary>
        /// Marks a node as matching only when its Id equals the text exactly, not its name, and
        /// scrolls the tree so that node sits at the top; every other node is unmarked.
        /// </summary>
        void Buscar(string text, TreeViewNode treeViewNode)
        {
            if (string.IsNullOrEmpty(text))
            {
                ((ItemsArbolSync)treeViewNode.Content).MatchingSearch = false;
                return;
            }

            if (((ItemsArbolSync)treeViewNode.Content).Id.Equals(text))
            {
                ((ItemsArbolSync)treeViewNode.Content).MatchingSearch = true;
                treeView.BringIntoView(treeViewNode.Content, false, false, Syncfusion.XForms.TreeView.ScrollToPosition.Start);
            }
            else
            {
                ((ItemsArbolSync)treeViewNode.Content).MatchingSearch = false;
            }
        }

        /// <summary>
        /// Relies on the item's own HasChildNodes flag rather than on nodes already attached to the
        /// tree.
        /// </summary>
        private bool CanExecuteOnDemandLoading(object sender)
        {
            if (((sender as TreeViewNode).Content as ItemsArbolSync).HasChildNodes)
            {
                return true;
            }

            return false;
        }

        private void ExecuteOnDemandLoading(object obj)
        {
            TreeViewNode node = obj as TreeViewNode;
            // Nodes that already have children are only expanded, so repeated taps do not add the
            // same children twice.
            if (node.ChildNodes.Count > 0)
            {
                node.IsExpanded = true;
            }
            else
            {
                node.ShowExpanderAnimation = true;
                ItemsArbolSync arbolInfo = node.Content as ItemsArbolSync;

                // Population is posted to the main thread after a 100 ms delay; the node's
                // expander animation is switched on first and off again once the children are
                // attached.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Task.Delay(100);
                    IEnumerable<ItemsArbolSync> arbolCollection = this.GetSubMenu(arbolInfo.Id);
                    node.PopulateChildNodes(arbolCollection);

                    // In eager mode each new child is loaded in turn, so one call on a root
                    // eventually fills its whole subtree; the selection search and the visibility
                    // switch run again after every population.
                    if (!cargarNiveles)
                    {
                        foreach (TreeViewNode nodeChilds in node.ChildNodes)
                        {
                            this.ExecuteOnDemandLoading(nodeChilds);
                        }

                        if (idSeleccionado != null)
                        {
                            BuscarEnNodo(treeView.Nodes, idSeleccionado);
                        }

                        ActIndicador.IsVisible = false;
                        searchBar.IsVisible = true;
                        treeView.IsVisible = true;
                    }

                    // Expands only when children were found, so leaf nodes stay collapsed.
                    if (arbolCollection.Count() > 0)
                    {
                        node.IsExpanded = true;
                    }

                    node.ShowExpanderAnimation = false;
                });
            }
        }

        /// <summary>
        /// Builds a new list of copies, listing child categories before child plans that share the
        /// same parent Id. Category copies carry no Cumplimiento or FechasPlan, and neither kind
        /// copies CountCatHijos or CountPlanesHijos.
        /// </summary>
        public IEnumerable<ItemsArbolSync> GetSubMenu(string iD)
        {
            var SubCategorias = new ObservableCollection<ItemsArbolSync>();

            for (var i = 0; i < CatHijas.Count; i++)
            {
                if (Equals(CatHijas[i].Padre, iD))
                {
                    SubCategorias.Add(new ItemsArbolSync()
                    {
                        Modelo = CatHijas[i].Modelo,
                        Id = CatHijas[i].Id,
                        Padre = CatHijas[i].Padre,
                        ItemName = CatHijas[i].ItemName,
                        ImageIcon = CatHijas[i].ImageIcon,
                        ColorHexa = CatHijas[i].ColorHexa,
                        Tipo = CatHijas[i].Tipo,
                    });
                }
            }

            for (var i = 0; i < Plan.Count; i++)
            {
                if (Equals(Plan[i].Padre, iD))
                {
                    SubCategorias.Add(new ItemsArbolSync()
                    {
                        Modelo = Plan[i].Modelo,
                        Id = Plan[i].Id,
                        Padre = Plan[i].Padre,
                        ItemName = Plan[i].ItemName,
                        Cumplimiento = Plan[i].Cumplimiento,
                        ImageIcon = Plan[i].ImageIcon,
                        ColorHexa = Plan[i].ColorHexa,
                        Tipo = Plan[i].Tipo,
                        FechasPlan = Plan[i].FechasPlan
                    });
                }
            }

            return SubCategorias;
        }

        /// <summary>
        /// Tipo "1" items open their detail tabs, and any other item loads or expands its children.
        /// </summary>
        private async void TreeView_ItemTapped(object sender, Syncfusion.XForms.TreeView.ItemTappedEventArgs e)
        {
            var rep = e.Node.Content as ItemsArbolSync;

            if (Equals(rep.Tipo, "1"))
            {
                idSeleccionado = rep.Id;

                InfoNavegacion navegacion = new InfoNavegacion()
                {
                    IdModelo = IdModelo,
                    IdReferencia = rep.Id,
                    IdReferencia2 = "0",
                    TipoObjeto = "4",
                    IdRegistro = "0",
                    IdModeloSeleccionado = IdModeloSeleccionado,
                    TipoRelacion2 = "0",
                    NombreObjeto = rep.ItemName,
                    Administrador = Administrador,
                    IdGrupo = IdGrupo
                };

                // The tree is hidden only after the push completes; when this page appears again,
                // OnAppearing reloads the data and the stored idSeleccionado is highlighted again.
                await Navigation.PushAsync(new TabsDinamicos(navegacion));

                searchBar.IsVisible = false;
                treeView.IsVisible = false;
                ActIndicador.IsVisible = true;
            }
            else
            {
                ExecuteOnDemandLoading(e.Node);
            }
        }

        /// <summary>
        /// Async void: nothing awaits it, and every failure is handled by the catch below, which
        /// shows the retry controls.
        /// </summary>
        private async void Conexion()//DATOS TREEVIEW
        {
            try
            {
                // The collections are replaced rather than cleared, so each reload or retry starts
                // from empty lists.
                CatPadre = new ObservableCollection<ItemsArbolSync>();
                CatHijas = new ObservableCollection<ItemsArbolSync>();
                Plan = new ObservableCollection<ItemsArbolSync>();

                string URL = "/wswelretro/wswelretro.asmx/Obtiene_Planes_App";

                FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                        new KeyValuePair<string, string>("v_l_IdReferencia", "0"),
                        new KeyValuePair<string, string>("v_l_Tipo", TipoObjeto),
                        new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                        new KeyValuePair<string, string>("v_l_Administrador", Administrador),
                });

                ConexionWebService conexionWeb = new ConexionWebService();
                string result = await conexionWeb.ObtieneDatos(URL, formContent, "Planes de Acción");
                PlanesRootObject datos = JsonConvert.DeserializeObject<PlanesRootObject>(result);

                int registros = datos.data.Planes.Count;

                // With no records, a warning popup is shown and the page is popped, but execution
                // continues below and binds the empty Plan list.
                if (Equals(registros, 0))
                {
                    MensajeNotificacion mensaje = new MensajeNotificacion("W", "No hay planes de acción asociados.");
                    await Navigation.PushPopupAsync(mensaje);
                    await Navigation.PopAsync();
                }
                else
                {
                    for (var i = 0; i < registros; i++)
                    {
                        string Icon = "folder_cerrado";
                        string TipoItem = datos.data.Planes[i].TIPO;
                        string id = datos.data.Planes[i].IdPlan;
                        string ItemName = datos.data.Planes[i].Plan_Accion;
                        string Padre = datos.data.Planes[i].IDCATPADRE;
                        string ColorHexa = datos.data.Planes[i].ColorHexa;
                        string CountCatHijos = datos.data.Planes[i].CountCatHijos;
                        string CountPlanesHijos = datos.data.Planes[i].CountPlanesHijos;
                        decimal Cumplimiento = datos.data.Planes[i].Cumplimiento;
                        // Start and end are joined as "Inicio - Fin" for display on plan rows.
                        string Fechas = datos.data.Planes[i].Inicio + " - " + datos.data.Planes[i].Fin;

                        // A record with either child count other than "0" gets the folder icon
                        // that shows it has children.
                        if (!Equals(CountCatHijos, "0") || !Equals(CountPlanesHijos, "0"))
                        {
                            Icon = "folder_hijos";
                        }

                        // Worked cases: Tipo "1" with Padre "C0" goes into both CatPadre and Plan;
                        // Tipo "0" with Padre "C5" goes into CatHijas; Tipo "1" with Padre "C5"
                        // goes only into Plan. Any other Tipo whose Padre is not "C0" is added to
                        // no list.
                        if (Equals(TipoItem, "0") || Equals(Padre, "C0"))
                        {
                            if (Equals(Padre, "C0"))
                            {
                                if (Equals(TipoItem, "1"))
                                {
                                    Icon = "planes";
                                    CatPadre.Add(new ItemsArbolSync()
                                    {
                                        Id = id,
                                        ItemName = ItemName,
                                        Padre = Padre,
                                        Cumplimiento = Cumplimiento.ToString() + "%",
                                        ColorHexa = ColorHexa,
                                        ImageIcon = Icon,
                                        Tipo = TipoItem,
                                        CountCatHijos = CountCatHijos,
                                        CountPlanesHijos = CountPlanesHijos,
                                        FechasPlan = Fechas,
                                    });
                                }
                                else
                                {
                                    CatPadre.Add(new ItemsArbolSync()
                                    {
                                        Id = id,
                                        ItemName = ItemName,
                                        Padre = Padre,
                                        ColorHexa = "White",
                                        ImageIcon = Icon,
                                        Tipo = TipoItem,
                                        CountCatHijos = CountCatHijos,
                                        CountPlanesHijos = CountPlanesHijos,
                                    });
                                }
                            }
                            else
                            {
                                CatHijas.Add(new ItemsArbolSync()
                                {
                                    Id = id,
                                    ItemName = ItemName,
                                    Padre = Padre,
                                    ColorHexa = "White",
                                    ImageIcon = Icon,
                                    Tipo = TipoItem,
                                    CountCatHijos = CountCatHijos,
                                    CountPlanesHijos = CountPlanesHijos,
                                });
                            }

                        }

                        // Every plan is kept in Plan regardless of its parent, so GetSubMenu can
                        // attach it under whichever node has its Padre as Id.
                        if (Equals(TipoItem, "1"))
                        {
                            Icon = "planes";
                            Plan.Add(new ItemsArbolSync()
                            {
                                Id = id,
                                ItemName = ItemName,
                                Padre = Padre,
                                Cumplimiento = Cumplimiento.ToString() + "%",
                                ColorHexa = ColorHexa,
                                ImageIcon = Icon,
                                Tipo = TipoItem,
                                CountCatHijos = CountCatHijos,
                                CountPlanesHijos = CountPlanesHijos,
                                FechasPlan = Fechas,
                            });
                        }
                    }
                }

                // The root level is the first non-empty list in the order CatPadre, CatHijas,
                // Plan; with no categories at all, the plans become a flat root list.
                if (CatPadre.Count > 0)
                {
                    ImageNodeInfo = CatPadre;
                }
                else if (CatHijas.Count > 0)
                {
                    ImageNodeInfo = CatHijas;
                }
                else
                {
                    ImageNodeInfo = Plan;
                }

                treeView.ItemsSource = ImageNodeInfo;

                Nodes = this.treeView.Nodes;

                // In eager mode the tree stays hidden until ExecuteOnDemandLoading finishes a
                // population; in per-level mode nothing more is loaded here, so the tree is shown
                // at once.
                if (!cargarNiveles)
                {
                    foreach (var node in this.treeView.Nodes)
                    {
                        this.ExecuteOnDemandLoading(node);
                    }
                }
                else
                {
                    ActIndicador.IsVisible = false;
                    searchBar.IsVisible = true;
                    treeView.IsVisible = true;
                }
            }
            catch (System.Exception) //ERROR PRINCIPAL
            {
                BusyIndicator.IsBusy = false;
                Mensaje.IsVisible = true;
                sfReintentar.IsVisible = true;
                BusyIndicator.IsVisible = false;

                Mensaje.Text = "No fue posible obtener los planes de acción";
            }
        }

        protected override void OnAppearing()
        {
            ActIndicador.IsVisible = true;
            searchBar.IsVisible = false;
            treeView.IsVisible = false;

            // Runs on every appearance, including the return from TabsDinamicos, so the tree is
            // rebuilt from the service each time.
            Conexion();
            base.OnAppearing();
        }

        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            // Opens the model selection popup with the current identifiers; this page does not
            // wait for a result from it.
            await PopupNavigation.PushAsync(new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador));
        }

        /// <summary>
        /// Restores the loading state that OnAppearing sets, hides the error controls and runs the
        /// same load again.
        /// </summary>
        private void sfReintentar_Clicked(object sender, EventArgs e)
        {
            ActIndicador.IsVisible = true;
            BusyIndicator.IsVisible = true;
            BusyIndicator.IsBusy = true;

            searchBar.IsVisible = false;
            treeView.IsVisible = false;
            sfReintentar.IsVisible = false;
            Mensaje.IsVisible = false;

            Conexion();
        }

        public PlanesArbolSync(InfoNavegacion info)
        {
            InitializeComponent();

            // Defaults to false, which makes every load expand the full tree.
            cargarNiveles = Preferences.Get("CargarNiveles", false);

            // Stores the navigation identifiers; Conexion sends them with the request and
            // TreeView_ItemTapped passes them on to the next page.
            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            IdReferencia = info.IdReferencia;
            TipoObjeto = info.TipoObjeto;
            Administrador = info.Administrador;
            IdGrupo = info.IdGrupo;
        }
    }
}
