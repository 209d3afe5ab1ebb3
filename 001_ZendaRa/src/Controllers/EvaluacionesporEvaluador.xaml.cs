/*
 * Shows a tree of evaluation categories and evaluations that a web service returns for the current
 * user and model. Each time the page appears, Conexion fetches the rows and sorts them into root
 * categories, child categories and evaluations, then binds the roots to the tree.
 * ExecuteOnDemandLoading then fills each node's children through GetSubMenu, which matches each
 * row's Padre against the node's Id. When the "CargarNiveles" preference is false, every level is
 * loaded at once; otherwise children load only when a node is tapped. The search box swaps the
 * tree's source for a filtered list, and tapping an evaluation opens its periods page.
 */
using Xamarin.Forms;
using System.Net.Http;
using Syncfusion.TreeView.Engine;
using ZendaRa.Model;
using static ZendaRa.Model.EvaluacionesporEvaluadorModel;
using System.Collections.ObjectModel;
using ZendaRa.Conexiones;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System;
using ZendaRa.PopUps;
using Xamarin.Essentials;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TreeView;
using Syncfusion.SfBusyIndicator.XForms;
using System.Threading.Tasks;

namespace ZendaRa.Controllers
{
    public partial class EvaluacionesporEvaluador : ContentPage
    {
        /// <summary>
        /// Root categories (Tipo "0", Padre "0") used as the unfiltered tree source; clearing the
        /// search text rebinds this collection.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> ImageNodeInfo { get; set; }
        ObservableCollection<ItemsArbolSync> CategoriasPadre { get; set; }
        /// <summary>
        /// Tipo "0" rows whose Padre is not "0"; GetSubMenu scans this list for category children.
        /// </summary>
        ObservableCollection<ItemsArbolSync> CategoriasHijas { get; set; }

        /// <summary>
        /// Tipo "1" rows. Being static, this list is shared by every instance of the page and is
        /// replaced on each Conexion call.
        /// </summary>
        public static ObservableCollection<ItemsArbolSync> Evaluaciones
        { get; set; }
        /// <summary>
        /// Taken from "User2" when the "ConexionPrueba" preference is set, otherwise from
        /// "UserName"; sent to the service as v_s_UsuarioRel.
        /// </summary>
        public static string Usuario
        { get; set; }
        /// <summary>
        /// Static, so the constructor of the newest instance overwrites the value seen by all
        /// instances.
        /// </summary>
        public static string IdModelo { get; set; }
        public string TipoObjeto;
        public string IdModeloSeleccionado;
        public string Administrador;
        public string IdResponsable;
        public string IdGrupo;
        /// <summary>
        /// Root nodes captured right after the roots are first bound in Conexion; the search
        /// fallback walks these instead of treeView.Nodes.
        /// </summary>
        TreeViewNodeCollection Nodes;
        /// <summary>
        /// Rebuilt on each non-empty keystroke; SearchIndNode appends to it.
        /// </summary>
        List<ItemsArbolSync> FilteredSource;
        /// <summary>
        /// Id of the last tapped evaluation; after the tree reloads, BuscarEnNodo flags and scrolls
        /// to the node with this Id.
        /// </summary>
        public string idSeleccionado;
        /// <summary>
        /// Read from the "CargarNiveles" preference; false means the whole tree is populated
        /// eagerly instead of on tap.
        /// </summary>
        public bool cargarNiveles;
        SearchBar searchBar;
        /// <summary>
        /// Opens the ObjetosModelo popup with the model context this page was created with.
        /// </summary>
        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            ObjetosModelo objetosModelo = new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador);
            await Navigation.PushPopupAsync(objetosModelo);
        }


        /// <summary>
        /// Lets each row take its content's height instead of a fixed row height.
        /// </summary>
        private void TreeView_QueryNodeSize(object sender, QueryNodeSizeEventArgs e)
        {
            e.Height = e.GetActualNodeHeight();
            e.Handled = true;
        }

        /// <summary>
        /// Empty text restores the root list. Otherwise roots are matched by a case-insensitive
        /// substring of ItemName. Only when no root matches does it walk the descendants of the
        /// original roots. The matches become a flat list of top-level nodes, and each is
        /// repopulated so it still expands. Example: typing "ven" with roots "Ventas" and "Compras"
        /// leaves only "Ventas". If no root matched, a loaded descendant named "Eventos" would be
        /// listed at the top level.
        /// </summary>
        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            string text = e.NewTextValue;
            if (string.IsNullOrEmpty(text))
            {
                treeView.ItemsSource = ImageNodeInfo;
                foreach (TreeViewNode node in treeView.Nodes)
                {
                    ExecuteOnDemandLoading(node);
                }
            }
            else
            {
                FilteredSource = ImageNodeInfo.Where(x => x.ItemName.ToLower().Contains(e.NewTextValue.ToLower())).ToList();

                if(FilteredSource.Count == 0)
                {
                    foreach (TreeViewNode node in Nodes)
                    {
                        SearchIndNode(node, text, sender);
                    }
                }
                
                treeView.ItemsSource = FilteredSource;
                foreach (TreeViewNode node in treeView.Nodes)
                {
                    ExecuteOnDemandLoading(node);
                }
            }
        }


        /// <summary>
        /// Depth-first walk over children that are already populated, so in on-demand mode levels
        /// never expanded are not searched. A match is added even when its ancestor was also added,
        /// so the same branch can appear more than once.
        /// </summary>
        private void SearchIndNode(TreeViewNode node, string inputText, object sender)
        {
            if (node.ChildNodes.Count < 0)
            {
                return;
            }

            foreach (TreeViewNode childNode in node.ChildNodes)
            {
                if ((childNode.Content as ItemsArbolSync).ItemName.ToLower().Contains(inputText.ToLower()))
                {
                    FilteredSource.Add(childNode.Content as ItemsArbolSync);
                }

                // Recursion stops at leaves because the foreach over an empty ChildNodes does
                // nothing.
                if (childNode.ChildNodes != null)
                {
                    SearchIndNode(childNode, inputText, sender);
                }
            }
        }
        /// <summary>
        /// Visits every populated node depth-first and calls Buscar on each, so exactly the nodes
        /// whose Id equals the text end up flagged and all others are cleared.
        /// </summary>
        private void BuscarEnNodo(TreeViewNodeCollection nodes, string inputText)
        {
            foreach (TreeViewNode childnode in nodes)
            {
                Buscar(inputText, childnode);
                if (childnode.HasChildNodes)
                {
                    BuscarEnNodo(childnode.ChildNodes, inputText);
                }
            }
        }
        /// <summary>
        /// Sets MatchingSearch only on an exact, case-sensitive Id match and scrolls that node into
        /// view; empty text or any other Id clears the flag.
        /// </summary>
        private void Buscar(string text, TreeViewNode treeViewNode)
        {
            if (string.IsNullOrEmpty(text))
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
            }
            else if ((treeViewNode.Content as ItemsArbolSync).Id.Equals(text))
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = true;
                var item = treeViewNode.Content;
                treeView.BringIntoView(item, false, false, Syncfusion.XForms.TreeView.ScrollToPosition.MakeVisible);
            }
            else
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
            }

        }
        /// <summary>
        /// Only copies the navigation context. Data loading happens in OnAppearing, so the tree is
        /// empty until the page is shown.
        /// </summary>
        public EvaluacionesporEvaluador(InfoNavegacion info)
        {
            InitializeComponent();
            IdModelo = info.IdModelo;
            TipoObjeto = info.TipoObjeto;
            Administrador = info.Administrador;
            IdGrupo = info.IdGrupo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            IdResponsable = info.IdResponsable;
            cargarNiveles = Preferences.Get("CargarNiveles", false);
        }
       

        /// <summary>
        /// If the node already has children, it is only expanded, which avoids adding duplicate
        /// children when a node is tapped again or refiltered. Otherwise the children are built
        /// from GetSubMenu. In eager mode each child is loaded recursively and the idSeleccionado
        /// highlight is reapplied across the whole tree after every populated node. Finally the
        /// activity indicator is hidden and the tree and search box are shown.
        /// </summary>
        private void ExecuteOnDemandLoading(object obj)
        {
            try
            {
                var node = obj as TreeViewNode;

                //to avoid reloading of child node,when the parent node is expanded again    
                if (node.ChildNodes.Count > 0)
                {
                    node.IsExpanded = true;
                    return;
                }
                

                //to show expander animation during populate child node
                node.ShowExpanderAnimation = true;

                var arbolInfo = node.Content as ItemsArbolSync;

                // The work is queued on the main thread rather than run inline, so the call
                // returns before the children exist. The loops that call this method therefore
                // queue one action per node.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Task.Delay(0);
                    var childNodes = GetSubMenu(arbolInfo.Id);
                    node.PopulateChildNodes(childNodes);
                    if (cargarNiveles == false)
                    {
                        foreach (TreeViewNode node1 in node.ChildNodes)
                        {
                            ExecuteOnDemandLoading(node1);
                        }
                        if (idSeleccionado != null)
                        {
                            BuscarEnNodo(treeView.Nodes, idSeleccionado);
                        }
                    }
                    // Leaf nodes stay collapsed; only nodes that received children are expanded.
                    if (childNodes.Count() > 0)
                    {
                        node.IsExpanded = true;
                    }
                    node.ShowExpanderAnimation = false;
                    ActIndicador.IsVisible = false;
                    filterText.IsVisible = true;
                    treeView.IsVisible = true;
                });

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Collects the children of iD from two lists: child categories first, then evaluations,
        /// each in service order. For example, with iD "12", categories with Padre "12" are listed
        /// ahead of evaluations with Padre "12". Each child is a new ItemsArbolSync; Padre is not
        /// copied, and category copies carry no Descripcion. If an exception occurs, the children
        /// gathered so far are returned.
        /// </summary>
        public IEnumerable<ItemsArbolSync> GetSubMenu(string iD)
        {
            ObservableCollection<ItemsArbolSync> CategoriasHijos = new ObservableCollection<ItemsArbolSync>();
            try
            {
                for (int x = 0; x < CategoriasHijas.Count; x++)
                {

                    if (object.Equals(CategoriasHijas[x].Padre, iD.ToString()))
                    {
                        CategoriasHijos.Add(new ItemsArbolSync
                        {
                            Id = CategoriasHijas[x].Id,
                            ItemName = CategoriasHijas[x].ItemName,
                            ImageIcon = CategoriasHijas[x].ImageIcon,
                            ColorHexa = CategoriasHijas[x].ColorHexa,
                            Tipo = CategoriasHijas[x].Tipo,
                            Identificador = CategoriasHijas[x].Identificador
                        });
                    }
                }
                for (int ii = 0; ii < Evaluaciones.Count; ii++)
                {
                    if (object.Equals(Evaluaciones[ii].Padre, iD.ToString()))
                    {
                        CategoriasHijos.Add(new ItemsArbolSync
                        {
                            Id = Evaluaciones[ii].Id,
                            ItemName = Evaluaciones[ii].ItemName,
                            ImageIcon = Evaluaciones[ii].ImageIcon,
                            ColorHexa = Evaluaciones[ii].ColorHexa,
                            Descripcion = Evaluaciones[ii].Descripcion,
                            Tipo = Evaluaciones[ii].Tipo,
                            Identificador = Evaluaciones[ii].Identificador,
                            ColorComentarios = Evaluaciones[ii].ColorComentarios


                        });
                    }
                }
                return CategoriasHijos;
            }
            catch
            {
                return CategoriasHijos;
            }
        }



        /// <summary>
        /// An evaluation (Tipo "1") records its Id for later highlighting and opens
        /// EvaluacionesPeriodos, passing TipoObjeto "eva" and the row's IDEVAL as IdReferencia. The
        /// tree is then hidden behind the indicator, because OnAppearing rebuilds it when the user
        /// returns. Any other type loads that node's children on demand.
        /// </summary>
        private async void TreeView_ItemTapped(object sender, Syncfusion.XForms.TreeView.ItemTappedEventArgs e)
        {
            var arbolinfo = e.Node.Content as ItemsArbolSync;
            switch (arbolinfo.Tipo)
            {
                case "1":
                    idSeleccionado = arbolinfo.Id;
                    InfoNavegacion info = new InfoNavegacion
                    {
                        NavStack = Navigation.NavigationStack.Count,
                        IdModelo = IdModelo,
                        IdModeloSeleccionado = IdModeloSeleccionado,
                        TipoObjeto = "eva",
                        NombreObjeto = arbolinfo.ItemName,
                        IdReferencia = arbolinfo.Identificador,
                        IdResponsable = IdResponsable,
                        IdGrupo = IdGrupo,
                        Administrador = Administrador
                    };
                    await Navigation.PushAsync(new EvaluacionesPeriodos(info));
                    ActIndicador.IsVisible = true;
                    filterText.IsVisible = false;
                    treeView.IsVisible = false;
                    break;
                default:
                    ExecuteOnDemandLoading(e.Node);
                    break;
            }


        }

        /// <summary>
        /// A long press shows the item's name and Descripcion in a popup; category rows carry no
        /// Descripcion, so their body text is not set.
        /// </summary>
        private async void treeView_ItemHolding(object sender, ItemHoldingEventArgs e)
        {
            var arbol = e.Node.Content as ItemsArbolSync;
            var alerta = new AlertPage();
            alerta.LblTitle.Text = arbol.ItemName;
            alerta.LblText.Text = arbol.Descripcion;
            await Navigation.PushPopupAsync(alerta);
        }

        /// <summary>
        /// Resets the three lists, then posts the model id and user to the service method and
        /// deserializes the table. Each row with Tipo "0" becomes a root if its Padre is "0" and a
        /// child category otherwise. Each row with Tipo "1" becomes an evaluation, and any other
        /// Tipo is dropped. Nodo becomes Id and IDEVAL becomes Identificador. Any exception, such
        /// as a network or parse failure, shows the error text and the retry button.
        /// </summary>
        private async void Conexion()
        {
            try
            {
                CategoriasPadre = new ObservableCollection<ItemsArbolSync>();
                CategoriasHijas = new ObservableCollection<ItemsArbolSync>();
                Evaluaciones = new ObservableCollection<ItemsArbolSync>();

                if (Preferences.Get("ConexionPrueba", false))
                {
                    Usuario = Preferences.Get("User2", null);
                }
                else
                {
                    Usuario = Preferences.Get("UserName", null);
                }
                string NombreMetodo;
                NombreMetodo = "/wswelretro/wswelretro.asmx/EvalComp_Obtiene_EVALUACIONESCalificarXUsuario_App";
                var FormEnvio = new FormUrlEncodedContent(new[]
                {
 new KeyValuePair<string, string>("v_l_IdModelo",IdModelo),
new KeyValuePair<string, string>("v_s_UsuarioRel",Usuario)
 });
                string jsonResult;

                ConexionWebService conexionWebService = new ConexionWebService();
                jsonResult = await conexionWebService.ObtieneDatos(NombreMetodo, FormEnvio, "Evaluaciones");
                var lista = JsonConvert.DeserializeObject<EvaluacionesporEvaluadorRoot>(jsonResult);
                int totaldatos = lista.data.Table.Count;


                // With zero rows the tree is never bound and "No hay evaluaciones" is shown
                // instead.
                if (totaldatos > 0)
                {
                    for (var i = 0; i < totaldatos; i++)
                    {

                        var icono = "responsable";

                        var id = lista.data.Table[i].Nodo;
                        var nodoEva = lista.data.Table[i].IDEVAL.ToString();
                        // TrimEnd strips trailing spaces from the service's name field.
                        var texto = lista.data.Table[i].Nombre.TrimEnd();
                        var padre = lista.data.Table[i].Padre;
                        var descripcion = lista.data.Table[i].Descripcion;
                        var tipo = lista.data.Table[i].Tipo.ToString();




                        if (object.Equals(tipo, "0"))
                        {
                            if (object.Equals(padre, "0"))
                            {

                                CategoriasPadre.Add(new ItemsArbolSync
                                {
                                    Id = id,
                                    ItemName = texto,
                                    ImageIcon = (ImageSource)icono,
                                    ColorHexa = "#FFFFFF",
                                    Padre = padre,
                                    Tipo = tipo,
                                    Identificador = nodoEva
                                });

                            }
                            else
                            {

                                CategoriasHijas.Add(new ItemsArbolSync
                                {
                                    Id = id,
                                    ItemName = texto,
                                    ImageIcon = (ImageSource)icono,
                                    ColorHexa = "#FFFFFF",
                                    Padre = padre,
                                    Tipo = tipo,
                                    Identificador = nodoEva
                                });

                            }

                        }

                        else if (object.Equals(tipo, "1"))
                        {
                            // Evaluations with a blank or whitespace-only description get
                            // "Transparent", others "#FFFFFF".
                            string colorComentarios = null;
                            if (string.IsNullOrWhiteSpace(lista.data.Table[i].Descripcion))
                            {
                                colorComentarios = "Transparent";
                            }
                            else
                            {
                                colorComentarios = "#FFFFFF";
                            }
                            Evaluaciones.Add(new ItemsArbolSync
                            {
                                Id = id,
                                ItemName = texto,
                                ImageIcon = (ImageSource)"evaluacioncompletaclaro.png",
                                ColorComentarios = colorComentarios,
                                Descripcion = descripcion,
                                ColorHexa = "#FFFFFF",
                                Padre = padre,
                                Tipo = tipo,
                                Identificador = nodoEva
                            });
                        }

                    }


                    // Nodes is captured here, while the tree still holds the unfiltered roots.
                    ImageNodeInfo = CategoriasPadre;
                    treeView.ItemsSource = ImageNodeInfo;
                    Nodes = treeView.Nodes;
                    // Eager mode starts the recursive population and leaves hiding the indicator
                    // to ExecuteOnDemandLoading; lazy mode reveals the roots immediately.
                    if (cargarNiveles == false)
                    {
                        foreach (TreeViewNode node in treeView.Nodes)
                        {
                            ExecuteOnDemandLoading(node);
                        }
                    }
                    else
                    {
                        ActIndicador.IsVisible = false;
                        filterText.IsVisible = true;
                        treeView.IsVisible = true;
                    }

                }
                else
                {
                    // This branch hides BusyIndicator, while the other paths use ActIndicador.
                    BusyIndicator.IsVisible = false;
                    Mensaje.Text = "No hay evaluaciones";
                    Mensaje.IsVisible = true;
                }

            }
            catch (Exception)
            {
                BusyIndicator.IsVisible = false;
                Mensaje.Text = "No fue posible obtener los datos de las evaluaciones";
                sfReintentar.IsVisible = true;

            }
        }

        /// <summary>
        /// Puts the page back into its loading state and fetches again; Conexion resets the lists
        /// itself.
        /// </summary>
        private void sfReintentar_Clicked(object sender, EventArgs e)
        {
            treeView.ItemsSource = null;
            treeView.IsVisible = false;
            filterText.IsVisible = false;
            ActIndicador.IsVisible = true;
            Conexion();
        }

        /// <summary>
        /// Runs every time the page is shown, including on return from EvaluacionesPeriodos, so the
        /// tree is refetched and rebuilt each time.
        /// </summary>
        protected override void OnAppearing()
        {
            
                treeView.ItemsSource = null;
                treeView.IsVisible = false;
            filterText.IsVisible = false;
            ActIndicador.IsVisible = true;
                Conexion();
            
            
        }
        
    }
}
