/*
 * Shows a model's cubes as a tree of folders and cubes, and opens a tapped cube in the system
 * browser. Each time the page appears, Conexion posts the model, group and administrator ids to a
 * web service. It sorts the returned rows into root items, child folders and cubes, binds the
 * roots and fills lower levels through ExecuteOnDemandLoading and GetSubMenu. The "CargarNiveles"
 * preference picks the mode: eager expansion of the whole tree when it is false, one level per tap
 * when it is true. Search filters by name, and the last tapped cube is highlighted by id after a
 * reload.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Syncfusion.TreeView.Engine;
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
    public partial class CubosArbol : ContentPage
    {
        /// <summary>
        /// Root-level items bound to the tree: the first non-empty list, sorted by name, of
        /// CatPadre, then CatHijas, then Cubo.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> ImageNodeInfo { get; set; }
        /// <summary>
        /// Rows whose Padre is "C0", both folders and cubes; rebuilt on every Conexion call.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> CatPadre;
        /// <summary>
        /// Folder rows (Tipo "0") whose Padre is not "C0"; GetSubMenu searches them for children.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> CatHijas;
        /// <summary>
        /// Every cube row (Tipo "1"), including any already in CatPadre, so a root cube can appear
        /// in both lists.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> Cubo;

        /// <summary>
        /// Node collection captured after the roots are bound in Conexion; the search falls back to
        /// it when no root name matches.
        /// </summary>
        TreeViewNodeCollection Nodes;
        /// <summary>
        /// Flat result list of the last non-empty search; its matches become the tree's roots.
        /// </summary>
        private List<ItemsArbolSync> FilteredSource;

        /// <summary>
        /// Read once in the constructor from the "CargarNiveles" preference. When false, every
        /// level is loaded eagerly; when true, children load only when a node is tapped.
        /// </summary>
        public bool cargarNiveles;

        /// <summary>
        /// Id of the last tapped cube. After a reload, BuscarEnNodo marks the node with this id and
        /// scrolls to it.
        /// </summary>
        public string idSeleccionado;
        public string IdModelo;
        public string TipoObjeto;
        public string IdModeloSeleccionado;
        public string Administrador;
        public string IdGrupo;
        public string IdUsuario;
        /// <summary>
        /// Lets each row take its measured height instead of a fixed row height.
        /// </summary>
        private void TreeView_QueryNodeSize(object sender, QueryNodeSizeEventArgs e)
        {
            e.Height = e.GetActualNodeHeight();
            e.Handled = true;
        }

        /// <summary>
        /// Opens the model-objects popup with the page's current model, type and administrator
        /// values.
        /// </summary>
        async void btnModelos_Clicked(Object sender, EventArgs e)
        {
            await PopupNavigation.PushAsync(new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador), true);
        }
        /// <summary>
        /// An empty query rebinds the full root list and reloads its children. Any other text
        /// replaces the roots with a flat list of matching items.
        /// </summary>
        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            string inputText = e.NewTextValue;
            if (string.IsNullOrEmpty(inputText))
            {
                treeView.ItemsSource = ImageNodeInfo;

                foreach (TreeViewNode node in treeView.Nodes)
                {
                    ExecuteOnDemandLoading(node);
                }

            }
            else
            {
                // Case-insensitive substring match on root names only; for example, "ven" matches
                // the root "Ventas".
                FilteredSource = ImageNodeInfo.Where(x => x.ItemName.ToLower().Contains(e.NewTextValue.ToLower())).ToList();

                // Only when no root matches are deeper levels searched. Only nodes that already
                // hold children are visited, so in per-tap mode unopened branches are never
                // reached.
                if (FilteredSource.Count == 0)
                {
                    foreach (TreeViewNode node in Nodes)
                    {
                        this.SearchIndNode(node, inputText, sender);
                    }
                }

                // Matches become the new roots, and each one gets its own children loaded as if it
                // were a top-level node.
                treeView.ItemsSource = FilteredSource;
                foreach (var node in treeView.Nodes)
                {
                    ExecuteOnDemandLoading(node);
                }
            }
        }

        /// <summary>
        /// Depth-first walk that appends every descendant whose name contains the text to
        /// FilteredSource, ignoring case. Matches are added in tree order, and a parent and its
        /// child can both be added.
        /// </summary>
        private void SearchIndNode(TreeViewNode node, string inputText, object sender)
        {
            if (node.ChildNodes.Count < 0)
            {
                return;
            }
            else
            {
                foreach (TreeViewNode item in node.ChildNodes)
                {
                    if ((item.Content as ItemsArbolSync).ItemName.ToLower().Contains(inputText.ToLower()))
                    {
                        FilteredSource.Add((item.Content as ItemsArbolSync));
                    }

                    if (item.ChildNodes != null)
                    {
                        SearchIndNode(item, inputText, sender);
                    }
                }
            }
        }

        /// <summary>
        /// Recursively applies Buscar to every node already in the tree, so exactly the nodes whose
        /// Id equals the text end up marked.
        /// </summary>
        private void BuscarEnNodo(TreeViewNodeCollection nodes, string inputText)
        {
            foreach (TreeViewNode innerNode in nodes)
            {
                Buscar(inputText, innerNode);

                if (innerNode.HasChildNodes)
                {
                    BuscarEnNodo(innerNode.ChildNodes, inputText);
                }
            }
        }

        /// <summary>
        /// Sets MatchingSearch on a single node: false for empty text, true only on an exact Id
        /// match. A match also scrolls that node to the top of the view.
        /// </summary>
        private void Buscar(string text, TreeViewNode treeViewNode)
        {
            if (string.IsNullOrEmpty(text))
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
            }
            else
            {
                if ((treeViewNode.Content as ItemsArbolSync).Id.Equals(text))
                {
                    (treeViewNode.Content as ItemsArbolSync).MatchingSearch = true;
                    object item = treeViewNode.Content;
                    treeView.BringIntoView(item, false, false, Syncfusion.XForms.TreeView.ScrollToPosition.Start);
                }
                else
                    (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
            }
        }

        /// <summary>
        /// True when the node's item reports HasChildNodes; this decides whether the node offers
        /// on-demand loading.
        /// </summary>
        private bool CanExecuteOnDemandLoading(object sender)
        {
            var MainInfo = (sender as TreeViewNode).Content as ItemsArbolSync;

            if (MainInfo.HasChildNodes)
                return true;

            return false;
        }
        /// <summary>
        /// Fills a node's children from the cached lists. In eager mode it recurses so the whole
        /// subtree loads.
        /// </summary>
        private void ExecuteOnDemandLoading(object obj)
        {
            var node = obj as TreeViewNode;
            // Children already present means this node was loaded earlier, so it is only expanded
            // and no duplicates are added.
            if (node.ChildNodes.Count > 0)
            {
                node.IsExpanded = true;
                return;
            }

            node.ShowExpanderAnimation = true;
            var arbolInfo = node.Content as ItemsArbolSync;

            // The population runs later on the UI thread, so this method returns before the
            // children exist.
            Device.BeginInvokeOnMainThread(async () =>
            {

                // Short delay before populating; ShowExpanderAnimation is true during this time.
                await Task.Delay(100);
                var menuInfo = GetSubMenu(arbolInfo.Id);
                node.PopulateChildNodes(menuInfo);

                // In eager mode each new child is loaded too, so one call on a root builds its
                // entire subtree. The last-tapped cube is then re-marked, and the tree is shown.
                if (!cargarNiveles)
                {
                    foreach (TreeViewNode childNode in node.ChildNodes)
                    {
                        ExecuteOnDemandLoading(childNode);
                    }

                    if (idSeleccionado != null)
                    {
                        BuscarEnNodo(treeView.Nodes, idSeleccionado);
                    }

                    ActIndicador.IsVisible = false;
                    searchBar.IsVisible = true;
                    treeView.IsVisible = true;
                }

                if (menuInfo.Count() > 0)
                {
                    node.IsExpanded = true;
                }
                node.ShowExpanderAnimation = false;
            });

            // Runs right away, before the queued population, so in per-tap mode the tree becomes
            // visible without waiting for children.
            ActIndicador.IsVisible = false;
            searchBar.IsVisible = true;
            treeView.IsVisible = true;
        }
        /// <summary>
        /// Collects copies of the items whose Padre equals iD: folders from CatHijas first, then
        /// cubes from Cubo. The result is sorted by name, so folders and cubes are interleaved. An
        /// empty result leaves the node collapsed.
        /// </summary>
        public IEnumerable<ItemsArbolSync> GetSubMenu(string iD)
        {
            ObservableCollection<ItemsArbolSync> subMenuInfo = new ObservableCollection<ItemsArbolSync>();

            for (int i = 0; i < CatHijas.Count; i++)
            {
                if (Equals(CatHijas[i].Padre, iD))
                {
                    subMenuInfo.Add(new ItemsArbolSync() { Modelo = CatHijas[i].Modelo, Id = CatHijas[i].Id, Padre = CatHijas[i].Padre, ItemName = CatHijas[i].ItemName, ImageIcon = CatHijas[i].ImageIcon, ColorHexa = CatHijas[i].ColorHexa, Tipo = CatHijas[i].Tipo });
                }
            }

            for (int i = 0; i < Cubo.Count; i++)
            {
                if (Equals(Cubo[i].Padre, iD))
                {
                    subMenuInfo.Add(new ItemsArbolSync() { Modelo = Cubo[i].Modelo, Id = Cubo[i].Id, Padre = Cubo[i].Padre, ItemName = Cubo[i].ItemName, ImageIcon = Cubo[i].ImageIcon, ColorHexa = Cubo[i].ColorHexa, Tipo = Cubo[i].Tipo });
                }
            }

            var subMenuInfoOrdenada = new ObservableCollection<ItemsArbolSync>(subMenuInfo.OrderBy(i => i.ItemName));

            return subMenuInfoOrdenada;
        }

        /// <summary>
        /// A tap on a cube (Tipo "1") opens it in the browser. A tap on any other item loads or
        /// expands that item's children.
        /// </summary>
        private async void TreeView_ItemTapped(object sender, Syncfusion.XForms.TreeView.ItemTappedEventArgs e)
        {
            var arbolinformation = e.Node.Content as ItemsArbolSync;

            try
            {
                if (Equals(arbolinformation.Tipo, "1"))
                {
                    idSeleccionado = arbolinformation.Id;

                    var conexionPrueba = Preferences.Get("ConexionPrueba", false);
                    string server = null;
                    string Directory = null;

                    // The "ConexionPrueba" preference chooses the alternate Server2/Directory2
                    // pair. Otherwise the server is the concatenation of "TipoConexionApp" and
                    // "Server".
                    if (conexionPrueba)
                    {
                        server = Preferences.Get("Server2", null);
                        Directory = Preferences.Get("Directory2", null);

                    }
                    else
                    {
                        server = Preferences.Get("TipoConexionApp", null) + Preferences.Get("Server", null);
                        Directory = Preferences.Get("Directory", null);
                    }

                    string URL;
                    double anchoPagina = Application.Current.MainPage.Width;
                    double altoPagina = Application.Current.MainPage.Height;

                    string Manufacturer = DeviceInfo.Manufacturer;

                    string device = "&device=0";

                    // The viewer page is told device=1 only when the manufacturer is exactly
                    // "Apple"; every other device sends 0.
                    if (string.Equals(Manufacturer, "Apple"))
                    {
                        device = "&device=1";
                    }


                    // The viewer URL is the server, then the directory, then the cube page. Its
                    // query carries the cube, model, user and group ids and the page size in
                    // device-independent units.
                    URL = server + "/" + Directory + "/Cubos/wfrmVisualizacionCubo.aspx?APP=1&IdCubo=" + arbolinformation.Id + "&IdModelo=" + IdModelo + "&IdUsuario=" + IdUsuario + "&IdGrupo=" + IdGrupo + "&Width=" + anchoPagina.ToString() + "&Height=" + altoPagina.ToString() + device;

                    InfoNavegacion infoNavegacion = new InfoNavegacion
                    {
                        NavStack = Navigation.NavigationStack.Count,
                        IdModelo = arbolinformation.IdModelo,
                        IdModeloSeleccionado = IdModeloSeleccionado,
                        TipoObjeto = TipoObjeto,
                        IdGrupo = IdGrupo,
                        IdUsuario = IdUsuario,
                        Administrador = Administrador,
                        URL = URL


                    };

                    // When a CubosDetalle page sends "Conexion", the tree is reloaded. Conexion
                    // unsubscribes first, so each subscription triggers at most one reload.
                    MessagingCenter.Subscribe<CubosDetalle>(this, "Conexion", (rd) =>
                    {
                        Conexion();
                    });


                    // The iOS and Android branches both open the same URL in the system browser;
                    // other platforms open nothing.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        MostrarCuboiOS(URL);

                    }
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        MostrarCuboAndroid(infoNavegacion);

                    }

                    // Hides the tree behind the busy indicator. The next OnAppearing reloads the
                    // tree, and ExecuteOnDemandLoading shows it again.
                    this.searchBar.IsVisible = false;
                    this.treeView.IsVisible = false;
                    ActIndicador.IsVisible = true;
                }
                else
                {
                    this.ExecuteOnDemandLoading(e.Node);
                }

            }
            catch (Exception ex)
            {

            }

        }
        /// <summary>
        /// Uses only the URL from the navigation info.
        /// </summary>
        public async void MostrarCuboAndroid(InfoNavegacion info)
        {

            await Xamarin.Essentials.Browser.OpenAsync(info.URL, Xamarin.Essentials.BrowserLaunchMode.SystemPreferred);

        }
        public async void MostrarCuboiOS(string URL)
        {

            await Xamarin.Essentials.Browser.OpenAsync(URL, Xamarin.Essentials.BrowserLaunchMode.SystemPreferred);

        }
        /// <summary>
        /// Reloads all cube data from the web service and rebuilds the tree. It runs on every
        /// OnAppearing.
        /// </summary>
        private async void Conexion()
        {

            try
            {
                // Removes any reload subscription added by an earlier tap, so repeated taps do not
                // stack handlers.
                MessagingCenter.Unsubscribe<CubosDetalle>(this, "Conexion");

                // The lists are rebuilt from scratch on each call, so earlier data never mixes
                // with new rows.
                CatPadre = new ObservableCollection<ItemsArbolSync>();
                CatHijas = new ObservableCollection<ItemsArbolSync>();
                Cubo = new ObservableCollection<ItemsArbolSync>();

                string UriConexion = "/wswelretro/wswelretro.asmx/Obtiene_Cubos_App";

                var httpMessageContent = new FormUrlEncodedContent(new[]
                {
            new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
            new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
            new KeyValuePair<string, string>("v_l_Administrador", Administrador)
            });


                ConexionWebService conexionWebService = new ConexionWebService();

                string Json = await conexionWebService.ObtieneDatos(UriConexion, httpMessageContent, "Cubos");
                CubosRoot baseDeDatosModelo = JsonConvert.DeserializeObject<CubosRoot>(Json);

                int TamañoRoot = baseDeDatosModelo.data.Table.Count;




                // With no rows the user gets a warning popup, and the page pops itself off the
                // navigation stack.
                if (Equals(TamañoRoot, 0))
                {
                    MensajeNotificacion mensajeNotificacion = new MensajeNotificacion("W", "No hay cubos asociados al modelo seleccionado.");
                    await Navigation.PushPopupAsync(mensajeNotificacion, true);
                    await Navigation.PopAsync();
                }
                else
                {
                    for (int j = 0; j < TamañoRoot; j++)
                    {
                        var iconCubo = "folder_cerrado";
                        var tipoNodo = baseDeDatosModelo.data.Table[j].Tipo.ToString();

                        // A row under "C0" goes to CatPadre and gets the "cubos" icon if it is a
                        // cube. A folder under anything else goes to CatHijas. Cubes outside "C0"
                        // reach only the Cubo branch below.
                        if (Equals(tipoNodo, "0") || Equals(baseDeDatosModelo.data.Table[j].Padre, "C0"))
                        {

                            if (Equals(baseDeDatosModelo.data.Table[j].Padre, "C0"))
                            {
                                if (Equals(tipoNodo, "1"))
                                {
                                    iconCubo = "cubos";
                                    CatPadre.Add(new ItemsArbolSync() { Modelo = IdModelo, Id = baseDeDatosModelo.data.Table[j].Nodo, Padre = baseDeDatosModelo.data.Table[j].Padre, ItemName = baseDeDatosModelo.data.Table[j].Nombre, Tipo = baseDeDatosModelo.data.Table[j].Tipo.ToString(), ImageIcon = iconCubo, ColorHexa = "White" });

                                }
                                else
                                {
                                    CatPadre.Add(new ItemsArbolSync() { Modelo = IdModelo, Id = baseDeDatosModelo.data.Table[j].Nodo, Padre = baseDeDatosModelo.data.Table[j].Padre, ItemName = baseDeDatosModelo.data.Table[j].Nombre, Tipo = baseDeDatosModelo.data.Table[j].Tipo.ToString(), ImageIcon = iconCubo, ColorHexa = "White" });

                                }


                            }
                            else
                            {

                                CatHijas.Add(new ItemsArbolSync() { Modelo = IdModelo, Id = baseDeDatosModelo.data.Table[j].Nodo, Padre = baseDeDatosModelo.data.Table[j].Padre, ItemName = baseDeDatosModelo.data.Table[j].Nombre, Tipo = baseDeDatosModelo.data.Table[j].Tipo.ToString(), ImageIcon = iconCubo, ColorHexa = "White" });

                            }



                        }
                        // Every cube, at any depth, is also added to Cubo; GetSubMenu finds cube
                        // children there.
                        if (Equals(tipoNodo, "1"))
                        {
                            iconCubo = "cubos";

                            Cubo.Add(new ItemsArbolSync() { Modelo = IdModelo, Id = baseDeDatosModelo.data.Table[j].Nodo, Padre = baseDeDatosModelo.data.Table[j].Padre, ItemName = baseDeDatosModelo.data.Table[j].Nombre, Tipo = baseDeDatosModelo.data.Table[j].Tipo.ToString(), ImageIcon = iconCubo, ColorHexa = "White" });

                        }

                    }

                }

                var datosOrdePadre = new ObservableCollection<ItemsArbolSync>(CatPadre.OrderBy(i => i.ItemName));
                var datosOrdeHija = new ObservableCollection<ItemsArbolSync>(CatHijas.OrderBy(i => i.ItemName));
                var datosOrdeCubo = new ObservableCollection<ItemsArbolSync>(Cubo.OrderBy(i => i.ItemName));
                // Fallback order for roots: if no row hangs from "C0", the child folders become
                // the roots. Only when there are no folders either do the cubes become the roots.
                if (datosOrdePadre.Count > 0)
                {
                    ImageNodeInfo = datosOrdePadre;
                }
                else if (datosOrdeHija.Count > 0)
                {
                    ImageNodeInfo = datosOrdeHija;
                }
                else
                {
                    ImageNodeInfo = datosOrdeCubo;
                }


                treeView.ItemsSource = ImageNodeInfo;

                Nodes = treeView.Nodes;

                // In eager mode each root is expanded fully. In per-tap mode only the roots are
                // shown, and the indicator is hidden here.
                if (!cargarNiveles)
                {
                    foreach (TreeViewNode node in treeView.Nodes)
                    {
                        ExecuteOnDemandLoading(node);
                    }
                }
                else
                {
                    ActIndicador.IsVisible = false;
                    searchBar.IsVisible = true;
                    treeView.IsVisible = true;

                }




            }
            catch (Exception e)
            {
                // On any failure the busy indicator is hidden and an error message replaces the
                // tree.
                BusyIndicator.IsVisible = false;
                Mensaje.Text = "No fue posible obtener los cubos";
            }
        }

        /// <summary>
        /// Shows the loading indicator and starts the reload. Conexion is async void, so
        /// base.OnAppearing runs before the data arrives.
        /// </summary>
        protected override void OnAppearing()
        {
            ActIndicador.IsVisible = true;
            this.searchBar.IsVisible = false;
            this.treeView.IsVisible = false;
            Conexion();
            base.OnAppearing();

        }
        /// <summary>
        /// Copies the navigation ids into fields that later form the web service request, the cube
        /// URL and the popup arguments. It also fixes the loading mode for the page's lifetime.
        /// </summary>
        public CubosArbol(InfoNavegacion info)
        {
            InitializeComponent();
            cargarNiveles = Preferences.Get("CargarNiveles", false);
            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            TipoObjeto = info.TipoObjeto;
            Administrador = info.Administrador;
            IdUsuario = info.IdUsuario;
            IdGrupo = info.IdGrupo;
        }
    }
}
