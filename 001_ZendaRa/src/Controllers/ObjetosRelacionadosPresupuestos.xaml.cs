/*
 * Shows the budget objects related to a model and reference in a Syncfusion tree, with one parent
 * row for each linked model and the budgets beneath it. OnAppearing copies the identifiers from
 * the parent tabbed page and calls Conexion. Conexion posts them to a web service and fills
 * ObjPadre with the parent rows and ObjHijos with the budgets, then binds the parents to the tree.
 * ExecuteOnDemandLoading attaches children later, using GetSubMenu to match budgets to parents by
 * model name, and the "CargarNiveles" preference decides whether that happens on load. The search
 * bar swaps the tree's source for a filtered list, and tapping a budget pushes a TabsDinamicos
 * page built from its ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.Tabs;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Syncfusion.TreeView.Engine;
using Syncfusion.XForms.TreeView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ObjetosRelacionadosPresupuestos : ContentPage
    {
        /// <summary>
        /// Snapshot of treeView.Nodes taken right after binding in Conexion; text search walks it
        /// to reach child rows when no root row matches.
        /// </summary>
        private TreeViewNodeCollection Nodes;
        /// <summary>
        /// Rebuilt on every search keystroke from root matches; SearchIndNode appends matching
        /// descendants to it.
        /// </summary>
        private List<ItemsArbolSync> FilteredSource;
        /// <summary>
        /// When true, the tree is not expanded on load and children are not expanded recursively;
        /// read once from preferences in the constructor.
        /// </summary>
        public bool cargarNiveles;
        /// <summary>
        /// Set on each tap to the tapped row's idReferenciaVinculado; after on-demand loading
        /// BuscarEnNodo flags the node with that id, so the last tapped budget is highlighted when
        /// the tree is rebuilt.
        /// </summary>
        public string idSeleccionado;
        public string TipoObjeto;
        public string IdReferencia;
        public string IdReferencia2;
        public string IdModelo;
        public string IdModeloSeleccionado;
        public string Administrador;
        public string IdGrupo;
        /// <summary>
        /// One entry per distinct IDMODELO_VINCULADO, with idReferenciaVinculado "-1" and Tipo
        /// "modelo".
        /// </summary>
        private ObservableCollection<ItemsArbolSync> ObjPadre { get; set; }
        /// <summary>
        /// One entry per budget row; its NombreModelo is what GetSubMenu compares against a
        /// parent's ItemName.
        /// </summary>
        private ObservableCollection<ItemsArbolSync> ObjHijos { get; set; }
        /// <summary>
        /// Unfiltered root source, restored when the search text is cleared; it is the same
        /// instance as ObjPadre.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> ImageNodeInfo { get; set; }

        private void TreeView_QueryNodeSize(object sender, QueryNodeSizeEventArgs e)
        {
            // Uses the measured content height so rows with different content sizes are not
            // clipped to a fixed height.
            e.Height = e.GetActualNodeHeight();
            e.Handled = true;
        }

        /// <summary>
        /// Case-insensitive substring match on ItemName, tried first on root rows only. For
        /// example, typing "obra" with roots "Obras" and "Gastos" keeps just "Obras". Text matching
        /// no root falls through to a search of already populated children, and any matches become
        /// roots of the filtered tree.
        /// </summary>
        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            var filterSearch = e.NewTextValue;
            if (string.IsNullOrEmpty(filterSearch))
            {
                treeView.ItemsSource = ImageNodeInfo;
                // Rebinding creates fresh nodes without children, so each root is populated and
                // expanded again on demand.
                foreach (var treeViewNode in treeView.Nodes) ExecuteOnDemandLoading(treeViewNode);
                return;
            }

            FilteredSource = ImageNodeInfo.Where(x => x.ItemName.ToLower().Contains(e.NewTextValue.ToLower()))
                .ToList();
            // Children are only found if ExecuteOnDemandLoading has already populated them under
            // the nodes in Nodes.
            if (FilteredSource.Count == 0)
                foreach (var node in Nodes)
                    SearchIndNode(node, filterSearch, sender);

            treeView.ItemsSource = FilteredSource;
            foreach (var treeViewNode in treeView.Nodes) ExecuteOnDemandLoading(treeViewNode);
        }

        /// <summary>
        /// Depth-first walk that appends every descendant whose ItemName contains the text,
        /// ignoring case; the starting node itself is not tested.
        /// </summary>
        private void SearchIndNode(TreeViewNode node, string inputText, object sender)
        {
            if (node.ChildNodes.Count < 0) return;
            foreach (var childNode in node.ChildNodes)
            {
                if ((childNode.Content as ItemsArbolSync).ItemName.ToLower().Contains(inputText.ToLower()))
                    FilteredSource.Add(childNode.Content as ItemsArbolSync);

                if (childNode.ChildNodes != null) SearchIndNode(childNode, inputText, sender);
            }
        }

        /// <summary>
        ///     Select the TreeViewNode matching with the given text.
        /// </summary>
        /// <param name="nodes">TreeViewNodeCollection</param>
        /// <param name="inputText">Search text.</param>
        private void BuscarEnNodo(TreeViewNodeCollection nodes, string inputText)
        {
            // Visits every node at every depth, so each node's MatchingSearch flag is set or
            // cleared, not only those of the matches.
            foreach (var node in nodes)
            {
                Buscar(inputText, node);
                if (node.HasChildNodes) BuscarEnNodo(node.ChildNodes, inputText);
            }
        }

        /// <summary>
        ///     Method to select the node on TreeView.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="treeViewNode"></param>
        private void Buscar(string text, TreeViewNode treeViewNode)
        {
            //Restoring the content.
            if (string.IsNullOrEmpty(text))
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
                return;
            }

            //Testing the search text with the node.
            if ((treeViewNode.Content as ItemsArbolSync).idReferenciaVinculado == text)
            {
                ((ItemsArbolSync) treeViewNode.Content).MatchingSearch = true;
                var itemcontent = treeViewNode.Content;
                treeView.BringIntoView(itemcontent);
            }
            else
            {
                ((ItemsArbolSync) treeViewNode.Content).MatchingSearch = false;
            }
        }

        /// <summary>
        /// A node that already has children is just expanded. Otherwise its children are built from
        /// ObjHijos and attached later on the main thread, after which the tree is revealed.
        /// </summary>
        void ExecuteOnDemandLoading(object obj)
        {
            var node = obj as TreeViewNode;

            if (node.ChildNodes.Count > 0)
            {
                node.IsExpanded = true;
                return;
            }

            node.ShowExpanderAnimation = true;
            var arbolInfo = node.Content as ItemsArbolSync;

            // Queued to run after a 100 ms delay, so the method returns before any children exist
            // and callers cannot inspect them right after the call.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(100);
                var subnodes = GetSubMenu(arbolInfo.ItemName);
                node.PopulateChildNodes(subnodes);
                // Unless the preference is on, this recurses into each new child. Leaf budgets
                // yield an empty list, which ends the recursion. The highlight search reruns after
                // every node is populated, so nodes added late still get flagged.
                if (!cargarNiveles)
                {
                    foreach (var treeViewNode in node.ChildNodes) ExecuteOnDemandLoading(treeViewNode);

                    //Searching Operation
                    if (idSeleccionado != null) BuscarEnNodo(treeView.Nodes, idSeleccionado);
                }

                // Expands only when children were added, so leaf rows stay collapsed.
                if (subnodes.Count() > 0)
                {
                    node.IsExpanded = true;
                }
                node.ShowExpanderAnimation = false;

                //Mostrar Arbol
                ActIndicador.IsVisible = false;
                // The tree is revealed after the first queued population finishes, which replaces
                // the loading indicator.
                searchBar.IsVisible = true;
                treeView.IsVisible = true;
            });
        }

        /// <summary>
        /// Linear scan of ObjHijos comparing NombreModelo with the given name, returning new
        /// ItemsArbolSync copies so tree nodes do not share objects with ObjHijos. Parents are
        /// deduplicated by id but children are matched by name. For example, two linked models both
        /// named "Obra" each receive the budgets of both.
        /// </summary>
        public IEnumerable<ItemsArbolSync> GetSubMenu(string nombre)
        {
            var subMenu = new ObservableCollection<ItemsArbolSync>();
            for (var i = 0; i < ObjHijos.Count; i++)
                if (Equals(ObjHijos[i].NombreModelo, nombre))
                    subMenu.Add(new ItemsArbolSync
                    {
                        ItemName = ObjHijos[i].ItemName,
                        ColorHexa = ObjHijos[i].ColorHexa,
                        ImageIcon = ObjHijos[i].ImageIcon,
                        Cumplimiento = ObjHijos[i].Cumplimiento,
                        FlechaDireccion = ObjHijos[i].FlechaDireccion,
                        DireccionRelacion = ObjHijos[i].DireccionRelacion,
                        PosicionIcono = ObjHijos[i].PosicionIcono,
                        idReferenciaVinculado = ObjHijos[i].idReferenciaVinculado,
                        idModeloVinculado = ObjHijos[i].idModeloVinculado,
                        idReferencia = ObjHijos[i].idReferencia,
                        IdModelo = ObjHijos[i].IdModelo,
                        Tipo = ObjHijos[i].Tipo,
                        VerBoxPosicionIcono = ObjHijos[i].VerBoxPosicionIcono
                    });

            return subMenu;
        }

        private async void TreeView_ItemTapped(object sender, Syncfusion.XForms.TreeView.ItemTappedEventArgs e)
        {
            // The tap on any row, parents included, records idSeleccionado, but only rows with
            // Tipo "objeto" navigate.
            var itemTapped = e.Node.Content as ItemsArbolSync;

            idSeleccionado = itemTapped.idReferenciaVinculado;

            if (Equals(itemTapped.Tipo, "objeto"))
            {
                string id_referencia = null, id_modelo = null;
                // Direction "0" opens the linked side of the relation; any other value opens the
                // budget's own model and reference.
                if (Equals(itemTapped.DireccionRelacion, "0"))
                {
                    id_referencia = itemTapped.idReferenciaVinculado;
                    id_modelo = itemTapped.idModeloVinculado;
                }
                else
                {
                    id_referencia = itemTapped.idReferencia;
                    id_modelo = itemTapped.IdModelo;
                }

                // NavStack records the current stack depth. TipoObjeto is fixed to "16" regardless
                // of this page's own TipoObjeto.
                var infoNav = new InfoNavegacion
                {
                    NavStack = Navigation.NavigationStack.Count,
                    IdModelo = id_modelo,
                    IdModeloSeleccionado = IdModeloSeleccionado,
                    TipoObjeto = "16",
                    IdReferencia = id_referencia,
                    IdReferencia2 = IdReferencia2,
                    IdGrupo = IdGrupo,
                    Administrador = Administrador
                };
                await Navigation.PushAsync(new TabsDinamicos(infoNav));
                // Runs after the push completes; OnAppearing resets the same state and reloads
                // when the user returns.
                searchBar.IsVisible = false;
                treeView.IsVisible = false;
                ActIndicador.IsVisible = true;
            }
        }

        /// <summary>
        /// Async void with its own catch, so it cannot be awaited. It rebuilds both collections on
        /// every call, and any network, deserialization or null-data failure lands in the catch
        /// block.
        /// </summary>
        private async void Conexion()
        {
            try
            {
                ObjPadre = new ObservableCollection<ItemsArbolSync>();
                ObjHijos = new ObservableCollection<ItemsArbolSync>();
                var url = "/wswelretro/wswelretro.asmx/Obtiene_Objetos_Relacionados_App";
                var postData = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                    new KeyValuePair<string, string>("v_l_Tipo", TipoObjeto)
                });

                var conexionWebService = new ConexionWebService();
                var objetosRelacionados =
                    JsonConvert.DeserializeObject<ObjetosRelacionadosModelRoot>(
                        await conexionWebService.ObtieneDatos(url, postData, "Objetos Relacionados"));

                // Budget rows drive everything below; zero rows shows the message and binds an
                // empty parent list.
                var count = objetosRelacionados.data.Presupuestos.Count;

                if (Equals(count, 0))
                {
                    BusyIndicator.IsVisible = false;
                    Mensaje.IsVisible = true;
                    Mensaje.Text = "No hay presupuestos asociados";
                }
                else
                {
                    for (var i = 0; i < count; i++)
                    {
                        var itemImageIcon = "Modelos";
                        var direccionRelacion = objetosRelacionados.data.Presupuestos[i].DIRECCIONRELACION.ToString();
                        var flechaDireccion = "flecha_derecha";

                        // The linked model id is the key for parent deduplication. For example,
                        // rows with linked models 5, 5 and 7 give two parents and three children.
                        var idModeloVinculado = objetosRelacionados.data.Presupuestos[i].IDMODELO_VINCULADO
                            .ToString();

                        var posicionIcono = "1";

                        // Direction "1" flips the arrow to the left and sets the icon position to
                        // "0"; all other values keep the right arrow and "1".
                        if (Equals(direccionRelacion, "1"))
                        {
                            flechaDireccion = "flecha_izquierda";
                            posicionIcono = "0";
                        }

                        //Padre
                        if (!ObjPadre.Any(p => p.idModeloVinculado == idModeloVinculado))
                            ObjPadre.Add(new ItemsArbolSync
                            {
                                idModeloVinculado =
                                    objetosRelacionados.data.Presupuestos[i].IDMODELO_VINCULADO.ToString(),
                                idReferenciaVinculado = "-1",
                                ItemName = objetosRelacionados.data.Presupuestos[i].NOMBRE_MODELO,
                                ColorHexa = "#FFFFFF",
                                ImageIcon = itemImageIcon,
                                Tipo = "modelo",
                                VerBoxPosicionIcono = false
                            });

                        //Hijos
                        ObjHijos.Add(new ItemsArbolSync
                        {
                            idModeloVinculado = objetosRelacionados.data.Presupuestos[i].IDMODELO_VINCULADO.ToString(),
                            idReferenciaVinculado = objetosRelacionados.data.Presupuestos[i].IDREFERENCIA_VINCULADO
                                .ToString(),
                            IdModelo = objetosRelacionados.data.Presupuestos[i].IDMODELO.ToString(),
                            idReferencia = objetosRelacionados.data.Presupuestos[i].IDREFERENCIA.ToString(),
                            ItemName = objetosRelacionados.data.Presupuestos[i].NOMBRE_OBJETO,
                            ColorHexa = objetosRelacionados.data.Presupuestos[i].COLORHEXA,
                            ImageIcon = "presupuesto",
                            NombreModelo = objetosRelacionados.data.Presupuestos[i].NOMBRE_MODELO,
                            Cumplimiento = objetosRelacionados.data.Presupuestos[i].PORCENTAJE.ToString("0.00") + "%",
                            DireccionRelacion = direccionRelacion,
                            FlechaDireccion = flechaDireccion,
                            PosicionIcono = posicionIcono,
                            Tipo = "objeto",
                            VerBoxPosicionIcono = true
                        });
                    }
                }

                ImageNodeInfo = ObjPadre;
                //set treeview source
                treeView.ItemsSource = ImageNodeInfo;

                // Captured before any children are populated, so it holds the root nodes of this
                // binding.
                Nodes = treeView.Nodes;
                // With the preference on, no children are attached here and the tree is shown with
                // only its root rows.
                if (!cargarNiveles)
                    foreach (var treeViewNode in treeView.Nodes)
                        ExecuteOnDemandLoading(treeViewNode);
                else
                {
                    //Mostrar Arbol
                    ActIndicador.IsVisible = false;
                    searchBar.IsVisible = true;
                    treeView.IsVisible = true;
                }
            }
            catch (Exception)
            {
                // The exception is swallowed and the retry button shown instead of rethrowing.
                Mensaje.Text = "No fue posible obtener los presupuestos";
                BusyIndicator.IsBusy = false;
                btnReintentar.IsVisible = true;
                Mensaje.IsVisible = true;
            }
        }

        /// <summary>
        /// Restores the same loading state as OnAppearing before fetching again.
        /// </summary>
        private void btnReintentar_Clicked(object sender, EventArgs e)
        {
            ActIndicador.IsVisible = true;
            Mensaje.IsVisible = false;
            btnReintentar.IsVisible = false;

            searchBar.IsVisible = false;
            treeView.IsVisible = false;
            BusyIndicator.IsBusy = true;
            BusyIndicator.IsVisible = true;
            Conexion();
        }

        /// <summary>
        /// Runs every time the page appears, including on return from TabsDinamicos, so data is
        /// fetched and the tree rebuilt each time. The page must be hosted in
        /// ObjetosRelacionadosTabs; otherwise parentTabbed is null and the property reads throw.
        /// </summary>
        protected override void OnAppearing()
        {
            ActIndicador.IsVisible = true;
            Mensaje.IsVisible = false;
            btnReintentar.IsVisible = false;

            searchBar.IsVisible = false;
            treeView.IsVisible = false;
            BusyIndicator.IsBusy = true;
            BusyIndicator.IsVisible = true;
            var parentTabbed = Parent as ObjetosRelacionadosTabs;
            TipoObjeto = parentTabbed.TipoObjeto;
            IdModelo = parentTabbed.IdModelo;
            IdReferencia = parentTabbed.IdReferencia;
            IdReferencia2 = parentTabbed.IdReferencia2;
            IdModeloSeleccionado = parentTabbed.IdModeloSeleccionado;
            Administrador = parentTabbed.Administrador;
            IdGrupo = parentTabbed.IdGrupo;

            // Not awaited, so base.OnAppearing runs before the data arrives.
            Conexion();
            base.OnAppearing();
        }

        public ObjetosRelacionadosPresupuestos()
        {
            InitializeComponent();
            // Defaults to false, which means the whole tree is expanded after loading.
            cargarNiveles = Preferences.Get("CargarNiveles", false);
        }
    }
}
