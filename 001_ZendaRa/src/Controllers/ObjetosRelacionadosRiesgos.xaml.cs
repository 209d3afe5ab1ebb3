/*
 * Fetches the risks related to an object from a web service and shows them in a tree, grouped
 * under the model each risk is linked to. OnAppearing copies the request ids from the parent tabs
 * page and calls Conexion, which builds ObjPadre (one root per linked model) and ObjHijos (one
 * entry per risk) and sets the roots as the tree source. ExecuteOnDemandLoading fills each node's
 * children through GetSubMenu, which matches risks to a root by model name. When the CargarNiveles
 * preference is false, every level is loaded and expanded at once, and the last tapped item is
 * flagged again. The search bar filters by name by swapping the tree source and then reloading the
 * children.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using System.Collections.ObjectModel;
using ZendaRa.Model;

using Syncfusion.XForms.TreeView;
using Syncfusion.SfBusyIndicator.XForms;
using System.Linq;
using Newtonsoft.Json;
using Xamarin.Essentials;
using ZendaRa.Conexiones;
using System.Net.Http;
using ZendaRa.Tabs;
using System.Collections;
using Syncfusion.TreeView.Engine;
using System.Threading.Tasks;

namespace ZendaRa.Controllers
{
    public partial class ObjetosRelacionadosRiesgos : ContentPage
    {
        /// <summary>
        /// Captured after the first load in Conexion. The text filter walks it for nested matches
        /// when no root name matches.
        /// </summary>
        private TreeViewNodeCollection Nodes;
        /// <summary>
        /// Root items, one for each distinct linked model id.
        /// </summary>
        private ObservableCollection<ItemsArbolSync> ObjPadre { get; set; }
        /// <summary>
        /// Every risk row from the response. GetSubMenu picks from it by NombreModelo to build
        /// child nodes.
        /// </summary>
        private ObservableCollection<ItemsArbolSync> ObjHijos { get; set; }

        /// <summary>
        /// Unfiltered root source, restored when the search text is cleared.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> ImageNodeInfo { get; set; }

        private List<ItemsArbolSync> FilteredSource;
        /// <summary>
        /// Read from preferences in the constructor. When false, all child levels are loaded
        /// automatically.
        /// </summary>
        public bool cargarNiveles;
        /// <summary>
        /// Name of the last tapped item. After an automatic load, BuscarEnNodo flags the node with
        /// this exact name and scrolls to it.
        /// </summary>
        public string idSeleccionado;

        /// <summary>
        /// Copied from the parent tabs page in OnAppearing. TipoObjeto, IdModelo and IdReferencia
        /// are posted to the web service.
        /// </summary>
        public string TipoObjeto;
        public string IdReferencia;
        public string IdReferencia2;
        public string IdModelo;
        public string IdModeloSeleccionado;
        public string Administrador;
        public string IdGrupo;
        /// <summary>
        /// Gives each row its content-driven height instead of a fixed one.
        /// </summary>
        void TreeView_QueryNodeSize(object sender, QueryNodeSizeEventArgs e)
        {
            e.Height = e.GetActualNodeHeight();
            e.Handled = true;
        }

        void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text restores the full root list. Any other text is matched case-insensitively
            // against root names. Changing ItemsSource rebuilds the nodes, so children are loaded
            // again for every new root.
            string filter = e.NewTextValue;
            if (string.IsNullOrEmpty(filter))
            {
                this.treeView.ItemsSource = ImageNodeInfo;

                foreach (TreeViewNode node1 in treeView.Nodes)
                {
                    this.ExecuteOnDemandLoading(node1);
                }

            }
            else
            {

                this.FilteredSource = ImageNodeInfo.Where(x => x.ItemName.ToLower().Contains(e.NewTextValue.ToLower())).ToList();

                // When no root name matches, the captured nodes are searched recursively and
                // matching descendants become flat roots. For example, text "caída" that matches
                // no model name but does match a risk named "Caída de altura" gives a one-item
                // list holding that risk.
                if (FilteredSource.Count == 0)
                {



                    {
                        foreach (TreeViewNode node in Nodes)
                        {
                            SearchIndNode(node, filter, sender);
                        }
                    }

                }

                this.treeView.ItemsSource = FilteredSource;

                foreach (TreeViewNode node1 in treeView.Nodes)
                {
                    this.ExecuteOnDemandLoading(node1);
                }
            }
        }

        /// <summary>
        /// Depth-first walk that appends each descendant whose lowercased name contains the
        /// lowercased text. It adds to FilteredSource, so that list must already exist.
        /// </summary>
        void SearchIndNode(TreeViewNode node, string inputText, object sender)
        {
            if (node.ChildNodes.Count < 0)
            {
                return;
            }

            foreach (TreeViewNode childNode in node.ChildNodes)
            {
                //Converting the node content into ItemsArbolSync (Node source)
                ItemsArbolSync imageDetails = childNode.Content as ItemsArbolSync;

                if (imageDetails.ItemName.ToLower().Contains(inputText.ToLower()))
                {
                    FilteredSource.Add(childNode.Content as ItemsArbolSync);


                }

                if (childNode.ChildNodes != null)
                {
                    this.SearchIndNode(childNode, inputText, sender);
                }
            }
        }

        /// <summary>
        /// Applies Buscar to every node and, recursively, to its descendants, so only nodes whose
        /// name equals the text stay flagged.
        /// </summary>
        private void BuscarEnNodo(TreeViewNodeCollection nodes, string inputText)
        {
            foreach (TreeViewNode node in nodes)
            {
                Buscar(inputText, node);

                if (node.HasChildNodes)
                {
                    BuscarEnNodo(node.ChildNodes, inputText);
                }
            }
        }

        /// <summary>
        /// Unlike the filter, this is an exact, case-sensitive comparison. Clearing MatchingSearch
        /// on non-matches keeps an earlier highlight from remaining.
        /// </summary>
        private void Buscar(string text, TreeViewNode treeViewNode)
        {
            if (string.IsNullOrEmpty(text))
            {
                ((ItemsArbolSync)treeViewNode.Content).MatchingSearch = false;

                return;
            }
            //If the text matches with node item name, the node is marked and brought into view.
            if (((ItemsArbolSync)treeViewNode.Content).ItemName.Equals(text))
            {
                ((ItemsArbolSync)treeViewNode.Content).MatchingSearch = true;
                object item = treeViewNode.Content;
                treeView.BringIntoView(item);
            }
            else
            {

                ((ItemsArbolSync)treeViewNode.Content).MatchingSearch = false;

            }
        }

        /// <summary>
        /// A node that already has children is just expanded. Otherwise its children are built from
        /// ObjHijos by its ItemName.
        /// </summary>
        void ExecuteOnDemandLoading(object obj)
        {
            TreeViewNode node = obj as TreeViewNode;
            if (node.ChildNodes.Count > 0)
            {

                node.IsExpanded = true;
            }
            else
            {

                node.ShowExpanderAnimation = true;
                //Converting the node content into ItemsArbolSync (Node source)
                ItemsArbolSync arbolInfo = node.Content as ItemsArbolSync;

                // Population is queued on the main thread after a 100 ms delay, so this method
                // returns before the children exist.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(100);
                    //Checks the perticualar node details and load or add the child nodes to Treeview
                    var items = GetSubMenu(arbolInfo.ItemName);

                    node.PopulateChildNodes(items);

                    // With automatic loading on, the method recurses into each new child.
                    // Recursion ends where GetSubMenu returns no items for a child's name.
                    if (cargarNiveles.Equals(false))
                    {
                        foreach (TreeViewNode node1 in node.ChildNodes)
                        {
                            this.ExecuteOnDemandLoading(node1);
                        }

                        if (idSeleccionado != null)
                        {
                            BuscarEnNodo(treeView.Nodes, idSeleccionado);
                        }
                    }


                    //Expands the perticular node when its child nodes are loaded
                    if (items.Count() > 0)
                    {
                        // Only nodes that actually received children are expanded, so leaf risks
                        // stay collapsed.
                        node.IsExpanded = true;
                    }
                    //Hide the expander animation once loading is done
                    node.ShowExpanderAnimation = false;
                    // The tree and search bar are revealed as soon as any node finishes loading.
                    ActIndicador.IsVisible = false;
                    searchBar.IsVisible = true;
                    treeView.IsVisible = true;

                });
            }
        }

        /// <summary>
        /// Linear scan of ObjHijos that returns new items copied from the rows whose NombreModelo
        /// equals the name. An unmatched name yields an empty collection. Roots match because
        /// Conexion sets their ItemName to the model name.
        /// </summary>
        public IEnumerable<ItemsArbolSync> GetSubMenu(string nombre)
        {

            ObservableCollection<ItemsArbolSync> SubMenus = new ObservableCollection<ItemsArbolSync>();

            for (int i = 0; i < ObjHijos.Count; i++)
            {
                if (!Equals(ObjHijos[i].NombreModelo, nombre))
                    continue;
                else
                    SubMenus.Add(new ItemsArbolSync { ItemName = ObjHijos[i].ItemName, ColorHexa = ObjHijos[i].ColorHexa, ImageIcon = ObjHijos[i].ImageIcon, ProbabilidadAbsoluto = ObjHijos[i].ProbabilidadAbsoluto, RiesgoAbsoluto = ObjHijos[i].RiesgoAbsoluto, SeveridadAbsoluto = ObjHijos[i].SeveridadAbsoluto, FlechaDireccion = ObjHijos[i].FlechaDireccion, DireccionRelacion = ObjHijos[i].DireccionRelacion, PosicionIcono = ObjHijos[i].PosicionIcono, idReferenciaVinculado = ObjHijos[i].idReferenciaVinculado, idModeloVinculado = ObjHijos[i].idModeloVinculado, idReferencia = ObjHijos[i].idReferencia, IdModelo = ObjHijos[i].IdModelo, Tipo = ObjHijos[i].Tipo, VerBoxPosicionIcono = ObjHijos[i].VerBoxPosicionIcono });
            }

            return SubMenus;
        }
        /// <summary>
        /// Only records the tapped name, for highlighting on the next automatic load.
        /// </summary>
        async void TreeView_ItemTapped(object sender, Syncfusion.XForms.TreeView.ItemTappedEventArgs e)
        {

            ItemsArbolSync arbolInfo = e.Node.Content as ItemsArbolSync;

            idSeleccionado = arbolInfo.ItemName;
        }

        /// <summary>
        /// Runs on each page appearance and each retry, rebuilding both lists from scratch.
        /// </summary>
        async void Conexion()
        {
            try
            {
                ObjPadre = new ObservableCollection<ItemsArbolSync>();
                ObjHijos = new ObservableCollection<ItemsArbolSync>();

                String url = "/wswelretro/wswelretro.asmx/Obtiene_Objetos_Relacionados_App";

                FormUrlEncodedContent fnameData = new FormUrlEncodedContent(new[]
                {
                   new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                   new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                   new KeyValuePair<string, string>("v_l_Tipo",TipoObjeto)
                });

                //Almacena lo devuelto por el webservice
                var response = String.Empty;
                response =  await new ConexionWebService().ObtieneDatos(url, fnameData, "Objetos Relacionados");

                // Deserialized straight into the root model. Any missing data field throws and
                // falls through to the catch block.
                var model = JsonConvert.DeserializeObject<ObjetosRelacionadosModelRoot>(response);

                //**********************************Riesgos*********************************************
                int Count = model.data.Riesgos.Count;

                // With no risks, a message is shown, and the tree still receives an empty root
                // list below.
                if (Count.Equals(0))
                {
                    BusyIndicator.IsVisible = false;
                    Mensaje.IsVisible = true;
                    Mensaje.Text = "No hay riesgos asociados";
                }
                else
                {
                    for (var j = 0; j < Count; j++)
                    {
                        var icon = "Modelos";
                        // DIRECCIONRELACION "1" gives a left arrow and icon position "0". Any
                        // other value keeps the right arrow and position "1".
                        var direccionRelacion = model.data.Riesgos[j].DIRECCIONRELACION.ToString();
                        var flechaDireccion = "flecha_derecha";

                        var idModeloVinculado = model.data.Riesgos[j].IDMODELO_VINCULADO.ToString();
                        var posicion = "1";

                        if (direccionRelacion.Equals("1"))
                        {

                            flechaDireccion = "flecha_izquierda";
                            posicion = "0";
                        }


                        // Roots are deduplicated by linked model id, so ten risks under two models
                        // give two roots and ten children.
                        if (!ObjPadre.Any(p => p.idModeloVinculado == idModeloVinculado))
                        {
                            ObjPadre.Add(new ItemsArbolSync { idModeloVinculado = model.data.Riesgos[j].IDMODELO_VINCULADO.ToString(), idReferenciaVinculado = "-1", ItemName = model.data.Riesgos[j].NOMBRE_MODELO, ColorHexa = "#FFFFFF", ImageIcon = icon, Tipo = "modelo", VerBoxPosicionIcono = false });
                        }

                        // Probability, severity and risk level are stored as labeled display
                        // strings, not as numbers.
                        ObjHijos.Add(new ItemsArbolSync { idModeloVinculado = model.data.Riesgos[j].IDMODELO_VINCULADO.ToString(), idReferenciaVinculado = model.data.Riesgos[j].IDREFERENCIA_VINCULADO.ToString(), IdModelo = model.data.Riesgos[j].IDMODELO.ToString(), idReferencia = model.data.Riesgos[j].IDREFERENCIA.ToString(), ItemName = model.data.Riesgos[j].NOMBRE_OBJETO, ColorHexa = "#FFFFFF", ImageIcon = "riesgo", ProbabilidadAbsoluto = "Probabilidad: " + model.data.Riesgos[j].PROBABILIDAD_ABSOLUTO.ToString(), SeveridadAbsoluto = "Severidad: " + model.data.Riesgos[j].SEVERIDAD_ABSOLUTO.ToString(), RiesgoAbsoluto = "Nivel de Riesgo: " + model.data.Riesgos[j].RIESGO_ABSOLUTO.ToString(), NombreModelo = model.data.Riesgos[j].NOMBRE_MODELO, DireccionRelacion = direccionRelacion, FlechaDireccion = flechaDireccion, PosicionIcono = posicion, VerBoxPosicionIcono = true, Tipo = "objeto" });
                    }


                }
                //**********************************Riesgos*********************************************

                ImageNodeInfo = ObjPadre;

                this.treeView.ItemsSource = ImageNodeInfo;

                // Kept for the nested search fallback in filterText_TextChanged.
                this.Nodes = treeView.Nodes;

                // With automatic loading off, the roots are shown right away and no children are
                // loaded here.
                if (cargarNiveles.Equals(false))
                {
                    foreach (TreeViewNode node in treeView.Nodes)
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
            catch (Exception)
            {
                // Any exception, whether from the request, the JSON or a missing field, shows the
                // error text and the retry button.
                Mensaje.Text = "No fue posible obtener los riesgos";

                BusyIndicator.IsBusy = false;
                btnReintentar.IsVisible = true;
                Mensaje.IsVisible = true;

            }

        }

        /// <summary>
        /// Restores the same loading state as OnAppearing before calling Conexion again.
        /// </summary>
        void btnReintentar_Clicked(object sender, EventArgs e)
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

        protected override void OnAppearing()
        {
            ActIndicador.IsVisible = true;
            Mensaje.IsVisible = false;
            btnReintentar.IsVisible = false;
            searchBar.IsVisible = false;
            treeView.IsVisible = false;
            BusyIndicator.IsBusy = true;
            BusyIndicator.IsVisible = true;

            // The page must be hosted directly by ObjetosRelacionadosTabs, whose fields supply the
            // request parameters.
            var padre = this.Parent as ObjetosRelacionadosTabs;

            TipoObjeto = padre.TipoObjeto;
            IdModelo = padre.IdModelo;
            IdReferencia = padre.IdReferencia;
            IdReferencia2 = padre.IdReferencia2;
            IdModeloSeleccionado = padre.IdModeloSeleccionado;
            Administrador = padre.Administrador;
            IdGrupo = padre.IdGrupo;

            // Conexion is async void, so base.OnAppearing runs before the data arrives.
            Conexion();

            base.OnAppearing();
        }
        public ObjetosRelacionadosRiesgos()
        {
            InitializeComponent();
            // Defaults to false, so every level loads automatically unless the preference is set.
            cargarNiveles = Preferences.Get("CargarNiveles", false);
        }
    }
}
