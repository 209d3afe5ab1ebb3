/*
 * Shows the plans related to an object as a two-level tree, with model headers at the top and plan
 * entries under each header. OnAppearing copies identifiers from the parent tabs page. Conexion
 * then sends them to a web service, deserializes the JSON reply and splits each returned plan into
 * a model header in ObjPadre (one per linked model id) and a plan entry in ObjHijos. The tree is
 * bound to the headers, and ExecuteOnDemandLoading fills each node's children from ObjHijos
 * through GetSubMenu, matching on model name. The search bar rebinds the tree to a filtered list,
 * and tapping a plan pushes a TabsDinamicos page for the related object.
 */
using ZendaRa.Model;
using Syncfusion.TreeView.Engine;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TreeView;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZendaRa.Tabs;
using ZendaRa.Conexiones;
using ZendaRa.ViewModel;
using System.Net.Http;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ObjetosRelacionadosPlanes : ContentPage
    {
        #region Fields
        /// <summary>
        /// Snapshot of the root nodes taken right after the full header list is bound; the search
        /// falls back to it when no header name matches.
        /// </summary>
        TreeViewNodeCollection Nodes;
        /// <summary>
        /// Rebuilt on every non-empty search; SearchIndNode appends matching descendants to it.
        /// </summary>
        List<ItemsArbolSync> FilteredSource;
        /// <summary>
        /// When false, every level of the tree is loaded eagerly and recursively; when true, only
        /// the headers are bound.
        /// </summary>
        public bool cargarNiveles;
        /// <summary>
        /// Linked reference id of the last tapped item; after each node's children load in eager
        /// mode, the whole tree is searched for it.
        /// </summary>
        public string idSeleccionado;
        /// <summary>
        /// This field and the ones below are copied from the parent page in OnAppearing; IdModelo,
        /// IdReferencia and TipoObjeto are sent to the service, the rest are passed on when
        /// navigating.
        /// </summary>
        public string TipoObjeto;
        public string IdReferencia;
        public string IdReferencia2;
        public string IdModelo;
        public string IdModeloSeleccionado;
        public string Administrador;
        public string IdGrupo;
        #endregion

        #region Public Properties
        /// <summary>
        /// One entry per distinct linked model id, with reference id "-1" and Tipo "modelo".
        /// </summary>
        ObservableCollection<ItemsArbolSync> ObjPadre { get; set; }
        /// <summary>
        /// One entry per returned plan; GetSubMenu groups them under headers by NombreModelo.
        /// </summary>
        ObservableCollection<ItemsArbolSync> ObjHijos { get; set; }
        /// <summary>
        /// After loading, it refers to the same collection as ObjPadre; it is bound again when the
        /// search text is cleared.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> ImageNodeInfo { get; set; }

        #endregion

        #region Constructor
        public ObjetosRelacionadosPlanes()
        {
            InitializeComponent();
            // With the key absent the preference reads as false, so eager loading is the default.
            cargarNiveles = Xamarin.Essentials.Preferences.Get("CargarNiveles", false);
        }

        #endregion

        #region Methods
        private void TreeView_QueryNodeSize(object sender, QueryNodeSizeEventArgs e)
        {
            // Each row takes its measured height instead of a fixed one; Handled tells the tree to
            // use this value.
            e.Height = e.GetActualNodeHeight();
            e.Handled = true;
        }

        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            var text = e.NewTextValue;

            // An empty search restores the full header list; rebinding rebuilds the root nodes, so
            // their children are loaded again.
            if (string.IsNullOrEmpty(text))
            {
                treeView.ItemsSource = ImageNodeInfo;
                foreach (TreeViewNode TVN in treeView.Nodes)
                {
                    ExecuteOnDemandLoading(TVN);
                }
            }
            else
            {
                // Case-insensitive substring match over the header names only; for example "ven"
                // matches "Ventas".
                FilteredSource = ImageNodeInfo.Where(x => x.ItemName.ToLower().Contains(e.NewTextValue.ToLower())).ToList();
                // When no header matches, the search walks the descendants of the saved root
                // nodes, so matching plan entries can become roots of the filtered tree.
                if(FilteredSource.Count == 0)
                {
                    foreach (TreeViewNode TVN in Nodes)
                    {
                        SearchIndNode(TVN, text, sender);
                    }
                }
                    
                // If the fallback also finds nothing, the tree is bound to an empty list.
                treeView.ItemsSource = FilteredSource;
                foreach (TreeViewNode TVN in treeView.Nodes)
                {
                    ExecuteOnDemandLoading(TVN);
                }                
            }
        }

        /// <summary>
        /// Depth-first walk over the descendants of node, not node itself, adding each one whose
        /// ItemName contains the input text, ignoring case.
        /// </summary>
        void SearchIndNode(TreeViewNode node, string inputText, object sender)
        {
            if (node.ChildNodes.Count < 0)
            {
                return;
            }
            foreach (TreeViewNode TVN in node.ChildNodes)
            {
                if ((TVN.Content as ItemsArbolSync).ItemName.ToLower().Contains(inputText.ToLower()))
                {
                    FilteredSource.Add(TVN.Content as ItemsArbolSync);
                }
                if (TVN.ChildNodes != null)
                {
                    SearchIndNode(TVN, inputText, sender);
                }
            }
        }

        /// <summary>
        /// Visits every node in the collection and all their descendants in depth-first order,
        /// passing each one to Buscar.
        /// </summary>
        void BuscarEnNodo(TreeViewNodeCollection nodes, string inputText)
        {
            foreach (TreeViewNode TVN in nodes)
            {
                Buscar(inputText, TVN);
                if (TVN.HasChildNodes)
                {
                    BuscarEnNodo(TVN.ChildNodes, inputText);
                }
            }
        }

        /// <summary>
        /// Sets MatchingSearch to true only when the node's idReferenciaVinculado equals the text
        /// exactly and case-sensitively; otherwise, or for empty text, it sets false. Headers carry
        /// "-1", so they match only that text. A matching node is scrolled to the start of the
        /// view, so with several matches the last one visited ends up in view.
        /// </summary>
        void Buscar(string text, TreeViewNode treeViewNode)
        {
            if (string.IsNullOrEmpty(text))
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
            }
            else
            {
                if ((treeViewNode.Content as ItemsArbolSync).idReferenciaVinculado.Equals(text))
                {
                    (treeViewNode.Content as ItemsArbolSync).MatchingSearch = true;
                    var node = treeViewNode.Content;
                    treeView.BringIntoView(node, false, false, Syncfusion.XForms.TreeView.ScrollToPosition.Start);
                }
                else
                    (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
            }

        }

        /// <summary>
        /// A node that already has children is only expanded. Otherwise its children are built on
        /// the main thread after a 100 ms delay, while its expander animation is turned on.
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
                node.ShowExpanderAnimation = true;
                var arbolInfo = node.Content as ItemsArbolSync;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Task.Delay(100);

                    // Children are looked up by the node's ItemName used as a model name. A plan
                    // node gets children only if some entry's NombreModelo equals its name;
                    // otherwise nothing is added and the recursion stops there.
                    var menus = GetSubMenu(arbolInfo.ItemName);
                    node.PopulateChildNodes(menus);

                    // In eager mode each new child is loaded the same way, and each call schedules
                    // its own main-thread work. Afterwards the highlight for idSeleccionado is
                    // applied again across the whole tree.
                    if (cargarNiveles is false)
                    {
                        foreach (TreeViewNode TVN in node.ChildNodes)
                        {
                            ExecuteOnDemandLoading(TVN);
                        }
                        if (idSeleccionado != null)
                        {
                            BuscarEnNodo(treeView.Nodes, idSeleccionado);
                        }

                    }
                    // The node is expanded only when at least one child was added.
                    if (menus.Count() > 0)
                    {
                        node.IsExpanded = true;
                    }
                    node.ShowExpanderAnimation = false;
                    // Every node that finishes loading reveals the tree, so the first one to
                    // finish hides the loading indicator.
                    ActIndicador.IsVisible = false;
                    searchBar.IsVisible = true;
                    treeView.IsVisible = true;
                });
            }
        }

        /// <summary>
        /// Linear scan of ObjHijos that copies each entry whose NombreModelo equals nombre into a
        /// new ItemsArbolSync, keeping their order. NombreModelo itself is not among the copied
        /// fields. ObjHijos must already have been filled by Conexion.
        /// </summary>
        public IEnumerable<ItemsArbolSync> GetSubMenu(string nombre)
        {
            ObservableCollection<ItemsArbolSync> collection = new ObservableCollection<ItemsArbolSync>();
            for (int i = 0; i < ObjHijos.Count; i++)
            {
                
               // The static Equals compares strings by value, and two nulls count as equal.
               if (Equals(ObjHijos[i].NombreModelo, nombre))
                {
                    collection.Add(
                        new ItemsArbolSync()
                        {
                            ItemName = ObjHijos[i].ItemName, ColorHexa = ObjHijos[i].ColorHexa, ImageIcon = ObjHijos[i].ImageIcon,
                            Cumplimiento = ObjHijos[i].Cumplimiento.ToString(), FlechaDireccion = ObjHijos[i].FlechaDireccion, DireccionRelacion = ObjHijos[i].DireccionRelacion,
                            PosicionIcono = ObjHijos[i].PosicionIcono, idReferenciaVinculado = ObjHijos[i].idReferenciaVinculado, idModeloVinculado = ObjHijos[i].idModeloVinculado,
                            idReferencia = ObjHijos[i].idReferencia, IdModelo =  ObjHijos[i].IdModelo, Tipo = ObjHijos[i].Tipo, VerBoxPosicionIcono = ObjHijos[i].VerBoxPosicionIcono
                        }
                    );
                }
            }
            return collection;
        }

        private async void TreeView_ItemTapped(object sender, Syncfusion.XForms.TreeView.ItemTappedEventArgs e)
        {
            ItemsArbolSync infoMenu = e.Node.Content as ItemsArbolSync;
            // Set before the type check, so tapping a header stores "-1".
            idSeleccionado = infoMenu.idReferenciaVinculado;
            // Only plan entries navigate; tapping a model header does nothing more.
            if (Equals(infoMenu.Tipo, "objeto"))
            {
                string idReferDestino = null;
                string idModeloDestino = null;
                // The relation direction picks the destination. With "0" the linked reference and
                // model ids are used; with "1" or any other value the entry's own IDREFERENCIA and
                // IDMODELO are used.
                if (Equals(infoMenu.DireccionRelacion, "0"))
                {
                    idReferDestino = infoMenu.idReferenciaVinculado;
                    idModeloDestino = infoMenu.idModeloVinculado;
                }
                else
                {
                    idReferDestino = infoMenu.idReferencia;
                    idModeloDestino = infoMenu.IdModelo;
                }
                // NavStack records the current depth of the navigation stack; TipoObjeto is always
                // "4" here.
                InfoNavegacion infoNavegacion = new InfoNavegacion
                {
                    NavStack = Navigation.NavigationStack.Count,
                    IdModelo = idModeloDestino,
                    IdModeloSeleccionado = IdModeloSeleccionado,
                    TipoObjeto = "4",
                    IdReferencia = idReferDestino,
                    IdReferencia2 = IdReferencia2,
                    IdGrupo = IdGrupo,
                    Administrador = Administrador
                };
                await Navigation.PushAsync(new TabsDinamicos(infoNavegacion));
                // The tree stays hidden after the push; OnAppearing shows the loading state again
                // and reloads when the page returns.
                searchBar.IsVisible = false;
                treeView.IsVisible = false;
                ActIndicador.IsVisible = true;
            }
        }

        /// <summary>
        /// An async void method that callers do not await, so every failure inside it ends in its
        /// own catch. Both collections are recreated on each call, so a retry or reappearance
        /// rebuilds the tree from scratch.
        /// </summary>
        async void Conexion()
        {
            try
            {
                ObjPadre = new ObservableCollection<ItemsArbolSync>();
                ObjHijos = new ObservableCollection<ItemsArbolSync>();
                var url = "/wswelretro/wswelretro.asmx/Obtiene_Objetos_Relacionados_App";
                // Form-url-encoded fields carrying the model id, reference id and type taken from
                // the parent page.
                var formData = new FormUrlEncodedContent(
                    new[]
                    {
                            new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                            new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                            new KeyValuePair<string, string>("v_l_Tipo", TipoObjeto)
                    });
                ConexionWebService conexion = new ConexionWebService();
                string resContenido = await conexion.ObtieneDatos(url, formData, "Objetos Relacionados");
                // A network failure, bad JSON or a null data or Planes value throws here and ends
                // in the catch block.
                ObjetosRelacionadosModelRoot objetosRelacionadosModelRoot = JsonConvert.DeserializeObject<ObjetosRelacionadosModelRoot>(resContenido);
                int cantidadObjetos = objetosRelacionadosModelRoot.data.Planes.Count;
                // With zero plans the message is shown, but execution continues and binds the
                // empty header list.
                if(cantidadObjetos == 0)
                {
                    BusyIndicator.IsVisible = false;
                    Mensaje.IsVisible = true;
                    Mensaje.Text = "No hay planes asociados";
                }
                else
                {
                    for (int i = 0; i < cantidadObjetos; i++)
                    {
                        var x = "Modelos";
                        var direccionRelacion = objetosRelacionadosModelRoot.data.Planes[i].DIRECCIONRELACION.ToString();
                        var flechaDireccion = "flecha_derecha";
                        var idModeloVinculado = objetosRelacionadosModelRoot.data.Planes[i].IDMODELO_VINCULADO.ToString();
                        var posicionIcono = "1";

                        // Direction "1" turns the arrow to the left and sets icon position "0";
                        // any other value keeps the right arrow and position "1".
                        if (Equals(direccionRelacion, "1"))
                        {
                            flechaDireccion = "flecha_izquierda";
                            posicionIcono = "0";
                        }

                        // Headers are deduplicated by linked model id, so the first plan seen for
                        // a model names its header. Children are grouped by name, so two ids with
                        // the same model name give two headers that list the same children.
                        if (!ObjPadre.Any(p => p.idModeloVinculado == idModeloVinculado))
                        {
                            ObjPadre.Add(
                                new ItemsArbolSync()
                                {
                                    idModeloVinculado = objetosRelacionadosModelRoot.data.Planes[i].IDMODELO_VINCULADO.ToString(),
                                    idReferenciaVinculado = "-1",
                                    ItemName = (objetosRelacionadosModelRoot.data.Planes[i].NOMBRE_MODELO),
                                    ColorHexa = "#FFFFFF",
                                    ImageIcon = x,
                                    Tipo = "modelo",
                                    VerBoxPosicionIcono = false
                                }
                            );
                        }
                        

                        // The percentage is formatted with two decimals plus "%", for example 87.5
                        // becomes "87.50%" (the decimal separator follows the current culture).
                        ObjHijos.Add(
                            new ItemsArbolSync()
                            {
                                idModeloVinculado = objetosRelacionadosModelRoot.data.Planes[i].IDMODELO_VINCULADO.ToString(),
                                idReferenciaVinculado = objetosRelacionadosModelRoot.data.Planes[i].IDREFERENCIA_VINCULADO.ToString(),
                                IdModelo = objetosRelacionadosModelRoot.data.Planes[i].IDMODELO.ToString(),
                                idReferencia = objetosRelacionadosModelRoot.data.Planes[i].IDREFERENCIA.ToString(),
                                ItemName = (objetosRelacionadosModelRoot.data.Planes[i].NOMBRE_OBJETO),
                                ColorHexa = objetosRelacionadosModelRoot.data.Planes[i].COLORHEXA,
                                ImageIcon = "planes",
                                NombreModelo = objetosRelacionadosModelRoot.data.Planes[i].NOMBRE_MODELO,
                                Cumplimiento = $"{objetosRelacionadosModelRoot.data.Planes[i].PORCENTAJE:0.00}%",
                                DireccionRelacion = direccionRelacion,
                                FlechaDireccion = flechaDireccion,
                                PosicionIcono = posicionIcono,
                                Tipo = "objeto",
                                VerBoxPosicionIcono = true
                            }
                        );
                    }
                }
                ImageNodeInfo = ObjPadre;
                treeView.ItemsSource = ImageNodeInfo;

                // Taken right after binding, so it holds the header nodes of the full list.
                Nodes = treeView.Nodes;

                // In lazy mode no children are loaded here, and the headers are shown at once.
                if (cargarNiveles is false)
                {
                    foreach (TreeViewNode TVN in treeView.Nodes)
                    {
                        ExecuteOnDemandLoading(TVN);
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
                // Shows the retry button and the error message; its handler resets the page to the
                // loading state before calling Conexion again.
                Mensaje.Text = "No fue posible obtener los planes";
                BusyIndicator.IsBusy = false;
                btnReintentar.IsVisible = true;
                Mensaje.IsVisible = true;
            }
            
        }

        /// <summary>
        /// Restores the same loading state as OnAppearing and reruns Conexion with the identifiers
        /// already copied, without reading the parent page again.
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
        /// Runs every time the page appears, including after returning from TabsDinamicos, so the
        /// data is fetched each time. The parent must be an ObjetosRelacionadosTabs, or the
        /// property reads below throw.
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

            ObjetosRelacionadosTabs padre = this.Parent as ObjetosRelacionadosTabs;
            TipoObjeto = padre.TipoObjeto;
            IdModelo = padre.IdModelo;
            IdReferencia = padre.IdReferencia;
            IdReferencia2 = padre.IdReferencia2;
            IdModeloSeleccionado = padre.IdModeloSeleccionado;
            Administrador = padre.Administrador;
            IdGrupo = padre.IdGrupo;

            // Not awaited, so base.OnAppearing runs while the request is still pending.
            Conexion();
            base.OnAppearing();
        }

        #endregion
    }
}
