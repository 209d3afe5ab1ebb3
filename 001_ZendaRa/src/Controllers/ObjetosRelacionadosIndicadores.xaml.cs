/*
 * Loads the indicators linked to an object from a web service and shows them in a Syncfusion tree,
 * grouped under one parent node per linked model. On every appearance the page reads its
 * parameters from the hosting ObjetosRelacionadosTabs, and Conexion builds two flat lists: parents
 * in ObjPadre and children in ObjHijos. Children are attached to a parent lazily by
 * ExecuteOnDemandLoading, which matches each child's NombreModelo against the parent's ItemName
 * through GetSubMenu. The search bar filters the roots by name, and tapping an indicator opens
 * TabsDinamicos for the related object. The loading indicator, search bar and tree visibility are
 * switched between the loading, error and ready states.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.Tabs;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Syncfusion.TreeView.Engine;
using Syncfusion.XForms.BadgeView;
using Syncfusion.XForms.TreeView;
using System;
using System.Collections;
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
    public partial class ObjetosRelacionadosIndicadores : ContentPage
    {
        /// <summary>
        /// Parent rows, one per distinct linked model id; these become the tree roots.
        /// </summary>
        ObservableCollection<ItemsArbolSync> ObjPadre { get; set; }
        /// <summary>
        /// Indicator rows in arrival order; GetSubMenu scans them to find a parent's children.
        /// </summary>
        ObservableCollection<ItemsArbolSync> ObjHijos { get; set; }

        /// <summary>
        /// Unfiltered root source; the filter falls back to it when the search text is cleared.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> ImageNodeInfo { get; set; }

        private void TreeView_QueryNodeSize(object sender, QueryNodeSizeEventArgs e)
        {
            // Sizes each row to its content rather than a fixed height.
            e.Height = e.GetActualNodeHeight();
            e.Handled = true;
        }

        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            string inputText = e.NewTextValue;
            if (string.IsNullOrEmpty(inputText))
            {
                // Clearing the search restores the full root list, whose nodes are rebuilt and
                // need their children loaded again.
                treeView.ItemsSource = ImageNodeInfo;
                foreach (TreeViewNode node in treeView.Nodes)
                {
                    ExecuteOnDemandLoading(node);
                }
            }
            else
            {
                // Case-insensitive substring match on root names only; for example "ven" matches a
                // parent named "Ventas".
                FilteredSource = ImageNodeInfo.Where(x => x.ItemName.ToLower().Contains(e.NewTextValue.ToLower())).ToList();
                // When no parent matches, the search goes down into the loaded children held in
                // Nodes, and the matching indicators become the new roots.
                if (FilteredSource.Count == 0)
                {
                    foreach (var node in Nodes)
                    {
                        SearchIndNode(node, inputText, sender);
                    }
                }
                treeView.ItemsSource = FilteredSource;

                // Each visible root is expanded or gets its children loaded, as in the unfiltered
                // view.
                foreach (TreeViewNode node in treeView.Nodes)
                {
                    ExecuteOnDemandLoading(node);
                }
            }
        }

        void SearchIndNode(TreeViewNode node, string inputText, object sender)
        {
            if (node.ChildNodes.Count < 0)
            {
                return;
            }

            foreach (var nod in node.ChildNodes)
            {
                // Same case-insensitive substring test as the root filter, applied to every
                // descendant; matches are appended to FilteredSource.
                if ((nod.Content as ItemsArbolSync).ItemName.ToLower().Contains(inputText.ToLower()))
                {
                    FilteredSource.Add(nod.Content as ItemsArbolSync);
                }

                if (nod.ChildNodes != null)
                {
                    SearchIndNode(nod, inputText, sender);
                }
            }
        }

        /// <summary>
        /// Read from the "CargarNiveles" preference, false by default; when false, every level is
        /// loaded and expanded automatically.
        /// </summary>
        public bool cargarNiveles;
        /// <summary>
        /// idReferenciaVinculado of the last tapped item; after a reload, matching nodes are
        /// highlighted and scrolled into view.
        /// </summary>
        public string idSeleccionado;
        public string TipoObjeto = null;
        public string IdReferencia = null;
        public string IdReferencia2 = null;
        public string IdRegistro = null;
        public string IdModelo = null;
        public string IdModeloSeleccionado = null;
        public string IdGrupo = null;
        public string Administrador = null;
        public string IdResponsable = null;
        /// <summary>
        /// Root node collection captured after the data load; the filter's child search starts from
        /// it.
        /// </summary>
        private TreeViewNodeCollection Nodes;
        /// <summary>
        /// Rebuilt on every non-empty search; it holds matching roots, or matching children when no
        /// root matched.
        /// </summary>
        private List<ItemsArbolSync> FilteredSource;

        public ObjetosRelacionadosIndicadores()
        {
            InitializeComponent();
            cargarNiveles = Preferences.Get("CargarNiveles", false);
        }
        /// <summary>
        /// Depth-first walk that runs Buscar on every node at every level, so all nodes are reset
        /// or marked, not only the first match.
        /// </summary>
        private void BuscarEnNodo(TreeViewNodeCollection nodes, string inputText)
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

        private void Buscar(string text, TreeViewNode treeViewNode)
        {
            // An empty id clears the highlight instead of matching.
            if (string.IsNullOrEmpty(text))
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
                return;
            }

            // Exact equality on the linked reference id, not a substring; parent rows carry "-1"
            // so they only match that value.
            if ((treeViewNode.Content as ItemsArbolSync).idReferenciaVinculado.Equals(text))
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = true;
                var itemToScroll = treeViewNode.Content;
                // Scrolls only as far as needed to make the matching row visible, without
                // animation.
                treeView.BringIntoView(itemToScroll, false, false, Syncfusion.XForms.TreeView.ScrollToPosition.MakeVisible);
            }
            else
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
            }
        }

        private void ExecuteOnDemandLoading(object obj)
        {
            var node = obj as TreeViewNode;
            // Nodes whose children are already populated are just expanded, which avoids adding
            // the same children twice.
            if (node.ChildNodes.Count > 0)
            {
                node.IsExpanded = true;
                return;
            }

            node.ShowExpanderAnimation = true;

            var arbolInfo = node.Content as ItemsArbolSync;

            // Population runs on the UI thread after a short delay, so each node is filled in its
            // own later callback rather than inline.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(100);
                // An empty list is returned when no child has this node's name as its
                // NombreModelo; the node then stays collapsed.
                var list = GetSubMenu(arbolInfo.ItemName);

                node.PopulateChildNodes(list);
                // In automatic mode, each new child is loaded the same way, and the previous
                // selection is searched for again across the whole tree.
                if (!cargarNiveles)
                {
                    foreach (TreeViewNode nod in node.ChildNodes)
                    {
                        ExecuteOnDemandLoading(nod);
                    }

                    if (idSeleccionado != null)
                    {
                        BuscarEnNodo(treeView.Nodes, idSeleccionado);
                    }
                }

                if (list.Count() > 0)
                {
                    node.IsExpanded = true;
                }

                // Each finished callback switches the page to its ready state, so the tree appears
                // as soon as the first node is filled.
                node.ShowExpanderAnimation = false;
                ActIndicador.IsVisible = false;
                searchBar.IsVisible = true;
                treeView.IsVisible = true;
            });
        }

        /// <summary>
        /// Linear scan of ObjHijos that returns copies of the children whose NombreModelo equals
        /// nombre. NombreModelo itself isn't copied, so a copy shown as a root after filtering gets
        /// no children of its own.
        /// </summary>
        public IEnumerable<ItemsArbolSync> GetSubMenu(string nombre)
        {
            ObservableCollection<ItemsArbolSync> ItemsS = new ObservableCollection<ItemsArbolSync>();
            for (int x = 0; x < ObjHijos.Count; x++)
            {
                if (Equals(ObjHijos[x].NombreModelo, nombre))
                {
                    ItemsS.Add(new ItemsArbolSync()
                    {
                        ItemName = ObjHijos[x].ItemName,
                        ColorHexa = ObjHijos[x].ColorHexa,
                        ImageIcon = ObjHijos[x].ImageIcon,
                        Cumplimiento = ObjHijos[x].Cumplimiento.ToString(),
                        FlechaDireccion = ObjHijos[x].FlechaDireccion,
                        DireccionRelacion = ObjHijos[x].DireccionRelacion,
                        PosicionIcono = ObjHijos[x].PosicionIcono,
                        idReferenciaVinculado = ObjHijos[x].idReferenciaVinculado,
                        idModeloVinculado = ObjHijos[x].idModeloVinculado,
                        idReferencia = ObjHijos[x].idReferencia,
                        IdModelo = ObjHijos[x].IdModelo,
                        Tipo = ObjHijos[x].Tipo,
                        VerBoxPosicionIcono = ObjHijos[x].VerBoxPosicionIcono
                    });
                }
            }
            return ItemsS;
        }

        async void TreeView_ItemTapped(object sender, Syncfusion.XForms.TreeView.ItemTappedEventArgs e)
        {
            var arbolInfo = e.Node.Content as ItemsArbolSync;
            // Kept so the selection can be highlighted when the page reloads on return.
            idSeleccionado = arbolInfo.idReferenciaVinculado;

            // Only indicator rows open a detail page; taps on model rows only record the
            // selection.
            if (Equals(arbolInfo.Tipo, "objeto"))
            {
                string IdReferenciaM = null;
                string IdModeloM = null;

                // Direction "0" opens the linked object; any other value opens the referencing
                // object instead, matching the arrow direction chosen in Conexion.
                if (Equals(arbolInfo.DireccionRelacion, "0"))
                {
                    IdReferenciaM = arbolInfo.idReferenciaVinculado;
                    IdModeloM = arbolInfo.idModeloVinculado;
                }
                else
                {
                    IdReferenciaM = arbolInfo.idReferencia;
                    IdModeloM = arbolInfo.IdModelo;
                }

                InfoNavegacion tabInfo = new InfoNavegacion()
                {
                    NavStack = Navigation.NavigationStack.Count,
                    IdModelo = IdModeloM,
                    IdModeloSeleccionado = IdModeloSeleccionado,
                    TipoObjeto = "3",
                    IdReferencia = IdReferenciaM,
                    IdReferencia2 = IdReferencia2,
                    IdRegistro = IdRegistro,
                    IdGrupo = IdGrupo,
                    Administrador = Administrador

                };

                await Navigation.PushAsync(new TabsDinamicos(tabInfo));

                // Puts the page back in its loading state while the pushed page is shown;
                // OnAppearing reloads the data when it returns.
                searchBar.IsVisible = false;
                treeView.IsVisible = false;
                ActIndicador.IsVisible = true;
            }
        }

        /// <summary>
        /// async void, so callers don't wait: any failure is handled only by the catch below. The
        /// collections are recreated on each call, so a retry or reappearance replaces the old
        /// data.
        /// </summary>
        async void Conexion()
        {
            try
            {
                ObjPadre = new ObservableCollection<ItemsArbolSync>();
                ObjHijos = new ObservableCollection<ItemsArbolSync>();

                string ruta = "/wswelretro/wswelretro.asmx/Obtiene_Objetos_Relacionados_App";
                // Form-encoded POST fields read from the tabs host in OnAppearing.
                var valores = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                    new KeyValuePair<string, string>("v_l_Tipo", TipoObjeto)
                });

                ConexionWebService conn = new ConexionWebService();
                var resulta = await conn.ObtieneDatos(ruta, valores, "Objetos Relacionados");
                ObjetosRelacionadosModelRoot or = JsonConvert.DeserializeObject<ObjetosRelacionadosModelRoot>(resulta);

                int cantRegistros = or.data.Indicadores.Count;

                // With no records, the busy indicator stops and a message is shown; the empty root
                // list is still assigned below.
                if (Equals(cantRegistros, 0))
                {
                    BusyIndicator.IsBusy = false;
                    Mensaje.IsVisible = true;
                    Mensaje.Text = "No hay indicadores asociados";
                }
                else
                {
                    for (int i = 0; i < cantRegistros; i++)
                    {
                        string img = "Modelos";

                        string direccion = or.data.Indicadores[i].DIRECCIONRELACION.ToString();
                        string flechaDireccion = "flecha_derecha";
                        string idModeloVinculado = or.data.Indicadores[i].IDMODELO_VINCULADO.ToString();
                        string posIcono = "1";

                        // Direction "1" draws a left arrow with icon position "0"; any other value
                        // keeps the right arrow and position "1".
                        if (Equals(direccion, "1"))
                        {
                            flechaDireccion = "flecha_izquierda";
                            posIcono = "0";
                        }

                        // Parents are deduplicated by linked model id. For example, three records
                        // with IDMODELO_VINCULADO 5 and name "Ventas" give one parent "Ventas" and
                        // three children.
                        if (!ObjPadre.Any(p => Equals(p.idModeloVinculado, idModeloVinculado)))
                        {
                            ObjPadre.Add(new ItemsArbolSync()
                            {
                                idModeloVinculado = or.data.Indicadores[i].IDMODELO_VINCULADO.ToString(),
                                idReferenciaVinculado = "-1",
                                ItemName = or.data.Indicadores[i].NOMBRE_MODELO,
                                ColorHexa = "#FFFFFF",
                                ImageIcon = img,
                                Tipo = "modelo",
                                VerBoxPosicionIcono = false
                            });
                        }

                        ObjHijos.Add(new ItemsArbolSync()
                        {
                            idModeloVinculado = or.data.Indicadores[i].IDMODELO_VINCULADO.ToString(),
                            idReferenciaVinculado = or.data.Indicadores[i].IDREFERENCIA_VINCULADO.ToString(),
                            IdModelo = or.data.Indicadores[i].IDMODELO.ToString(),
                            idReferencia = or.data.Indicadores[i].IDREFERENCIA.ToString(),
                            ItemName = or.data.Indicadores[i].NOMBRE_OBJETO,
                            ColorHexa = or.data.Indicadores[i].COLORHEXA,
                            ImageIcon = "indicadores",
                            NombreModelo = or.data.Indicadores[i].NOMBRE_MODELO,
                            Cumplimiento = or.data.Indicadores[i].PORCENTAJE.ToString("0.00")+"%",
                            DireccionRelacion = direccion,
                            FlechaDireccion = flechaDireccion,
                            PosicionIcono = posIcono,
                            Tipo = "objeto",
                            VerBoxPosicionIcono = true
                        });
                    }
                }

                ImageNodeInfo = ObjPadre;
                treeView.ItemsSource = ImageNodeInfo;

                // Captured right after the roots are bound so the filter can reach the loaded
                // children later.
                Nodes = treeView.Nodes;
                if (!cargarNiveles)
                {
                    foreach (TreeViewNode node in treeView.Nodes)
                    {
                        ExecuteOnDemandLoading(node);
                    }
                }
                else
                {
                    // With on-demand loading off, only the roots are shown, and children load
                    // through ExecuteOnDemandLoading on other paths such as the filter.
                    ActIndicador.IsVisible = false;
                    searchBar.IsVisible = true;
                    treeView.IsVisible = true;
                }
            }
            catch (Exception)
            {
                BusyIndicator.IsVisible = false;
                btnReintentar.IsVisible = true;
                Mensaje.IsVisible = true;
                Mensaje.Text = "No fue posible obtener los indicadores";
            }
        }

        private void btnReintentar_Clicked(object sender, EventArgs e)
        {
            ActIndicador.IsVisible = true;
            Mensaje.IsVisible = false;
            btnReintentar.IsVisible = false;
            searchBar.IsVisible = false;
            treeView.IsVisible = false;
            BusyIndicator.IsBusy = true;
            BusyIndicator.IsVisible = true;
            // Reruns the whole load with the parameters already read in OnAppearing.
            Conexion();
        }

        protected override void OnAppearing()
        {
            ActIndicador.IsVisible = true;
            Mensaje.IsVisible = false;
            btnReintentar.IsVisible = false;
            searchBar.IsVisible = false;
            treeView.IsVisible = false;
            BusyIndicator.IsBusy = true;
            BusyIndicator.IsVisible = true;

            // The page must be hosted directly by ObjetosRelacionadosTabs; otherwise tabs is null
            // and the reads below throw.
            var tabs = Parent as ObjetosRelacionadosTabs;

            TipoObjeto = tabs.TipoObjeto;
            IdModelo = tabs.IdModelo;
            IdReferencia = tabs.IdReferencia;
            IdReferencia2 = tabs.IdReferencia2;
            IdRegistro = tabs.IdRegistro;
            IdModeloSeleccionado = tabs.IdModeloSeleccionado;
            Administrador = tabs.Administrador;
            IdGrupo = tabs.IdGrupo;
            IdResponsable = tabs.IdResponsable;

            // Runs on every appearance, including returns from TabsDinamicos, so the list is
            // always fetched again.
            Conexion();

            base.OnAppearing();
        }
    }
}
