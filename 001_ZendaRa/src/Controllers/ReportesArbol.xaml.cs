/*
 * Shows a tree of report folders and reports for one model and opens a tapped report in the system
 * browser. The tree is fetched from a web service each time the page appears. Conexion posts the
 * model, group and administrator values, sorts each returned row into root items, sub-folders or
 * reports, and binds the root list to the Syncfusion tree. ExecuteOnDemandLoading then fills a
 * node's children through GetSubMenu, which looks up rows whose Padre equals the node's Id. When
 * the CargarNiveles preference is false every level is loaded recursively at start and the last
 * tapped report is highlighted again; otherwise a folder's children load only when it is tapped.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfBusyIndicator.XForms;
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
    public partial class ReportesArbol : ContentPage
    {
        /// <summary>
        /// Rows whose IDPADRE is "C0", the usual root level; report rows (Tipo "1") are kept here
        /// only when RPT_HECHONET is "1".
        /// </summary>
        public ObservableCollection<ItemsArbolSync> CatPadre;
        /// <summary>
        /// Folder rows (Tipo "0") under a parent other than "C0"; GetSubMenu takes a node's
        /// sub-folders from here.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> CatHijas;
        /// <summary>
        /// Report rows (Tipo "1") with RPT_HECHONET "1", whatever their parent; GetSubMenu takes a
        /// node's reports from here. A top-level report of that kind is held both here and in
        /// CatPadre.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> Rep;
        /// <summary>
        /// The tree's node collection captured right after Conexion binds the full root list; the
        /// filter's deep search walks it.
        /// </summary>
        private TreeViewNodeCollection Nodes;
        /// <summary>
        /// The list bound while a filter is active: root matches, plus deeper matches appended by
        /// SearchIndNode when no root matches.
        /// </summary>
        private List<ItemsArbolSync> FilteredSource;
        /// <summary>
        /// From the CargarNiveles preference, default false. False loads every level recursively
        /// when the tree is built; true leaves each level to load when its node is tapped.
        /// </summary>
        public bool cargarNiveles;
        /// <summary>
        /// Id of the last tapped report; after an eager load BuscarEnNodo flags the node with this
        /// Id and scrolls to it.
        /// </summary>
        public string idSeleccionado;
        /// <summary>
        /// The full sorted root list set by each fetch; clearing the search text binds it again.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> ImageNodeInfo { get; set; }
        /// <summary>
        /// Model whose reports are fetched; sent to the service as v_l_IdModelo.
        /// </summary>
        public string IdModelo;
        public string TipoObjeto;
        public string IdModeloSeleccionado;
        public string Administrador;
        public string IdGrupo;
        public string IdUsuario;

        /// <summary>
        /// Uses the measured height of each node's template so rows size to their content; Handled
        /// tells the tree to apply this height instead of its default.
        /// </summary>
        private void TreeView_QueryNodeSize(object sender, QueryNodeSizeEventArgs e)
        {
            //get view heigh
            e.Height = e.GetActualNodeHeight();
            e.Handled = true;
        }

        /// <summary>
        /// Filters the tree by item name, case-insensitively, each time the search text changes.
        /// </summary>
        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            var text = e.NewTextValue;

            // Empty text restores the full root list; rebinding yields root nodes without
            // children, so each is loaded again.
            if (string.IsNullOrEmpty(text))
            {
                //Show full source as tree view item source
                treeView.ItemsSource = ImageNodeInfo;
                foreach (var child in treeView.Nodes)
                {
                    ExecuteOnDemandLoading(child);
                }
                return;
            }

            //Filter source based on matching item name
            FilteredSource = ImageNodeInfo.Where(x => x.ItemName.ToLower().Contains(e.NewTextValue.ToLower())).ToList();

            //Check any node has child nodes to locate matching item directly on child node
            if (FilteredSource.Count == 0)
            {
                // Only when no root name matches, the cached node tree is walked so that matching
                // items at deeper levels become the results. Example: typing "ven" with roots
                // "Compras" and "Ventas" keeps only "Ventas"; if no root contains "ven" but a
                // sub-folder "Inventario" does, that sub-folder is listed as a root of its own.
                foreach (var childNode in Nodes)
                {
                    SearchIndNode(childNode, text, sender);
                }
            }

            // The matches become top-level items; loading each again fills in its children from
            // the Padre lookup, so a matched folder still shows its contents.
            treeView.ItemsSource = FilteredSource;

            foreach (var child in treeView.Nodes)
            {
                ExecuteOnDemandLoading(child);
            }
        }

        /// <summary>
        /// Depth-first walk below one node, appending every descendant whose name contains the text
        /// (case-insensitive) to FilteredSource; a match does not stop the walk into its own
        /// children.
        /// </summary>
        private void SearchIndNode(TreeViewNode node, string inputText, object sender)
        {
            //Check childnodes has some nodes to verify matching item

            if (node.ChildNodes.Count < 0)
            {
                return;
            }

            foreach (var childNode in node.ChildNodes)
            {
                //For add filtered item into filtered collection
                if ((childNode.Content as ItemsArbolSync).ItemName.ToLower().Contains(inputText.ToLower()))
                {
                    FilteredSource.Add(childNode.Content as ItemsArbolSync);
                }

                //For search on next child level
                if (childNode.ChildNodes != null)
                {
                    SearchIndNode(childNode, inputText, sender);
                }
            }

        }

        /// <summary>
        /// Walks every node at every loaded depth and applies Buscar, so only nodes whose Id equals
        /// the text stay flagged and all others are cleared.
        /// </summary>
        private void BuscarEnNodo(TreeViewNodeCollection nodes, string inputText)
        {
            foreach (var childNode in nodes)
            {
                Buscar(inputText, childNode);

                if (childNode.HasChildNodes)
                {
                    BuscarEnNodo(childNode.ChildNodes, inputText);
                }
            }
        }
        /// <summary>
        /// Sets MatchingSearch on one node: true only when its Id equals the text exactly
        /// (case-sensitive), otherwise false, so an earlier highlight is removed. A match is
        /// scrolled into view, and empty text clears the flag.
        /// </summary>
        private void Buscar(string text, TreeViewNode treeViewNode)
        {
            if (string.IsNullOrEmpty(text))
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
                return;
            }

            if ((treeViewNode.Content as ItemsArbolSync).Id.Equals(text))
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
        /// True only when the node's content is an ItemsArbolSync whose HasChildNodes is true; any
        /// other content gives false. The sender is cast to TreeViewNode.
        /// </summary>
        bool CanExecuteOnDemandLoading(object sender)
        {
            if ((sender as TreeViewNode).Content is ItemsArbolSync arbolInfo)
            {
                if (arbolInfo.HasChildNodes)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Expands a node whose children already exist; otherwise builds them from GetSubMenu on
        /// the main thread. With cargarNiveles false each new child is loaded the same way, so one
        /// call on a root fills its whole subtree.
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
                // The expander animation runs while the children load and is switched off once
                // they are in place.
                node.ShowExpanderAnimation = true;

                var arbolInfo = (node.Content) as ItemsArbolSync;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Each level waits 100 ms before its children are filled, and a child's load
                    // is queued only after its parent's, so with eager loading a tree three levels
                    // deep takes at least about 300 ms to fill.
                    await Task.Delay(100);

                    var subMenus = GetSubMenu(arbolInfo.Id);
                    node.PopulateChildNodes(subMenus);

                    if (cargarNiveles == false)
                    {
                        foreach (var childNode in node.ChildNodes)
                        {
                            ExecuteOnDemandLoading(childNode);
                        }
                        // Runs after every node's children load, so the highlight of the last
                        // tapped report is reapplied across the tree as deeper levels appear.
                        if (idSeleccionado != null)
                            BuscarEnNodo(treeView.Nodes, idSeleccionado);

                        ActIndicador.IsVisible = false;
                        searchBar.IsVisible = true;
                        treeView.IsVisible = true;
                    }

                    // Only nodes that received children are expanded; a leaf stays collapsed.
                    if (subMenus.Count() > 0)
                    {
                        node.IsExpanded = true;
                    }

                    node.ShowExpanderAnimation = false;

                });

                // These run at once, before the queued load above, so the tree is visible while
                // children are still arriving.
                ActIndicador.IsVisible = false;
                searchBar.IsVisible = true;
                treeView.IsVisible = true;
            }
        }

        /// <summary>
        /// Builds the children of the node with the given Id: sub-folders from CatHijas, then
        /// reports from Rep whose Padre matches, each copied into a new item. All are then sorted
        /// together by name, so folders and reports interleave. Folder copies carry no
        /// RPT_HECHONET, and an unknown Id gives an empty list.
        /// </summary>
        public IEnumerable<ItemsArbolSync> GetSubMenu(string iD)
        {
            var SubMenuInfo = new ObservableCollection<ItemsArbolSync>();

            for (int i = 0; i < CatHijas.Count; i++)
            {
                // The static object.Equals compares strings by value and handles a null Padre
                // without throwing.
                if (Equals(CatHijas[i].Padre, iD))
                {
                    SubMenuInfo.Add(new ItemsArbolSync()
                    {
                        Modelo = CatHijas[i].Modelo,
                        Id = CatHijas[i].Id,
                        Padre = CatHijas[i].Padre,
                        ItemName = CatHijas[i].ItemName,
                        ImageIcon = CatHijas[i].ImageIcon,
                        ColorHexa = CatHijas[i].ColorHexa,
                        Tipo = CatHijas[i].Tipo
                    });
                }
            }

            for (int j = 0; j < Rep.Count; j++)
            {
                if (Equals(Rep[j].Padre, iD))
                {
                    SubMenuInfo.Add(new ItemsArbolSync()
                    {
                        Modelo = Rep[j].Modelo,
                        Id = Rep[j].Id,
                        Padre = Rep[j].Padre,
                        ItemName = Rep[j].ItemName,
                        ImageIcon = Rep[j].ImageIcon,
                        ColorHexa = Rep[j].ColorHexa,
                        RPT_HECHONET = Rep[j].RPT_HECHONET,
                        Tipo = Rep[j].Tipo
                    });
                }
            }

            return new ObservableCollection<ItemsArbolSync>(SubMenuInfo.OrderBy(i => i.ItemName));
        }

        /// <summary>
        /// Tipo "1" marks a report, which is opened in the browser; any other tap expands or loads
        /// the node.
        /// </summary>
        private async void TreeView_ItemTapped(object sender, Syncfusion.XForms.TreeView.ItemTappedEventArgs e)
        {
            var selectedItem = e.Node.Content as ItemsArbolSync;

            if (object.Equals(selectedItem.Tipo, "1")) //Reporte
            {
                idSeleccionado = selectedItem.Id;

                bool Prueba = Xamarin.Essentials.Preferences.Get("ConexionPrueba", false);

                string WebServer = null;
                string Directorio = null;

                string urlReporte;

                // The ConexionPrueba preference selects the second server and directory as stored;
                // otherwise the server is the TipoConexionApp prefix joined to Server.
                if (Prueba)
                {
                    WebServer = Xamarin.Essentials.Preferences.Get("Server2", null);
                    Directorio = Xamarin.Essentials.Preferences.Get("Directory2", null);
                }
                else
                {
                    WebServer = Xamarin.Essentials.Preferences.Get("TipoConexionApp", null) + Xamarin.Essentials.Preferences.Get("Server", null);
                    Directorio = Xamarin.Essentials.Preferences.Get("Directory", null);
                }

                string UsuarioActual = Xamarin.Essentials.Preferences.Get("UserName", null);

                // Reports with RPT_HECHONET "1" open wfrmReporteVista.aspx with the model, report
                // Id, current user and APP=1; others open wFrmReportListA.aspx without the user.
                // For Modelo "5" and Id "12" the query of the first is
                // Modal=1&IDMODELO=5&IDREPORTE=12&USUARIO=(user)&APP=1.
                if (object.Equals(selectedItem.RPT_HECHONET, "1"))
                    urlReporte = (WebServer + "/" + Directorio + "/Reportes/wfrmReporteVista.aspx?Modal=1&IDMODELO=" + selectedItem.Modelo + "&IDREPORTE=" + selectedItem.Id + "&USUARIO=" + UsuarioActual + "&APP=1");
                else
                    urlReporte = (WebServer + "/" + Directorio + "/Reportes/wFrmReportListA.aspx?Modal=1&IdModelo=" + selectedItem.Modelo + "&IdReporte=" + selectedItem.Id + "&BotonCerrar=0");

                // Of these fields only URL is read on this page.
                var info = new InfoNavegacion
                {
                    NavStack = Navigation.NavigationStack.Count,
                    IdModelo = selectedItem.IdModelo,
                    IdModeloSeleccionado = IdModeloSeleccionado,
                    TipoObjeto = TipoObjeto,
                    IdGrupo = IdGrupo,
                    IdUsuario = IdUsuario,
                    Administrador = Administrador,
                    URL = urlReporte
                };

                // The handler reloads the tree when ReportesDetalle sends "Conexion"; Conexion
                // unsubscribes as its first step, so each subscription serves a single reload.
                MessagingCenter.Subscribe<ReportesDetalle>(this, "Conexion", (rd) =>
                {
                    Conexion();
                });

                if (Device.RuntimePlatform == "iOS")
                {
                    MostrarCuboiOS(info.URL);
                }

                if (Device.RuntimePlatform == "Android")
                {
                    MostrarCuboAndroid(info);
                }

                // The tree is hidden behind the activity indicator; the next Conexion or node load
                // makes it visible again.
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
        /// Both platform methods open the URL in the system's preferred browser; this one takes the
        /// whole navigation info but reads only its URL.
        /// </summary>
        public async void MostrarCuboAndroid(InfoNavegacion info)
        {
            await Browser.OpenAsync(info.URL, BrowserLaunchMode.SystemPreferred);
        }

        public async void MostrarCuboiOS(string URL)
        {
            await Browser.OpenAsync(URL, BrowserLaunchMode.SystemPreferred);
        }

        /// <summary>
        /// Fetches the model's report catalogue, rebuilds the three lists and rebinds the tree; any
        /// exception is caught and turned into an on-page message.
        /// </summary>
        private async void Conexion()
        {
            try
            {

                MessagingCenter.Unsubscribe<ReportesDetalle>(this, "Conexion");
                // Fresh lists, so a reload never keeps rows from an earlier fetch.
                CatPadre = new ObservableCollection<ItemsArbolSync>();
                CatHijas = new ObservableCollection<ItemsArbolSync>();
                Rep = new ObservableCollection<ItemsArbolSync>();

                //Obtener Catalogo

                string web_service = "/wswelretro/wswelretro.asmx/Obtiene_Reportes_App";

                // Sent as form fields with parent "0", group and admin flag; the JSON reply is
                // read as ReportesData.
                var formContent = new FormUrlEncodedContent(new[]
                {

                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdCatPadre", "0"),
                    new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                    new KeyValuePair<string, string>("v_l_Administrador", Administrador)
                });

                ConexionWebService NuevaConexion = new ConexionWebService();
                string x = await NuevaConexion.ObtieneDatos(web_service, formContent, "Reportes");
                ReportesData Datos = JsonConvert.DeserializeObject<ReportesData>(x);
                int count = Datos.data.Reportes.Count;

                // With no rows a warning popup is shown and the page is popped; execution then
                // continues below and binds an empty list.
                if (count == 0)
                {

                    MensajeNotificacion page = new MensajeNotificacion("W", "No hay reportes asociados al modelo seleccionado.");
                    await Navigation.PushPopupAsync(page, true);
                    await Navigation.PopAsync();
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        // A folder gets "folder_hijos" when either child count differs from "0",
                        // else "folder_cerrado"; reports switch to "reportes" further down.
                        string Icono = "folder_cerrado";
                        var Tipo = Datos.data.Reportes[i].TIPO;
                        var CountHijos = Datos.data.Reportes[i].CountCatHijos;
                        var CountReportesHijos = Datos.data.Reportes[i].CountReportesHijos;

                        if (!object.Equals(CountHijos, "0") || !object.Equals(CountReportesHijos, "0"))
                            Icono = "folder_hijos";

                        // Sorts rows of Tipo "0" or under "C0". Rows under "C0" join CatPadre
                        // (reports only with RPT_HECHONET "1"); other folders join CatHijas.
                        // Example: a Tipo "0" row with IDPADRE "C3" goes to CatHijas; a Tipo "1"
                        // row with IDPADRE "C0" and RPT_HECHONET "1" goes to CatPadre and, below,
                        // to Rep as well.
                        if (object.Equals(Tipo, "0") || (object.Equals(Datos.data.Reportes[i].IDPADRE, "C0")))
                        {

                            if (object.Equals(Datos.data.Reportes[i].IDPADRE, "C0"))
                            {
                                if (object.Equals(Tipo, "1"))
                                {
                                    Icono = "reportes";

                                    if (object.Equals(Datos.data.Reportes[i].RPT_HECHONET, "1"))
                                    {
                                        CatPadre.Add(new ItemsArbolSync()
                                        {
                                            Modelo = Datos.data.Reportes[i].MODELO,
                                            Id = Datos.data.Reportes[i].ID,
                                            Padre = Datos.data.Reportes[i].IDPADRE,
                                            ItemName = Datos.data.Reportes[i].NODO,
                                            Tipo = Datos.data.Reportes[i].TIPO,
                                            CountCatHijos = Datos.data.Reportes[i].CountCatHijos,
                                            CountReportesHijos = Datos.data.Reportes[i].CountReportesHijos,
                                            ImageIcon = Icono,
                                            RPT_HECHONET = Datos.data.Reportes[i].RPT_HECHONET,
                                            ColorHexa = "White"
                                        });
                                    }

                                }
                                else
                                {
                                    CatPadre.Add(new ItemsArbolSync()
                                    {
                                        Modelo = Datos.data.Reportes[i].MODELO,
                                        Id = Datos.data.Reportes[i].ID,
                                        Padre = Datos.data.Reportes[i].IDPADRE,
                                        ItemName = Datos.data.Reportes[i].NODO,
                                        Tipo = Datos.data.Reportes[i].TIPO,
                                        CountCatHijos = Datos.data.Reportes[i].CountCatHijos,
                                        CountReportesHijos = Datos.data.Reportes[i].CountReportesHijos,
                                        ImageIcon = Icono,
                                        RPT_HECHONET = Datos.data.Reportes[i].RPT_HECHONET,
                                        ColorHexa = "White"
                                    });
                                }
                            }
                            else
                            {
                                CatHijas.Add(new ItemsArbolSync()
                                {
                                    Modelo = Datos.data.Reportes[i].MODELO,
                                    Id = Datos.data.Reportes[i].ID,
                                    Padre = Datos.data.Reportes[i].IDPADRE,
                                    ItemName = Datos.data.Reportes[i].NODO,
                                    Tipo = Datos.data.Reportes[i].TIPO,
                                    CountCatHijos = Datos.data.Reportes[i].CountCatHijos,
                                    CountReportesHijos = Datos.data.Reportes[i].CountReportesHijos,
                                    RPT_HECHONET = Datos.data.Reportes[i].RPT_HECHONET,
                                    ImageIcon = Icono,
                                    ColorHexa = "White"

                                });
                            }

                        }

                        // Independently of the branch above, reports with RPT_HECHONET "1" are
                        // added to Rep; reports without it enter no list and never appear in the
                        // tree.
                        if (object.Equals(Tipo, "1"))
                        {
                            Icono = "reportes";

                            if (object.Equals(Datos.data.Reportes[i].RPT_HECHONET, "1"))
                            {
                                Rep.Add(new ItemsArbolSync()
                                {
                                    Modelo = Datos.data.Reportes[i].MODELO,
                                    Id = Datos.data.Reportes[i].ID,
                                    Padre = Datos.data.Reportes[i].IDPADRE,
                                    ItemName = Datos.data.Reportes[i].NODO,
                                    Tipo = Datos.data.Reportes[i].TIPO,
                                    CountCatHijos = Datos.data.Reportes[i].CountCatHijos,
                                    CountReportesHijos = Datos.data.Reportes[i].CountReportesHijos,
                                    RPT_HECHONET = Datos.data.Reportes[i].RPT_HECHONET,
                                    ImageIcon = Icono,
                                    ColorHexa = "White"
                                });
                            }
                        }
                    }
                }

                // The root level is CatPadre when it has any rows, else all of CatHijas, else all
                // of Rep, each sorted by name.
                var nuevo = new ObservableCollection<ItemsArbolSync>(CatPadre.OrderBy(i => i.ItemName));
                var nuevo2 = new ObservableCollection<ItemsArbolSync>(CatHijas.OrderBy(i => i.ItemName));
                var nuevo3 = new ObservableCollection<ItemsArbolSync>(Rep.OrderBy(i => i.ItemName));

                if (nuevo.Count > 0)
                    ImageNodeInfo = nuevo;
                else if (nuevo2.Count > 0)
                    ImageNodeInfo = nuevo2;
                else
                    ImageNodeInfo = nuevo3;

                treeView.ItemsSource = ImageNodeInfo;
                // Captured for the filter's deep search.
                Nodes = treeView.Nodes;

                // Eager mode loads every root's subtree; lazy mode shows the roots at once and
                // leaves their children to taps.
                if (cargarNiveles == false)
                {
                    foreach (var child in treeView.Nodes)
                    {
                        ExecuteOnDemandLoading(child);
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
                // The busy indicator is hidden and the message label shows the failure text.
                BusyIndicator.IsVisible = false;
                Mensaje.Text = "No fue posible obtener los reportes";
            }
        }

        /// <summary>
        /// Opens the model selection popup with the current model ids, object type and admin flag.
        /// </summary>
        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.PushAsync(new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador));
        }

        /// <summary>
        /// Runs on every appearance, so the catalogue is fetched again each time; Conexion is async
        /// void, so base.OnAppearing runs before the fetch completes.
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
        /// Reads the CargarNiveles preference and copies the ids from the navigation info; the tree
        /// itself is loaded in OnAppearing.
        /// </summary>
        public ReportesArbol(InfoNavegacion info)
        {
            InitializeComponent();
            cargarNiveles = Xamarin.Essentials.Preferences.Get("CargarNiveles", false);

            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            // Fixed to "rep" here and passed on to the model popup and to each report's navigation
            // info.
            TipoObjeto = "rep";
            Administrador = info.Administrador;
            IdUsuario = info.IdUsuario;
            IdGrupo = info.IdGrupo;
        }
    }
}
