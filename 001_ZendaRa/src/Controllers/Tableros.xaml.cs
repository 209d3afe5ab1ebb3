/*
 * Loads a model's dashboard catalogue from a web service and shows it as a tree of categories and
 * dashboards that can be filtered by text. OnAppearing hides the tree and calls Conexion, which
 * sorts each entry into root items (CatPadre), child categories (CatHijas) or dashboards (Tab),
 * then binds the first non-empty sorted list as the tree's roots. ExecuteOnDemandLoading builds
 * each node's children through GetSubMenu by matching parent Ids against CatHijas and Tab. When
 * the CargarNiveles preference is off, every level loads at once and the last tapped dashboard is
 * highlighted again; when it is on, branches load only when tapped. Tapping a dashboard opens a
 * modal detail page with a URL built from stored connection preferences.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using IconApp;
using Newtonsoft.Json;
using Plugin.Badge.Abstractions;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.TreeView.Engine;
using Syncfusion.XForms.TreeView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tableros : ContentPage
    {
        /// <summary>
        /// Root items bound to the tree; the filter searches this list first, and it is bound again
        /// when the filter text is cleared.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> ImageNodeInfo { get; set; }
        /// <summary>
        /// Entries whose parent is "C0". A root-level dashboard is added here and also to Tab.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> CatPadre;
        /// <summary>
        /// Category entries (Tipo "0") whose parent is not "C0"; GetSubMenu looks up child
        /// categories here.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> CatHijas;
        /// <summary>
        /// Every entry with Tipo "1", whatever its parent; GetSubMenu looks up child dashboards
        /// here.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> Tab;
        /// <summary>
        /// Captured right after the roots are bound in Conexion; SearchIndNode walks these nodes
        /// when no root name matches the filter.
        /// </summary>
        private TreeViewNodeCollection Nodes;
        /// <summary>
        /// Results of the current filter. SearchIndNode appends nested matches to it before it is
        /// bound.
        /// </summary>
        private List<ItemsArbolSync> FilteredSource;
        /// <summary>
        /// Read from the "CargarNiveles" preference in the constructor; false means all levels are
        /// loaded eagerly.
        /// </summary>
        public bool cargarNiveles = false;
        /// <summary>
        /// Id of the last tapped dashboard; after a reload, BuscarEnNodo uses it to highlight and
        /// scroll to that item.
        /// </summary>
        public string idSeleccionado;
        public string IdModelo;
        public string TipoObjeto;
        public string IdModeloSeleccionado;
        /// <summary>
        /// Set from the navigation info, then overwritten in Conexion from the matching model; it
        /// is posted to the web service and passed on to other pages.
        /// </summary>
        public string Administrador;
        public string IdGrupo;
        public string IdUsuario;

        #region Altura de los nodos del TreeView
        /// <summary>
        /// Uses the measured height so each row fits its content; Handled tells the tree to apply
        /// this size.
        /// </summary>
        private void TreeView_QueryNodeSize(object sender, QueryNodeSizeEventArgs e)
        {
            e.Height = e.GetActualNodeHeight();
            e.Handled = true;
        }
        #endregion

        #region Búsqueda en el TreeView
        /// <summary>
        /// Empty text restores the full root list. Otherwise roots are matched case-insensitively
        /// on ItemName, and loaded descendants are searched only when no root matches. For example,
        /// "ven" against roots "Ventas" and "Compras" yields just "Ventas" and skips the
        /// descendants. After rebinding, the children of each shown node are loaded again through
        /// ExecuteOnDemandLoading.
        /// </summary>
        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            string newValue = e.NewTextValue;
            if (String.IsNullOrEmpty(newValue))
            {
                treeView.ItemsSource = ImageNodeInfo;
                foreach (var node in treeView.Nodes)
                {
                    ExecuteOnDemandLoading(node);
                }
                return;
            }
            FilteredSource = ImageNodeInfo.Where(x => x.ItemName.ToLower().Contains(e.NewTextValue.ToLower())).ToList();
            if (FilteredSource.Count == 0)
            {
                foreach (var child in Nodes)
                {
                    SearchIndNode(child, newValue, sender);
                }
            }
            treeView.ItemsSource = FilteredSource;
            foreach (var node in treeView.Nodes)
            {
                ExecuteOnDemandLoading(node);
            }
        }

        // Método para buscar coincidencias en los nodos hijos
        private void SearchIndNode(TreeViewNode node, string inputText, object sender)
        {
            if (node.ChildNodes.Count < 0)
            {
                return;
            }
            else
            {
                foreach (var child in node.ChildNodes)
                {
                    if ((child.Content as ItemsArbolSync).ItemName.ToLower().Contains(inputText.ToLower()))
                    {
                        FilteredSource.Add((child.Content as ItemsArbolSync));
                    }
                    if (child.ChildNodes != null)
                    {
                        SearchIndNode(child, inputText, sender);
                    }
                }
            }
        }
        /// <summary>
        /// Applies Buscar to every node at every depth, so each visited item's MatchingSearch flag
        /// is either set or cleared.
        /// </summary>
        private void BuscarEnNodo(TreeViewNodeCollection nodes, string inputText)
        {
            foreach (var node in nodes)
            {
                Buscar(inputText, node);

                // Recursive call if node has child nodes.
                if (node.HasChildNodes)
                {
                    BuscarEnNodo(node.ChildNodes, inputText);
                }
            }
        }

        // Highlight matching nodes.
        private void Buscar(string text, TreeViewNode treeViewNode)
        {
            if (string.IsNullOrEmpty(text))
            {
                ((ItemsArbolSync)treeViewNode.Content).MatchingSearch = false;
                return;
            };

            if (((ItemsArbolSync)treeViewNode.Content).Id.Equals(text))
            {
                ((ItemsArbolSync)treeViewNode.Content).MatchingSearch = true;
                // Scroll to the matching item
                var node = treeViewNode.Content;
                treeView.BringIntoView(node);
            }
            else
            {
                ((ItemsArbolSync)treeViewNode.Content).MatchingSearch = false;
            }
        }
        #endregion

        #region Populate Childnodes
        /// <summary>
        /// Reports the HasChildNodes flag of the node's item.
        /// </summary>
        private bool CanExecuteOnDemandLoading(object sender)
        {
            if ((((TreeViewNode)sender).Content as ItemsArbolSync).HasChildNodes)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A node that already has children is only expanded. Otherwise its children are built from
        /// GetSubMenu on the UI thread after a 100 ms delay. With eager loading, each new child is
        /// loaded the same way, so the whole tree fills in level by level.
        /// </summary>
        private void ExecuteOnDemandLoading(object obj)
        {
            var node = obj as TreeViewNode;
            // Returning here means repeated calls from filtering or taps expand the node without
            // populating it again.
            if (node.ChildNodes.Count > 0)
            {
                node.IsExpanded = true;
                return;
            }

            node.ShowExpanderAnimation = true;
            var arbolInfo = node.Content as ItemsArbolSync;
            // The lambda is queued, so this method returns before the children exist; recursive
            // calls queue more work instead of nesting.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(100);
                var item = GetSubMenu(arbolInfo.Id);
                node.PopulateChildNodes(item);
                // In eager mode, the first completed load hides the indicator and shows the tree
                // while deeper levels keep loading; each completion also re-applies the highlight.
                if (cargarNiveles == false)
                {
                    foreach (TreeViewNode child in node.ChildNodes)
                    {
                        ExecuteOnDemandLoading(child);
                    }
                    if (idSeleccionado != null)
                    {
                        BuscarEnNodo(treeView.Nodes, idSeleccionado);
                    }
                    ActIndicador.IsVisible = false;
                    searchBar.IsVisible = true;
                    treeView.IsVisible = true;
                }
                // Leaf nodes stay collapsed.
                if (item.Count() > 0)
                {
                    node.IsExpanded = true;
                }
                node.ShowExpanderAnimation = false;

            });
        }

        /// <summary>
        /// Collects child categories and then dashboards whose Padre equals iD, copying them into
        /// new items without the child counts. The result is sorted by ItemName, so categories and
        /// dashboards end up interleaved. For example, a category "Zeta" and a dashboard "Alfa"
        /// under the same parent come back as Alfa, Zeta.
        /// </summary>
        public IEnumerable<ItemsArbolSync> GetSubMenu(string iD)
        {
            var menuCategory = new ObservableCollection<ItemsArbolSync>();
            for (int i = 0; i < CatHijas.Count; i++)
            {
                // object.Equals compares the string values, so a null Padre matches only a null
                // iD.
                if (object.Equals(CatHijas[i].Padre, iD))
                {
                    menuCategory.Add(new ItemsArbolSync() { Modelo = CatHijas[i].Modelo, Id = CatHijas[i].Id, Padre = CatHijas[i].Padre, ItemName = CatHijas[i].ItemName, ImageIcon = CatHijas[i].ImageIcon, ColorHexa = CatHijas[i].ColorHexa, Tipo = CatHijas[i].Tipo });
                }
            }
            for (int i = 0; i < Tab.Count; i++)
            {
                if (object.Equals(Tab[i].Padre, iD))
                {
                    menuCategory.Add(new ItemsArbolSync() { Modelo = Tab[i].Modelo, Id = Tab[i].Id, Padre = Tab[i].Padre, ItemName = Tab[i].ItemName, ImageIcon = Tab[i].ImageIcon, ColorHexa = Tab[i].ColorHexa, Tipo = Tab[i].Tipo });
                }
            }
            return new ObservableCollection<ItemsArbolSync>(menuCategory.OrderBy(i => i.ItemName));
        }
        #endregion

        #region Accion al tocar cualquier nodo del TreeView
        /// <summary>
        /// A dashboard (Tipo "1") opens the detail page; any other item loads its branch.
        /// </summary>
        private async void TreeView_ItemTapped(object sender, Syncfusion.XForms.TreeView.ItemTappedEventArgs e)
        {
            var tappedItemInfo = e.Node.Content as ItemsArbolSync;
            if (object.Equals(tappedItemInfo.Tipo, "1"))
            {
                idSeleccionado = tappedItemInfo.Id;
                // The ConexionPrueba preference selects the Server2, Directory2 and User2 keys.
                // Otherwise the stored TipoConexionApp value is prefixed to Server.
                bool conexionPrueba = Preferences.Get("ConexionPrueba", false);
                string server = null;
                string directory = null;
                string usuario = null;
                if (conexionPrueba)
                {
                    server = Preferences.Get("Server2", null);
                    directory = Preferences.Get("Directory2", null);
                    usuario = Preferences.Get("User2", null);
                }
                else
                {
                    server = Preferences.Get("TipoConexionApp", null) + Preferences.Get("Server", null);
                    directory = Preferences.Get("Directory", null);
                    usuario = Preferences.Get("UserName", null);
                }
                // Query values are joined as plain strings: the dashboard Id and model, the user
                // name, and this page's user and group ids.
                string url = server + "/" + directory + "/Dashboards/wfrmViewDashB.aspx?dashboardId=" + tappedItemInfo.Id + "&IdModelo=" + tappedItemInfo.Modelo + "&UserName=" + usuario + "&IdUsuario=" + IdUsuario + "&IdGrupo=" + IdGrupo;
                InfoNavegacion info = new InfoNavegacion { NavStack = Navigation.NavigationStack.Count, IdModelo = tappedItemInfo.IdModelo, IdModeloSeleccionado = IdModeloSeleccionado, TipoObjeto = TipoObjeto, URL = url, Administrador = Administrador, IdGrupo = IdGrupo, IdUsuario = IdUsuario };
                // OnAppearing reloads the list once the detail closes, by its close button or by Back.
                await Navigation.PushModalAsync(new NavigationPage(new TablerosDetalle(info)));
                // Shows the loading view so the old tree stays hidden until Conexion binds it
                // again.
                ActIndicador.IsVisible = true;
                searchBar.IsVisible = false;
                treeView.IsVisible = false;
            }
            else
            {
                ExecuteOnDemandLoading(e.Node);
            }
        }
        #endregion

        #region Conexion al WS
        /// <summary>
        /// Declared async void, so callers cannot await it. Any failure during the request,
        /// deserialization or tree building ends in the catch block below. The three lists are
        /// recreated on every call, so reloading from OnAppearing does not duplicate entries.
        /// </summary>
        private async void Conexion()
        {
            try
            {
                #region Inicializacion
                CatPadre = new ObservableCollection<ItemsArbolSync>();
                CatHijas = new ObservableCollection<ItemsArbolSync>();
                Tab = new ObservableCollection<ItemsArbolSync>();
                #endregion

                #region obtencion de información
                // Compares a model Id with its first character and leading zeros removed, so
                // "M0042" matches IdModelo "42". If several models match, the last one wins.
                int countModelos = OrganizacionesArbolSync.Modelos.Count;
                for (int i = 0; i < countModelos; i++)
                {
                    if (object.Equals(OrganizacionesArbolSync.Modelos[i].Id.Substring(1).TrimStart(new Char[] { '0' }), IdModelo))
                    {
                        Administrador = OrganizacionesArbolSync.Modelos[i].Administrador.ToString();
                    }
                }

                // Posts the model, group and administrator flag; IdCatPadre "0" is sent with every
                // request.
                string path = "/wswelretro/wswelretro.asmx/Obtiene_Tableros_App";
                FormUrlEncodedContent content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdCatPadre", "0"),
                    new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                    new KeyValuePair<string, string>("v_l_Administrador", Administrador)
                });
                ConexionWebService cs = new ConexionWebService();
                TablerosData data = JsonConvert.DeserializeObject<Model.TablerosData>(await cs.ObtieneDatos(path, content, "Tableros"));
                int cantidadTableros = data.data.Tableros.Count;
                // With no dashboards, a warning popup is shown and the page is popped.
                if (object.Equals(cantidadTableros, 0))
                {
                    MensajeNotificacion info = new MensajeNotificacion("W", "No hay tableros asociados al modelo seleccionado.");
                    await Navigation.PushPopupAsync(info, true);
                    await Navigation.PopAsync();
                }
                // The icon starts as "folder_cerrado" and becomes "folder_hijos" when either count
                // differs from "0". For example, CountCatHijos "0" with CountTableroHijos "2"
                // gives "folder_hijos".
                for (int i = 0; i < cantidadTableros; i++)
                {
                    string icono = "folder_cerrado";
                    string tipo = data.data.Tableros[i].TIPO;
                    string countHijos = data.data.Tableros[i].CountCatHijos;
                    string countTableros = data.data.Tableros[i].CountTableroHijos;
                    if (!object.Equals(countHijos, "0") || !object.Equals(countTableros, "0"))
                    {
                        icono = "folder_hijos";
                    }
                    // Categories and root-level entries go to CatPadre or CatHijas. Dashboards
                    // that are neither root nor category skip this block and go only to Tab.
                    if (object.Equals(tipo, "0") || object.Equals(data.data.Tableros[i].IDPADRE, "C0"))
                    {
                        if (object.Equals(data.data.Tableros[i].IDPADRE, "C0"))
                        {
                            // Both branches add the same item, except that a root dashboard gets
                            // the "dashboard" icon.
                            if (object.Equals(tipo, "1"))
                            {
                                icono = "dashboard";
                                CatPadre.Add(new ItemsArbolSync() { Modelo = data.data.Tableros[i].MODELO, Id = data.data.Tableros[i].ID, Padre = data.data.Tableros[i].IDPADRE, ItemName = data.data.Tableros[i].NODO, Tipo = data.data.Tableros[i].TIPO, CountCatHijos = data.data.Tableros[i].CountCatHijos, CountTableroHijos = data.data.Tableros[i].CountTableroHijos, ImageIcon = icono, ColorHexa = "White" });
                            }
                            else
                            {
                                CatPadre.Add(new ItemsArbolSync() { Modelo = data.data.Tableros[i].MODELO, Id = data.data.Tableros[i].ID, Padre = data.data.Tableros[i].IDPADRE, ItemName = data.data.Tableros[i].NODO, Tipo = data.data.Tableros[i].TIPO, CountCatHijos = data.data.Tableros[i].CountCatHijos, CountTableroHijos = data.data.Tableros[i].CountTableroHijos, ImageIcon = icono, ColorHexa = "White" });
                            }
                        }
                        else
                        {
                            CatHijas.Add(new ItemsArbolSync() { Modelo = data.data.Tableros[i].MODELO, Id = data.data.Tableros[i].ID, Padre = data.data.Tableros[i].IDPADRE, ItemName = data.data.Tableros[i].NODO, Tipo = data.data.Tableros[i].TIPO, CountCatHijos = data.data.Tableros[i].CountCatHijos, CountTableroHijos = data.data.Tableros[i].CountTableroHijos, ImageIcon = icono, ColorHexa = "White" });
                        }
                    }
                    // Every dashboard lands in Tab, including root ones already added to CatPadre.
                    if(object.Equals(tipo, "1"))
                    {
                        icono = "dashboard";
                        Tab.Add(new ItemsArbolSync() { Modelo = data.data.Tableros[i].MODELO, Id = data.data.Tableros[i].ID, Padre = data.data.Tableros[i].IDPADRE, ItemName = data.data.Tableros[i].NODO, Tipo = data.data.Tableros[i].TIPO, CountCatHijos = data.data.Tableros[i].CountCatHijos, CountTableroHijos = data.data.Tableros[i].CountTableroHijos, ImageIcon = icono, ColorHexa = "White" });
                    }
                }
                #endregion

                var All = new ObservableCollection<ItemsArbolSync>(CatPadre.OrderBy(i => i.ItemName));
                var AllCatHijas = new ObservableCollection<ItemsArbolSync>(CatHijas.OrderBy(i => i.ItemName));
                var AllTab = new ObservableCollection<ItemsArbolSync>(Tab.OrderBy(i => i.ItemName));

                // Falls back from roots to child categories to dashboards, so a catalogue without
                // "C0" entries still shows a tree.
                if (All.Count > 0)
                {
                    ImageNodeInfo = All;
                }
                else if (AllCatHijas.Count > 0)
                {
                    ImageNodeInfo = AllCatHijas;
                }
                else
                {
                    ImageNodeInfo = AllTab;
                }
                treeView.ItemsSource = ImageNodeInfo;
                // Kept for SearchIndNode's fallback search.
                Nodes = treeView.Nodes;
                // In lazy mode, the tree is revealed here, because ExecuteOnDemandLoading only
                // reveals it in eager mode.
                if (cargarNiveles == false)
                {
                    foreach (var node in treeView.Nodes)
                    {
                        ExecuteOnDemandLoading(node);
                    }
                }
                else
                {
                    searchBar.IsVisible = true;
                    treeView.IsVisible = true;
                    ActIndicador.IsVisible = false;
                }
            }
            catch (Exception)
            {
                // On failure, the busy indicator is replaced by the error message and the retry
                // button.
                BusyIndicator.IsVisible = false;
                Mensaje.Text = "No fue posible obtener los tableros";
                Mensaje.IsVisible = true;
                btnReintentar.IsVisible = true;
            }
        }
        #endregion

        #region Acción al tocar el botón de modelos
        /// <summary>
        /// Opens the model-objects popup with the page's current ids and administrator flag.
        /// </summary>
        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.PushAsync(new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador), true);
        }
        #endregion
        /// <summary>
        /// Restores the busy state and hides the error before loading again.
        /// </summary>
        private void btnReintentar_Clicked(object sender, EventArgs e)
        {
            BusyIndicator.IsVisible = true;
            btnReintentar.IsVisible = false;
            Mensaje.IsVisible = false;
            Conexion();
        }
        /// <summary>
        /// Reloads the catalogue every time the page appears, including on return from the detail
        /// modal.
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
        /// Only stores the navigation values and the loading mode; the data itself is fetched in
        /// OnAppearing. TipoObjeto is always "tab" for this page.
        /// </summary>
        public Tableros(InfoNavegacion info)
        {
            InitializeComponent();
            cargarNiveles = Preferences.Get("CargarNiveles", false);
            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            TipoObjeto = "tab";
            Administrador = info.Administrador;
            IdGrupo = info.IdGrupo;
            IdUsuario = info.IdUsuario;
        }
    }
}
