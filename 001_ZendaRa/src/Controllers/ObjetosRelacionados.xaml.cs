/*
 * Shows a two-level tree of objects related to a model and reference, fetched from a web service
 * each time the page appears. OnAppearing copies navigation ids from the parent tabs page and
 * calls Conexion, which posts them, deserializes the JSON and splits each record into a model
 * parent (one per linked model id) and an object child. Parents become the tree's ItemsSource, and
 * ExecuteOnDemandLoading fills each parent's children through GetSubMenu, matching by model name,
 * then reveals the tree. Typing filters the roots, and tapping an object pushes a tabs page for
 * the related object, keeping its id so the tree can bring it back into view when the page appears
 * again.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.Tabs;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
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
    public partial class ObjetosRelacionados : ContentPage
    {
        /// <summary>
        /// Node collection read from the tree right after Conexion sets the root items; the search
        /// walks it when no root name matches.
        /// </summary>
        TreeViewNodeCollection Nodes;
        /// <summary>
        /// Rebuilt on each keystroke: roots whose name contains the text, or, when none do, the
        /// matching descendants found by SearchIndNode.
        /// </summary>
        private List<ItemsArbolSync> FilteredSource;
        /// <summary>
        /// One "modelo" entry per distinct linked model id, in order of first appearance in the
        /// response.
        /// </summary>
        private ObservableCollection<ItemsArbolSync> ObjPadre { get; set; }
        /// <summary>
        /// Flat list of every "objeto" row; GetSubMenu picks rows from it by model name.
        /// </summary>
        private ObservableCollection<ItemsArbolSync> ObjHijos { get; set; }
        /// <summary>
        /// Read from the "CargarNiveles" preference in the constructor (default false); when false,
        /// every root is loaded and expanded as soon as data arrives.
        /// </summary>
        public bool cargarNiveles;
        /// <summary>
        /// Set on tap and used after the reload to find and bring the tapped node into view.
        /// </summary>
        public string idSeleccionado;
        public string TipoObjeto;
        public string IdReferencia;
        public string IdReferencia2;
        public string IdModelo;
        public string IdModeloSeleccionado;
        public string IdGrupo;
        public string Administrador;
        /// <summary>
        /// Unfiltered root list, restored when the search text is cleared.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> ImageNodeInfo
        {
            get;
            set;
        }
        private void TreeView_QueryNodeSize(object sender, QueryNodeSizeEventArgs e)
        {

            // Uses the node's measured height so rows size to their content; Handled tells the
            // tree to apply it.
            e.Height = e.GetActualNodeHeight();
            e.Handled = true;
            
        }
        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            string txt = e.NewTextValue;

            // Resetting ItemsSource rebuilds the nodes without children, so each root must be
            // loaded again.
            if (string.IsNullOrEmpty(txt))
            {
                treeView.ItemsSource = ImageNodeInfo;

                // Recorrer árbol sin buscar nada 
                foreach (TreeViewNode Node in treeView.Nodes)
                {
                    ExecuteOnDemandLoading(Node);
                }

                return;
            }
            else
            {
                // Case-insensitive substring match over roots only, e.g. "ven" matches a root
                // named "Ventas".
                FilteredSource = ImageNodeInfo.Where(x => x.ItemName.ToLower().Contains(e.NewTextValue.ToLower())).ToList();
            }

            // Matching descendants are appended as flat entries, so they appear as roots of the
            // filtered tree.
            if (FilteredSource.Count == 0) //Si no encuentra en la raiz
            {
                // Recorrer árbol buscando 
                foreach (TreeViewNode Node in Nodes)
                {
                    SearchIndNode(Node, txt, sender);
                }
            }

            // New roots come without children; ExecuteOnDemandLoading looks up each one's children
            // by comparing its ItemName with NombreModelo.
            treeView.ItemsSource = FilteredSource;

            // Recorrer árbol buscando 
            foreach (TreeViewNode Node in treeView.Nodes)
            {
                ExecuteOnDemandLoading(Node);
            }

        }
        /// <summary>
        /// Depth-first walk that appends every descendant whose name contains inputText to
        /// FilteredSource, recursing into each child.
        /// </summary>
        private void SearchIndNode(TreeViewNode node, string inputText, object sender)
        {
            if (node.ChildNodes.Count < 0)
            {
                return;
            }

            foreach (TreeViewNode individualNode in node.ChildNodes)
            {
                if ((individualNode.Content as ItemsArbolSync).ItemName.ToLower().Contains(inputText.ToLower()))
                {
                    FilteredSource.Add(individualNode.Content as ItemsArbolSync);
                }

                if (individualNode.ChildNodes != null)
                {
                    SearchIndNode(individualNode, inputText, sender);
                }
            }
        }

        /// <summary>
        /// Visits every node depth-first so each node's MatchingSearch flag is set or cleared by
        /// Buscar.
        /// </summary>
        private void BuscarEnNodo(TreeViewNodeCollection nodes, string inputText)
        {
            foreach (TreeViewNode individualNode in nodes)
            {
                Buscar(inputText, individualNode);

                if (individualNode.HasChildNodes)
                {
                    BuscarEnNodo(individualNode.ChildNodes, inputText);
                }
            }
        }

        /// <summary>
        /// Exact comparison of the node's linked reference id with text; model roots carry "-1", so
        /// only object rows match a real id.
        /// </summary>
        private void Buscar(string text, TreeViewNode treeViewNode)
        {
            if (string.IsNullOrEmpty(text))
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
                return;
            }
            if ((treeViewNode.Content as ItemsArbolSync).idReferenciaVinculado.Equals(text))
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = true;
                //Truco para abrir de nuevo arbol y seleccionar item
                object ItemSelected = treeViewNode.Content;
                // Scrolls and expands the tree so the matched item becomes visible.
                treeView.BringIntoView(ItemSelected);
                //Fin del truco              
            }
            else
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
            }
        }
        /// <summary>
        /// Loads one node's children from ObjHijos, then, when cargarNiveles is false, recurses
        /// into them and re-searches for the last tapped id. Every call ends by hiding the activity
        /// indicator and showing the tree, so whichever node finishes first reveals it.
        /// </summary>
        private void ExecuteOnDemandLoading(object obj)
        {     
            //Get the corresponding node  
            TreeViewNode node = obj as TreeViewNode;

            // An already populated node is only expanded, so repeated calls don't add children
            // twice.
            if (node.ChildNodes.Count > 0)
            {
                node.IsExpanded = true;
                return;
            }

            node.ShowExpanderAnimation = true;

            ItemsArbolSync arbolInfo = node.Content as ItemsArbolSync;
            // The lookup, population and visibility changes run on the UI thread after a 100 ms
            // wait, while the expander animation flag is on.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(100);
                //If it is model, then fetch sub-models of that     
                IEnumerable<ItemsArbolSync> subMenu = GetSubMenu(arbolInfo.ItemName);
                node.PopulateChildNodes(subMenu);

                if (!cargarNiveles)
                {

                    //Recojama Simple Forma de cargar nodos
                    foreach (TreeViewNode nodoAux in node.ChildNodes)
                    {
                        // Each new child goes through the same lookup using its own ItemName.
                        ExecuteOnDemandLoading(nodoAux);
                    }
                    // With an id kept from a previous tap, the whole tree is searched again after
                    // each node loads.
                    if (idSeleccionado != null)
                    {
                        BuscarEnNodo(treeView.Nodes, idSeleccionado);
                    }
                }
                // Only nodes that received children are expanded; empty ones stay collapsed.
                if (subMenu.Count() > 0)
                {
                    node.IsExpanded = true;
                }
                node.ShowExpanderAnimation = false;

                ActIndicador.IsVisible = false;
                searchBar.IsVisible = true;
                treeView.IsVisible = true;
            });
        }
        /// <summary>
        /// Returns new copies of every ObjHijos entry whose NombreModelo equals nombre, in list
        /// order; rows named "A", "B", "A" with nombre "A" yield the first and third. The copies
        /// carry no NombreModelo.
        /// </summary>
        public IEnumerable<ItemsArbolSync> GetSubMenu(string nombre)
        {
            ObservableCollection<ItemsArbolSync> MenuItems = new ObservableCollection<ItemsArbolSync>();


            for (int k = 0; k < ObjHijos.Count; k++)
            {
                if (Equals(ObjHijos[k].NombreModelo, nombre))
                {
                    MenuItems.Add(new ItemsArbolSync()
                    {
                        ItemName = ObjHijos[k].ItemName,
                        ColorHexa = ObjHijos[k].ColorHexa,
                        ImageIcon = ObjHijos[k].ImageIcon,
                        Cumplimiento = ObjHijos[k].Cumplimiento.ToString(),
                        FlechaDireccion = ObjHijos[k].FlechaDireccion,
                        DireccionRelacion = ObjHijos[k].DireccionRelacion,
                        PosicionIcono = ObjHijos[k].PosicionIcono,
                        idReferenciaVinculado = ObjHijos[k].idReferenciaVinculado,
                        idModeloVinculado = ObjHijos[k].idModeloVinculado,
                        idReferencia = ObjHijos[k].idReferencia,
                        IdModelo = ObjHijos[k].IdModelo,
                        Tipo = ObjHijos[k].Tipo,
                        VerBoxPosicionIcono = ObjHijos[k].VerBoxPosicionIcono
                    });
                }

            }
         
            return MenuItems;
        }

        private async void TreeView_ItemTapped(object sender, Syncfusion.XForms.TreeView.ItemTappedEventArgs e)
        {

            ItemsArbolSync arbolInfo = e.Node.Content as ItemsArbolSync;

            idSeleccionado = arbolInfo.idReferenciaVinculado; //Debe estar antes de el push, para que se seleccione al cerrar.
            // Only object rows navigate; tapping a model row just records its "-1" id.
            if (Equals(arbolInfo.Tipo, "objeto"))
            {
                string idReferDestino = null;
                string idModeloDestino = null;

                // Direction "0" targets the linked object; any other value targets the row's own
                // reference and model, the other end of the relation.
                if (Equals(arbolInfo.DireccionRelacion, "0"))
                {
                    idReferDestino = arbolInfo.idReferenciaVinculado;
                    idModeloDestino = arbolInfo.idModeloVinculado;
                }
                else
                {
                    idReferDestino = arbolInfo.idReferencia;
                    idModeloDestino = arbolInfo.IdModelo;
                }

                // NavStack carries the current stack depth to the pushed page.
                InfoNavegacion info = new InfoNavegacion
                {
                    NavStack = Navigation.NavigationStack.Count,
                    IdModelo = idModeloDestino,
                    IdModeloSeleccionado = IdModeloSeleccionado,
                    TipoObjeto = "2", //O 2 porque muchas listas hijas, menos la de gestiones que necesita 0
                    IdReferencia = idReferDestino,
                    IdReferencia2 = IdReferencia2,                   
                    IdGrupo = IdGrupo,
                    Administrador = Administrador
                };
                // After the push completes, the tree is hidden behind the activity indicator until
                // OnAppearing reloads it.
                await Navigation.PushAsync(new TabsDinamicos(info));

                //Quitando barra de busqueda
                searchBar.IsVisible = false;
                treeView.IsVisible = false;
                ActIndicador.IsVisible = true;
            }           
          
        }

        /// <summary>
        /// Async void, so every failure in the request, deserialization or reading of the data is
        /// handled by the catch below.
        /// </summary>
        private async void Conexion()
        {
            try
            {
                // New collections on each call so a reload or retry doesn't keep earlier rows.
                ObjPadre = new ObservableCollection<ItemsArbolSync>();
                ObjHijos = new ObservableCollection<ItemsArbolSync>();
                const string uri = "/wswelretro/wswelretro.asmx/Obtiene_Objetos_Relacionados_App";
                // Form fields come from the values OnAppearing copied from the tabs page.
                var parameters = new FormUrlEncodedContent(new[] {
                new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                new KeyValuePair<string, string>("v_l_Tipo", TipoObjeto)
                });
                var content = await new ConexionWebService().ObtieneDatos(uri, parameters, "Objetos Relacionados");

                // Deserialize the content
                ObjetosRelacionadosModelRoot datos = JsonConvert.DeserializeObject<ObjetosRelacionadosModelRoot>(content);
                // A missing data or Objetos member throws here and ends in the catch block.
                int cantRegistros = datos.data.Objetos.Count;

                // With no rows the roots are empty and ExecuteOnDemandLoading never runs, so the
                // tree and search bar become visible only when cargarNiveles is true.
                if (cantRegistros == 0)
                {
                    //Mostrar mensaje no hay objetos
                    BusyIndicator.IsVisible = false;
                    Mensaje.IsVisible = true;
                    Mensaje.Text = "No hay objetos asociados";

                }
                else
                {
                    for (int i = 0; i < cantRegistros; i++)
                    {
                        string img = "Modelos";
                        // Direction "1" flips the arrow to the left and sets position icon "0";
                        // any other value keeps the right arrow and "1".
                        string direccionRelacion = datos.data.Objetos[i].DIRECCIONRELACION.ToString();
                        string flecha = "flecha_derecha"; //Usar posicion_icono como dicador de circlepositionbox
                                                          //Para representar la flecha
                        string idModeloVinculado = datos.data.Objetos[i].IDMODELO_VINCULADO.ToString();
                        string posicionIcono = "1";

                        if (Equals(direccionRelacion, "1"))
                        {
                            //<->Esto es para girar la flecha, no el icono
                            flecha = "flecha_izquierda";
                            posicionIcono = "0";
                        }
                        //Encontrar si ya existe el modulo
                        if (!ObjPadre.Any(p => p.idModeloVinculado == idModeloVinculado))
                        {
                            ObjPadre.Add(new ItemsArbolSync { idModeloVinculado = datos.data.Objetos[i].IDMODELO_VINCULADO.ToString(), idReferenciaVinculado = "-1", ItemName = datos.data.Objetos[i].NOMBRE_MODELO, ColorHexa = "#FFFFFF", ImageIcon = img, Tipo = "modelo", VerBoxPosicionIcono = false });
                        }
                        // PORCENTAJE is formatted with two decimals in the current culture plus
                        // "%", e.g. 12.5 becomes "12.50%".
                        ObjHijos.Add(new ItemsArbolSync { idModeloVinculado = datos.data.Objetos[i].IDMODELO_VINCULADO.ToString(), idReferenciaVinculado = datos.data.Objetos[i].IDREFERENCIA_VINCULADO.ToString(), IdModelo = datos.data.Objetos[i].IDMODELO.ToString(), idReferencia = datos.data.Objetos[i].IDREFERENCIA.ToString(), ItemName = datos.data.Objetos[i].NOMBRE_OBJETO, ColorHexa = datos.data.Objetos[i].COLORHEXA, ImageIcon = "objetivo", NombreModelo = datos.data.Objetos[i].NOMBRE_MODELO, Cumplimiento = datos.data.Objetos[i].PORCENTAJE.ToString("0.00") + "%", DireccionRelacion = direccionRelacion, FlechaDireccion = flecha, PosicionIcono = posicionIcono, Tipo = "objeto", VerBoxPosicionIcono = true });
                    }

                }
                               
                ImageNodeInfo = ObjPadre; // Mandando al Arbol Grafico
                treeView.ItemsSource = ImageNodeInfo;

                // Captured after ItemsSource is set so it holds the nodes built from ObjPadre.
                Nodes = treeView.Nodes;


                // When the preference is true the tree is shown right away with its roots
                // unexpanded.
                if (!cargarNiveles)
                {
                    //Recojama Simple Forma de cargar nodos
                    foreach (TreeViewNode nodoAux in treeView.Nodes)
                    {
                        ExecuteOnDemandLoading(nodoAux);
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
                // Any failure hides the busy indicator and offers a retry.
                BusyIndicator.IsVisible = false;
                btnReintentar.IsVisible = true;
                Mensaje.Text = "No fue posible obtener los objetos";
                Mensaje.IsVisible = true;
            }
        }
        /// <summary>
        /// Puts the page back in its loading state and repeats the request with the ids already
        /// held.
        /// </summary>
        private void btnReintentar_Clicked(object sender, EventArgs e)
        {
            Mensaje.IsVisible = false;
            btnReintentar.IsVisible = false;
            searchBar.IsVisible = false;
            BusyIndicator.IsBusy = true;
            BusyIndicator.IsVisible = true;
            ActIndicador.IsVisible = true;
            Conexion();

        }

        /// <summary>
        /// Runs on every appearance, including the return from a pushed page, so the data is
        /// fetched again and the tree stays hidden until it is rebuilt.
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

            // The page reads its ids from an ObjetosRelacionadosTabs parent on each appearance.
            ObjetosRelacionadosTabs tabs = this.Parent as ObjetosRelacionadosTabs;

            TipoObjeto = tabs.TipoObjeto;
            IdModelo = tabs.IdModelo;
            IdReferencia = tabs.IdReferencia;
            IdReferencia2 = tabs.IdReferencia2;
            IdModeloSeleccionado = tabs.IdModeloSeleccionado;
            Administrador = tabs.Administrador;
            IdGrupo = tabs.IdGrupo;

            Conexion();

            base.OnAppearing();
        }

        public ObjetosRelacionados()
        {
            InitializeComponent();

            // Read once per page instance, so a changed preference applies to pages created
            // afterwards.
            cargarNiveles = Preferences.Get("CargarNiveles", false);
        }
    }
}
