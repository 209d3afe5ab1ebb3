/*
 * Loads a model's indicator hierarchy from a web service and shows it as an expandable Syncfusion
 * tree with a name filter. On appearing, Conexion posts the navigation identifiers, sorts the
 * returned rows into root items, nested categories and indicators, and binds the roots.
 * ExecuteOnDemandLoading then fills each node's children from those lists through GetSubMenu: for
 * the whole tree at once, or one level per tap, depending on the stored "CargarNiveles"
 * preference. Tapping an indicator opens its detail tabs and remembers its id, so that the next
 * reload can find that node and scroll to it.
 */
using ZendaRa.Controllers;
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using IconApp;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.TreeView;
using System.Linq;
using Syncfusion.TreeView.Engine;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;

namespace ZendaRa.Controllers
{
    public partial class Indicadores : ContentPage
    {
        #region Variables
        /// <summary>
        /// Rows whose parent is "C0", both categories and indicators; they become the tree's roots
        /// when any exist.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> CatPadre;
        /// <summary>
        /// Type "0" rows whose parent is not "C0"; GetSubMenu searches them for child categories.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> CatHijas;
        /// <summary>
        /// Every type "1" row, root-level ones included; GetSubMenu searches it for child
        /// indicators and it becomes the root list only when both category lists are empty.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> Ind;
        /// <summary>
        /// Root node collection taken right after Conexion binds the tree; the filter walks it to
        /// search below the roots.
        /// </summary>
        TreeViewNodeCollection Nodes;
        /// <summary>
        /// Filter results bound to the tree while search text is present; rebuilt on each text
        /// change.
        /// </summary>
        List<ItemsArbolSync> FilteredSource = new List<ItemsArbolSync>();

        /// <summary>
        /// False loads the entire tree at once by recursion; true loads one level only when a node
        /// is tapped.
        /// </summary>
        public bool cargarNiveles = false;
        /// <summary>
        /// Id of the last indicator tapped; after the tree is rebuilt, Buscar finds it and scrolls
        /// to it.
        /// </summary>
        public string idIndSeleccionado = null;
        public string IdModelo;
        public string IdResponsable;
        public string IdReferencia;
        public string TipoObjeto;
        public string IdModeloSeleccionado;
        /// <summary>
        /// Set from navigation info, then replaced in Conexion when a matching model is found.
        /// </summary>
        public string Administrador;
        public string IdGrupo;
        #endregion

        #region ImageTreeView
        /// <summary>
        /// Current root item list, chosen by Conexion and restored when the filter is cleared.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> ImageNodeInfo { get; set; }
        #endregion

        #region Delay
        /// <summary>
        /// Waits the given number of milliseconds and then invokes the action, which runs on the
        /// context that resumes after the await.
        /// </summary>
        public async Task DelayActionAsync(int delay, Action action)
        {

            await Task.Delay(delay);
            action.Invoke();
        }
        #endregion

        #region Metodos para menus Visualziar Indicadores
        /// <summary>
        /// Uses the height the content needs, and Handled tells the tree to apply this value
        /// instead of its default row height.
        /// </summary>
        private void TreeView_QueryNodeSize(object sender, QueryNodeSizeEventArgs e)
        {
            e.Height = e.GetActualNodeHeight();
            e.Handled = true;
        }
                
        /// <summary>
        /// An empty filter restores the original roots; any other text rebinds the tree to the
        /// matching items and loads their children again.
        /// </summary>
        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            var filterText = e.NewTextValue;

            if (string.IsNullOrEmpty(filterText))
            {
                treeView.ItemsSource = ImageNodeInfo;
                foreach (var item in treeView.Nodes)
                {
                    ExecuteOnDemandLoading(item);
                }                
            }
            else
            {
                // Matching ignores case: "ventas" matches an item named "Ventas Netas". Only root
                // items are checked here.
                FilteredSource = ImageNodeInfo.Where(x => x.ItemName.ToLower().Contains(e.NewTextValue.ToLower())).ToList();
                // Descendants are searched only when no root matches, and they are added to the
                // root results.
                if (FilteredSource.Count == 0)
                {
                    foreach (var item in Nodes)
                    {
                        SearchIndNode(item, filterText, sender);
                    }
                }

                treeView.ItemsSource = FilteredSource;
                foreach (var item in treeView.Nodes)
                {
                    ExecuteOnDemandLoading(item);
                }
            }
        }

        /// <summary>
        /// Depth-first walk that appends every descendant whose name contains the text to
        /// FilteredSource.
        /// </summary>
        private void SearchIndNode( TreeViewNode node, string inputText, object sender)
        {       
            if (node.ChildNodes.Count < 0)
                return;

            foreach (var childnode in node.ChildNodes)
            {
                if ((childnode.Content as ItemsArbolSync).ItemName.ToLower().Contains(inputText.ToLower()))                
                    FilteredSource.Add(childnode.Content as ItemsArbolSync);

                if (childnode.ChildNodes != null)
                    SearchIndNode(childnode, inputText, sender);
            }
        }

        /// <summary>
        /// Visits every node at every depth, so each node's MatchingSearch flag is reset or set on
        /// each pass.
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

        /// <summary>
        /// Marks only the node whose Id equals the text exactly and scrolls the tree to it; every
        /// other node is unmarked.
        /// </summary>
        void Buscar(string text, TreeViewNode treeViewNode)
        {
            if (string.IsNullOrEmpty(text))
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
            }
            else if ((treeViewNode.Content as ItemsArbolSync).Id.Equals(text))
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = true;
                var item = treeViewNode.Content;
                treeView.BringIntoView(item);
            }
            else
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
            }
        }

        /// <summary>
        /// Reports whether the item's HasChildNodes flag is set, which decides if the node can be
        /// loaded on demand.
        /// </summary>
        bool CanExecuteOnDemandLoading(object sender)
        {           
            if(((sender as TreeViewNode).Content as ItemsArbolSync).HasChildNodes)
                return true;

            return false;
        }

        /// <summary>
        /// Expands a node whose children are already loaded. Otherwise it builds the children from
        /// the cached lists and, when loading is eager, repeats this for each child.
        /// </summary>
        void ExecuteOnDemandLoading(object obj)
        {
            var node = obj as TreeViewNode;
            if (node.ChildNodes.Count > 0)
            {
                node.IsExpanded = true;
            }
            else
            {
                // The expander animation plays while the children are being built and stops once
                // they are added.
                node.ShowExpanderAnimation = true;
                var arbolInfo = node.Content as ItemsArbolSync;
                // Runs on the UI thread because it changes tree nodes and view visibility; the
                // short delay leaves time for the animation to start.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Task.Delay(100);
                    var list = GetSubMenu(arbolInfo.Id);
                    node.PopulateChildNodes(list);

                    // In eager mode this recursion fills the whole subtree. The selected indicator
                    // is searched for again after each node loads, because its node may not exist
                    // until the last level arrives.
                    if (!cargarNiveles)
                    {
                        foreach (var treeViewNode in node.ChildNodes)
                        {
                            ExecuteOnDemandLoading(treeViewNode);
                        }

                        if (idIndSeleccionado != null)
                            BuscarEnNodo(treeView.Nodes, idIndSeleccionado);
                    }

                    // Nodes without children stay collapsed.
                    if (list.Count() > 0)
                        node.IsExpanded = true;

                    node.ShowExpanderAnimation = false;

                    // Each completed load shows the tree and hides the loading indicator.
                    searchBar.IsVisible = true;
                    treeView.IsVisible = true;
                    ActIndicador.IsVisible = false;
                });
            }
        }

        /// <summary>
        /// Builds fresh items for the children of one id: categories first, then indicators, in
        /// source order. Indice holds the position in the source list (CatHijas or Ind), not in the
        /// returned list.
        /// </summary>
        public IEnumerable<ItemsArbolSync> GetSubMenu(string iD)
        {
            var menuitemCollection = new ObservableCollection<ItemsArbolSync>();


            for (int i = 0; i < CatHijas.Count; i++)
            {
                if (object.Equals(CatHijas[i].Padre, iD))
                {
                    // Category copies carry no Cumplimiento value.
                    menuitemCollection.Add(new ItemsArbolSync() { Modelo = CatHijas[i].Modelo, Id = CatHijas[i].Id, Padre = CatHijas[i].Padre, ItemName = CatHijas[i].ItemName, ImageIcon = CatHijas[i].ImageIcon, ColorHexa = CatHijas[i].ColorHexa, Tipo = CatHijas[i].Tipo, Indice = i });
                }
            }
            for (int i = 0; i < Ind.Count; i++)
            {
                if (object.Equals(Ind[i].Padre, iD))
                {
                    menuitemCollection.Add(new ItemsArbolSync() { Modelo = Ind[i].Modelo, Id = Ind[i].Id, Padre = Ind[i].Padre, ItemName = Ind[i].ItemName, Cumplimiento = Ind[i].Cumplimiento, ImageIcon = Ind[i].ImageIcon, ColorHexa = Ind[i].ColorHexa, Tipo = Ind[i].Tipo, Indice = i });
                }
            }
            return menuitemCollection;
        }

        /// <summary>
        /// Indicators (Tipo "1") open a detail page, and any other item loads or expands its
        /// children.
        /// </summary>
        private async void TreeView_ItemTapped(object sender, Syncfusion.XForms.TreeView.ItemTappedEventArgs e)
        {
            var ind = e.Node.Content as ItemsArbolSync;
            if (Equals(ind.Tipo, "1"))
            {
                idIndSeleccionado = ind.Id;

                InfoNavegacion info = new InfoNavegacion()
                {
                    IdModelo = IdModelo,
                    IdReferencia = ind.Id,
                    IdReferencia2 = "0",
                    TipoObjeto = "3",
                    TipoRelacion2 = "0",
                    IdRegistro = "0",
                    NombreObjeto = ind.ItemName,
                    Administrador = Administrador,
                    IdModeloSeleccionado = IdModeloSeleccionado,
                    IdGrupo = IdGrupo,
                    IdResponsable = IdResponsable
                };

                // Opens the indicator's detail tabs, passing TipoObjeto "3" and the page's model,
                // group and responsible ids.
                await Navigation.PushAsync(new Tabs.TabsDinamicos(info));
                // Hides the tree while away, because OnAppearing reloads everything when this page
                // shows again.
                searchBar.IsVisible = false;
                treeView.IsVisible = false;
                ActIndicador.IsVisible = true;
            }
            else
                ExecuteOnDemandLoading(e.Node);
        }

        #endregion

        /// <summary>
        /// Any exception, whether in the request, the deserialization or the tree building, ends in
        /// the retry message below.
        /// </summary>
        private async void Conexion()
        {
            try
            {
                CatPadre = new ObservableCollection<ItemsArbolSync>();
                CatHijas = new ObservableCollection<ItemsArbolSync>();
                Ind = new ObservableCollection<ItemsArbolSync>();

                var ModelosCount = OrganizacionesArbolSync.Modelos.Count;
                for (int c = 0; c < ModelosCount; c++)
                {
                    // Compares the model id without its first character and leading zeros: "M0012"
                    // gives "12", which matches an IdModelo of "12". The last match wins.
                    if (Equals(OrganizacionesArbolSync.Modelos[c].Id.Substring(1).TrimStart('0'), IdModelo))
                    {
                        Administrador = OrganizacionesArbolSync.Modelos[c].Administrador.ToString();
                    }
                }

                // Form fields expected by the service; Administrador is the value found above, or
                // the one from navigation if no model matched.
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                    new KeyValuePair<string, string>("v_l_Tipo", TipoObjeto),
                    new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                    new KeyValuePair<string, string>("v_l_Administrador", Administrador)
                });

                string rutaApi = "/wswelretro/wswelretro.asmx/Obtiene_Indicadores_App";
                var conexion = new ConexionWebService();
                // The service returns JSON text, which is mapped to IndicadoresRootObject.
                IndicadoresRootObject indicadoresRoot = JsonConvert.DeserializeObject<IndicadoresRootObject>(await conexion.ObtieneDatos(rutaApi, content, "Indicadores"));

                int CountInd = indicadoresRoot.data.Indicadores.Count;
                
                // With no rows, a warning popup opens and the page is popped, but the method goes
                // on and binds empty lists.
                if(CountInd == 0)
                {
                    MensajeNotificacion pantallaMensaje = new MensajeNotificacion("W", "No hay indicadores asociados al objeto seleccionado.");
                    await Navigation.PushPopupAsync(pantallaMensaje);
                    await Navigation.PopAsync();
                }
                
                for (int i = 0; i < CountInd; i++)
                {
                    var image = "folder_cerrado";
                    var tipo = indicadoresRoot.data.Indicadores[i].TIPO;
                    var iD = indicadoresRoot.data.Indicadores[i].IDIND;
                    var itemName = indicadoresRoot.data.Indicadores[i].NOMBREIND;
                    var padre = indicadoresRoot.data.Indicadores[i].IDCATPADRE;
                    var colorHexa = indicadoresRoot.data.Indicadores[i].ColorHexa;
                    var countCatHijos = indicadoresRoot.data.Indicadores[i].CountCatHijos;
                    var countIndHijos = indicadoresRoot.data.Indicadores[i].CountIndHijos;
                    var cumpInd = indicadoresRoot.data.Indicadores[i].CUMPINDICADOR;

                    // Child counts come back as strings, and any count other than "0" gives the
                    // folder icon for items with children.
                    if (!Equals(countCatHijos, "0") || !Equals(countIndHijos, "0"))
                    {
                        image = "folder_hijos";
                    }

                    // Root rows go to CatPadre (as indicators if type "1", else as categories) and
                    // nested categories go to CatHijas. A type "1" root is also added to Ind
                    // below.
                    if (Equals(tipo, "0") || Equals(padre, "C0"))
                    {
                        if (Equals(padre, "C0"))
                        {
                            if (Equals(tipo, "1"))
                            {
                                image = "indicadores";
                                CatPadre.Add(new ItemsArbolSync { Id = iD, ItemName = itemName, Padre = padre, Cumplimiento = cumpInd.ToString() + "%", ColorHexa = colorHexa, ImageIcon = image, Tipo = tipo, CountCatHijos = countCatHijos, CountIndHijos = countIndHijos, hasChildNodes = false });
                            }
                            else
                            {
                                CatPadre.Add(new ItemsArbolSync { Id = iD, ItemName = itemName, Padre = padre, ColorHexa = "White", ImageIcon = image, Tipo = tipo, CountCatHijos = countCatHijos, CountIndHijos = countIndHijos });
                            }
                        }
                        else
                        {
                            CatHijas.Add(new ItemsArbolSync { Id = iD, ItemName = itemName, Padre = padre, ColorHexa = "White", ImageIcon = image, Tipo = tipo, CountCatHijos = countCatHijos, CountIndHijos = countIndHijos });
                        }
                    }
                    if (Equals(tipo, "1"))
                    {
                        image = "indicadores";
                        Ind.Add(new ItemsArbolSync { Id = iD, ItemName = itemName, Padre = padre, Cumplimiento = cumpInd.ToString() + "%", ColorHexa = colorHexa, ImageIcon = image, Tipo = tipo, CountCatHijos = countCatHijos, CountIndHijos = countIndHijos, hasChildNodes = false });
                    }
                }

                // Picks the first non-empty list as the roots: CatPadre, then CatHijas, then Ind.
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
                    ImageNodeInfo = Ind;
                }

                treeView.ItemsSource = ImageNodeInfo;

                // Taken after binding, so it holds the nodes the tree built from ImageNodeInfo.
                Nodes = treeView.Nodes;

                // In eager mode the views stay hidden until ExecuteOnDemandLoading finishes a
                // node. In lazy mode the roots are shown at once.
                if (!cargarNiveles)
                {                
                    foreach (var item in treeView.Nodes)
                    {
                        ExecuteOnDemandLoading(item);
                    }
                }
                else
                {
                    ActIndicador.IsVisible = false;
                    searchBar.IsVisible = true;
                    treeView.IsVisible = true;
                }                                
            }
            catch (Exception)
            {
                // Shows the error text and the retry button in place of the tree.
                BusyIndicator.IsBusy = false;
                Mensaje.IsVisible = true;
                Mensaje.Text = "No fue posible obtener los indicadores";
                sfReintentar.IsVisible = true;
                return;
            }
        }

        /// <summary>
        /// Opens the model objects popup with this page's model ids, object type and admin flag.
        /// </summary>
        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.PushAsync(new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador));
        }

        /// <summary>
        /// Shows only the loading indicator, then reloads the data. This also runs on return from
        /// an indicator's detail page.
        /// </summary>
        protected override void OnAppearing()
        {
            ActIndicador.IsVisible = true;
            searchBar.IsVisible = false;
            treeView.IsVisible = false;

            Conexion();
            base.OnAppearing();
        }

        /// <summary>
        /// Puts the views back into the loading state and repeats the whole request.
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

        /// <summary>
        /// Copies the navigation identifiers; the data loads later, in OnAppearing.
        /// </summary>
        public Indicadores(InfoNavegacion info)
        {
            InitializeComponent();
            // Defaults to false (eager loading) when the preference has never been saved.
            cargarNiveles = Preferences.Get("CargarNiveles", false);
            IdModelo = info.IdModelo;
            IdReferencia = info.IdReferencia;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            TipoObjeto = info.TipoObjeto;
            Administrador = info.Administrador;
            IdGrupo = info.IdGrupo;
            IdResponsable = info.IdResponsable;
        }
    }
}
