/*
 * Loads a model's objectives from a web service and shows them in a Syncfusion tree whose child
 * rows are filled in on demand. Conexion runs on every OnAppearing, posts the ids received in the
 * constructor, splits the reply into root items (IdPadre "0") and child items, sorts the roots by
 * OrdenarObjetos and binds them. ExecuteOnDemandLoading fills a node from ObjHijos through
 * GetSubMenu, and walks the new children as well when cargarNiveles is false. Tapping a leaf or
 * long-pressing any node pushes TabsDinamicos for that item. The search text rebinds the tree to
 * matching items.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.TreeView.Engine;
using Syncfusion.XForms.Buttons;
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
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.Tabs;
using ZendaRa.ViewModel;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ObjetivosArbol : ContentPage
    {
        /// <summary>
        /// Root objectives, the items whose IdPadre is "0"; Conexion rebuilds this list on each
        /// call.
        /// </summary>
        ObservableCollection<ItemsArbolSync> ObjPadre;
        /// <summary>
        /// Every non-root objective; GetSubMenu scans all of it by Padre each time a node's
        /// children are built.
        /// </summary>
        ObservableCollection<ItemsArbolSync> ObjHijos;

        /// <summary>
        /// Sorted copy of ObjPadre that is bound to the tree; the filter also searches it and
        /// rebinds to it when the text is cleared.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> ImageNodeInfo { get; set; }
        /// <summary>
        /// Node collection captured right after the roots are bound in Conexion; the filter's
        /// descendant search starts from it.
        /// </summary>
        TreeViewNodeCollection Nodes;
        /// <summary>
        /// Items shown while the search text is not empty.
        /// </summary>
        private List<ItemsArbolSync> FilteredSource;

        /// <summary>
        /// From the "CargarNiveles" preference. When false, every level is loaded and expanded
        /// automatically; when true, only the roots are shown and children load when tapped.
        /// </summary>
        public bool cargarNiveles;
        /// <summary>
        /// Id of the last item opened; after full loading, BuscarEnNodo flags the node with this Id
        /// and scrolls to it.
        /// </summary>
        public string idObjSeleccionado;
        public string IdModelo;
        public string IdReferencia;
        public string TipoObjeto;
        public string IdModeloSeleccionado;
        public string Administrador;
        public string IdGrupo;
        /// <summary>
        /// From the "OrdenarObjetos" preference: 0 sorts by Id, 1 by Identificador, 2 by ItemName.
        /// Any other value matches no case, so GetSubMenu returns an empty collection and Conexion
        /// leaves ImageNodeInfo as it was.
        /// </summary>
        public int OrdenarObjetos;

        /// <summary>
        /// Gives each row its measured content height instead of a fixed height; Handled makes the
        /// tree use that value.
        /// </summary>
        private void TreeView_QueryNodeSize(object sender,QueryNodeSizeEventArgs e){ e.Height = e.GetActualNodeHeight(); e.Handled = true; }

        /// <summary>
        /// Empty text restores the full root list. Otherwise only roots whose names contain the
        /// text are shown, and descendants are searched only when no root matches. Rebinding
        /// replaces the node objects, so each new root is passed to ExecuteOnDemandLoading again.
        /// </summary>
        private void filterText_TextChanged(object sender,TextChangedEventArgs e)
        {
            var entry = e.NewTextValue;
            if (string.IsNullOrEmpty(entry))
            {
                this.treeView.ItemsSource = this.ImageNodeInfo;
                foreach (var node in this.treeView.Nodes)
                {
                    this.ExecuteOnDemandLoading(node);
                }
                    
                return;
            }

            // Both sides are lowercased, so the text "ven" matches the name "Ventas".
            this.FilteredSource = this.ImageNodeInfo.Where(x => x.ItemName.ToLower().Contains(e.NewTextValue.ToLower())).ToList();
            // Because descendants are searched only when this is empty, a query that matches any
            // root hides matching children.
            if (this.FilteredSource.Count == 0)
            {
                // Walks the node set captured in Conexion, so only children already loaded into
                // those nodes can be found.
                foreach (var node in this.Nodes)
                {
                    this.SearchIndNode(node, entry, sender);
                }
            }
            
            // Descendants found by SearchIndNode become top-level rows in the filtered tree.
            this.treeView.ItemsSource = this.FilteredSource;
            foreach (var node in this.treeView.Nodes)
            {
                this.ExecuteOnDemandLoading(node);
            }
        }

        //Buscador
        private void SearchIndNode(TreeViewNode node, string inputText, object sender)
        {
            if (node.ChildNodes.Count < 0)
            {
                return;
            }

            foreach (var singleNode in node.ChildNodes)
            {
                if ((singleNode.Content as ItemsArbolSync).ItemName.ToLower().Contains(inputText.ToLower()))
                {
                    this.FilteredSource.Add(singleNode.Content as ItemsArbolSync);
                }

                // The recursion stops at nodes with no children, because the loop body then never
                // runs.
                if (singleNode.ChildNodes != null)
                {
                    this.SearchIndNode(singleNode, inputText, sender);
                }
            }
        }

        /// <summary>
        /// Depth-first walk over the given nodes and all of their loaded descendants, applying
        /// Buscar to each one.
        /// </summary>
        private void BuscarEnNodo(TreeViewNodeCollection nodes, string inputText)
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
        /// Uses an exact Id comparison, not a substring match. Every non-matching node has its flag
        /// cleared, so an earlier highlight is removed on the next pass.
        /// </summary>
        private void Buscar(string text,TreeViewNode treeViewNode)
        {
            if (string.IsNullOrEmpty(text))
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
            }
            else if ((treeViewNode.Content as ItemsArbolSync).Id.Equals(text))
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = true;
                var data = treeViewNode.Content;
                // Scrolls the tree so the matched item is on screen.
                this.treeView.BringIntoView(data);
            }
            else
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
            }
        }

        /// <summary>
        /// Reports the HasChildNodes flag of the item behind the given node.
        /// </summary>
        private bool CanExecuteOnDemandLoading(object sender)
        {
            if (((sender as TreeViewNode).Content as ItemsArbolSync).HasChildNodes)
            { 
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// A node that already has children is only expanded. Otherwise its children are built from
        /// ObjHijos in a main-thread callback after a 100 ms delay, and the tree is revealed when
        /// that callback finishes.
        /// </summary>
        private void ExecuteOnDemandLoading(object obj)
        {
            var node = obj as TreeViewNode;

            if (node.ChildNodes.Count > 0)
            {
                node.IsExpanded = true;
            }
            else
            {
                // The expander animation is shown while the children are being populated and
                // turned off once they are in place.
                node.ShowExpanderAnimation = true;
                var arbolInfo = node.Content as ItemsArbolSync;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Task.Delay(100);
                    var subList = this.GetSubMenu(arbolInfo.Id);
                    node.PopulateChildNodes(subList);
                    // In full-load mode each new child is loaded in turn, so the whole subtree
                    // fills in. After each level the selected Id is searched again, so the last
                    // opened item is highlighted once its node exists.
                    if (cargarNiveles == false)
                    {
                        foreach (var subNode in node.ChildNodes)
                        {
                            this.ExecuteOnDemandLoading(subNode);
                        }
                        if (idObjSeleccionado != null)
                        {
                            BuscarEnNodo(treeView.Nodes, idObjSeleccionado);
                        }
                    }
                    // Nodes that received no children are left collapsed.
                    if (subList.Count() > 0)
                    {
                        node.IsExpanded = true;
                    }
                    node.ShowExpanderAnimation = false;
                    // Every finished load hides the indicator and shows the search bar and tree,
                    // so the first callback to finish reveals the view.
                    ActIndicador.IsVisible = false;
                    searchBar.IsVisible = true;
                    treeView.IsVisible = true;
                });
            }
        }

        /// <summary>
        /// Builds new ItemsArbolSync objects for each ObjHijos entry whose Padre equals iD, then
        /// orders them by OrdenarObjetos. Example: children with Ids "12" and "3" and
        /// OrdenarObjetos 0 come out as "12", "3", because Id is compared as a string.
        /// </summary>
        public IEnumerable<ItemsArbolSync> GetSubMenu(string iD)
        {
            var query = new ObservableCollection<ItemsArbolSync>();
            var ordquery = new ObservableCollection<ItemsArbolSync>();

            for (int i = 0; i < this.ObjHijos.Count; i++)
            {
                // The static Equals compares the two strings by value.
                if (Equals(ObjHijos[i].Padre, iD))
                {

                    // New objects are created, and MatchingSearch is not copied, so search flags
                    // set on tree content do not reach the ObjHijos entries.
                    query.Add(new ItemsArbolSync
                    {
                        Modelo = ObjHijos[i].Modelo,
                        Id = ObjHijos[i].Id,
                        IdModelo = ObjHijos[i].IdModelo,
                        Padre = ObjHijos[i].Padre,
                        ItemName = ObjHijos[i].ItemName,
                        Nivel = ObjHijos[i].Nivel,
                        Cumplimiento = ObjHijos[i].Cumplimiento,
                        ImageIcon = ObjHijos[i].ImageIcon,
                        ColorHexa = ObjHijos[i].ColorHexa,
                        Estado = ObjHijos[i].Estado,
                        IndicadoresHijos = ObjHijos[i].IndicadoresHijos,
                        Hijos = ObjHijos[i].Hijos,
                        IndIcon = ObjHijos[i].IndIcon,
                        IndIconColor = ObjHijos[i].IndIconColor,
                        Identificador = ObjHijos[i].Identificador
                    });
                }
            }
            switch (OrdenarObjetos) 
            { 
                    case 0: ordquery = new ObservableCollection<ItemsArbolSync>(query.OrderBy(i => i.Id)); break;
                    case 1: ordquery = new ObservableCollection<ItemsArbolSync>(query.OrderBy(i => i.Identificador)); break;
                    case 2: ordquery = new ObservableCollection<ItemsArbolSync>(query.OrderBy(i => i.ItemName)); break;
            }
            
            return ordquery;
        }

        /// <summary>
        /// An item whose Hijos is "0" is a leaf, and tapping it opens its tabs page. Tapping any
        /// other item loads or expands its children.
        /// </summary>
        async void TreeView_ItemTapped(object sender ,Syncfusion.XForms.TreeView.ItemTappedEventArgs e)
        {
            var arbolInfo = e.Node.Content as ItemsArbolSync;
            if (Equals(arbolInfo.Hijos,"0"))
            {
                idObjSeleccionado = arbolInfo.Id;
                // NavStack records how deep the navigation stack is when the page is opened.
                InfoNavegacion infonav = new InfoNavegacion
                {
                    NavStack = Navigation.NavigationStack.Count,
                    IdModelo = arbolInfo.IdModelo,
                    IdModeloSeleccionado = IdModeloSeleccionado,
                    TipoObjeto = "2",
                    IdReferencia = arbolInfo.Id,
                    IdReferencia2 = "0",
                    Administrador = Administrador,
                    NombreObjeto = arbolInfo.ItemName,
                    TipoRelacion2 = "0",
                    IdGrupo = IdGrupo
                };
                
                // Once the push completes, the tree is hidden and the indicator shown. Coming back
                // raises OnAppearing, which fetches the data again and reveals the tree.
                await Navigation.PushAsync(new TabsDinamicos(infonav));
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
        /// A long press opens the tabs page for any node, including nodes that have children.
        /// </summary>
        async void Handle_ItemHolding(object sender, ItemHoldingEventArgs e)
        {
            var arbolInfo = e.Node.Content as ItemsArbolSync;
            idObjSeleccionado = arbolInfo.Id;
            InfoNavegacion infonav = new InfoNavegacion
            {
                NavStack = Navigation.NavigationStack.Count,
                IdModelo = arbolInfo.IdModelo,
                IdModeloSeleccionado = IdModeloSeleccionado,
                TipoObjeto = "2",
                IdReferencia = arbolInfo.Id,
                IdReferencia2 = "0",
                Administrador = Administrador,
                NombreObjeto = arbolInfo.ItemName,
                TipoRelacion2 = "0",
                IdGrupo = IdGrupo
            };
            
            await Navigation.PushAsync(new TabsDinamicos(infonav));
            searchBar.IsVisible = false;
            treeView.IsVisible = false;
            ActIndicador.IsVisible = true;
        }

        /// <summary>
        /// Fetches every objective for the model and rebuilds both lists. Any exception while
        /// fetching, parsing or building the items shows the error text and the retry button.
        /// </summary>
        async void Conexion()
        {
            try
            {
                // Fresh collections on each call keep a reload from OnAppearing from adding the
                // same items twice.
                ObjPadre = new ObservableCollection<ItemsArbolSync>();
                ObjHijos = new ObservableCollection<ItemsArbolSync>();

                string NombreProcedimiento = "/wswelretro/wswelretro.asmx/Obtiene_Objetos_App";
                // IdReferencia is sent as the parent id, together with the model, group and
                // administrator values.
                FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]{
                new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                new KeyValuePair<string, string>("v_l_IdPadre", IdReferencia),
                new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                new KeyValuePair<string, string>("v_l_Administrador", Administrador)
                });
                ConexionWebService conexion = new ConexionWebService();
                // The procedure path, form body and the "Objetos" key go to ObtieneDatos, and its
                // text result is deserialized into ObjetivosData.
                var objetos = JsonConvert.DeserializeObject<ObjetivosData>(await conexion.ObtieneDatos(NombreProcedimiento, formContent, "Objetos"));
                int Nobjetos = objetos.data.Objetos.Count;
                // With no objectives, a warning popup is shown and this page is popped. The method
                // still goes on to the sort and binding below, this time with empty lists.
                if (Equals(Nobjetos,0))
                {
                    PopUps.MensajeNotificacion mensaje2 = new PopUps.MensajeNotificacion("W", "No hay objetivos asociados al modelo seleccionado.");
                    await Navigation.PushPopupAsync(mensaje2, true);
                    this.BusyIndicator.IsVisible = false;
                    this.Mensaje.Text = "No hay objetivos asociados al modelo seleccionado";
                    await Navigation.PopAsync();
                }
                else
                {
                    for (int i = 0; i < Nobjetos; i++)
                    {
                        // The defaults assume the item has children and indicators; they are
                        // replaced when the service sends "0" for either count.
                        string icono = "Objetivo_hijos";
                        string BoolIndicadores = "true";
                        string Hijos = objetos.data.Objetos[i].Hijos;
                        string Indicadores = objetos.data.Objetos[i].Indicadores;
                        var unit = Color.FromHex(objetos.data.Objetos[i].ColorHexa);

                        if (Equals(Indicadores, "0"))
                        {
                            BoolIndicadores = "false";
                        }
                        if (Equals(Hijos, "0"))
                        {
                            icono = "objetivo";
                        }

                        // The decimal becomes text such as "75.5%" below, formatted with the
                        // current culture.
                        decimal Porcentaje = objetos.data.Objetos[i].Porcentaje;
                        // Roots are the items with IdPadre "0"; all others stay in ObjHijos until
                        // their parent node is loaded.
                        if (Equals(objetos.data.Objetos[i].IdPadre, "0"))
                        {
                            ObjPadre.Add(new ItemsArbolSync
                            {
                                Modelo = objetos.data.Objetos[i].IdModelo,
                                Id = objetos.data.Objetos[i].Id,
                                Padre = objetos.data.Objetos[i].IdPadre,
                                ItemName = objetos.data.Objetos[i].Nombre.Trim(),
                                Nivel = objetos.data.Objetos[i].Nivel,
                                Cumplimiento = Porcentaje + "%",
                                ImageIcon = icono,
                                IdModelo = objetos.data.Objetos[i].IdModelo,
                                ColorHexa = objetos.data.Objetos[i].ColorHexa,
                                Estado = objetos.data.Objetos[i].Estado,
                                IndicadoresHijos = objetos.data.Objetos[i].Indicadores,
                                Hijos = objetos.data.Objetos[i].Hijos,
                                IndIcon = "indicadores",
                                IndIconColor = BoolIndicadores,
                                Identificador = objetos.data.Objetos[i].Identificador
                            });
                        }
                        else
                        {
                            ObjHijos.Add(new ItemsArbolSync
                            {
                                Modelo = objetos.data.Objetos[i].IdModelo,
                                Id = objetos.data.Objetos[i].Id,
                                Padre = objetos.data.Objetos[i].IdPadre,
                                ItemName = objetos.data.Objetos[i].Nombre.Trim(),
                                IdModelo = objetos.data.Objetos[i].IdModelo,
                                Nivel = objetos.data.Objetos[i].Nivel,
                                Cumplimiento = Porcentaje + "%",
                                ImageIcon = icono,
                                ColorHexa = objetos.data.Objetos[i].ColorHexa,
                                Estado = objetos.data.Objetos[i].Estado,
                                IndicadoresHijos = objetos.data.Objetos[i].Indicadores,
                                Hijos=objetos.data.Objetos[i].Hijos,
                                IndIcon = "indicadores",
                                IndIconColor = BoolIndicadores,
                                Identificador = objetos.data.Objetos[i].Identificador
                            });
                        }
                    }
                }
                // Roots follow the same ordering rule that GetSubMenu uses for children.
                switch (OrdenarObjetos)
                {
                    case 0: this.ImageNodeInfo = new ObservableCollection<ItemsArbolSync>(ObjPadre.OrderBy(i => i.Id)); break;
                    case 1: this.ImageNodeInfo = new ObservableCollection<ItemsArbolSync>(ObjPadre.OrderBy(i => i.Identificador)); break;
                    case 2: this.ImageNodeInfo = new ObservableCollection<ItemsArbolSync>(ObjPadre.OrderBy(i => i.ItemName)); break;
                }
                this.treeView.ItemsSource = this.ImageNodeInfo;
                this.Nodes = this.treeView.Nodes;
                // In full-load mode the tree stays hidden until a loading callback finishes; with
                // no roots the loop never runs and the tree is not shown. Otherwise only the roots
                // are shown at once.
                if (cargarNiveles == false)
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
            catch (Exception)
            {
                // Error state: the busy indicator is replaced by a message and the retry button.
                BusyIndicator.IsVisible = false;
                Mensaje.IsVisible = true;
                Mensaje.Text = "No fue posible obtener los objetos";
                sfReintentar.IsVisible = true;
            }
        }

        /// <summary>
        /// Opens a popup built from the current model, selected model, object type and
        /// administrator values.
        /// </summary>
        async void btnModelos_Clicked(object sender,EventArgs e)
        {
            await PopupNavigation.PushAsync(new ObjetosModelo(IdModelo,IdModeloSeleccionado,TipoObjeto,Administrador), true);
        }

        /// <summary>
        /// Puts the view back into its loading state and runs the fetch again.
        /// </summary>
        void sfReintentar_Clicked(object sender, EventArgs e)
        {
            ActIndicador.IsVisible = true;
            BusyIndicator.IsVisible = true;
            searchBar.IsVisible = false;
            treeView.IsVisible = false;
            sfReintentar.IsVisible = false;
            Mensaje.IsVisible = false;
            Conexion();
        }

        /// <summary>
        /// Runs on every appearance, including the return from TabsDinamicos, so the tree is
        /// rebuilt each time. Conexion is async void, so base.OnAppearing runs before the fetch
        /// completes.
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
        /// Reads the sort order and load mode from preferences, with defaults 0 and false, and
        /// copies the ids from info. No network call happens until OnAppearing.
        /// </summary>
        public ObjetivosArbol(InfoNavegacion info)
        {
            InitializeComponent();
            OrdenarObjetos = Preferences.Get("OrdenarObjetos",0);
            cargarNiveles = Preferences.Get("CargarNiveles",false);
            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            IdReferencia = info.IdReferencia;
            TipoObjeto = info.TipoObjeto;
            Administrador = info.Administrador;
            IdGrupo = info.IdGrupo;
        }
    }
}
