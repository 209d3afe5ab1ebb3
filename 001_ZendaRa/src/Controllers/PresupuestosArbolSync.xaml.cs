/*
 * Loads a flat list of budget records from a web service and shows them as a Syncfusion tree on a
 * Xamarin.Forms page. Conexion sorts each record into one or more of three collections by its type
 * and parent id, picks one collection as the tree's roots and binds it. Children are never nested
 * in the records: ExecuteOnDemandLoading asks GetSubMenu for entries whose Padre equals a node's
 * Id. Unless the "CargarNiveles" preference is set, every level is expanded at load; otherwise
 * levels load when tapped. Tapping a type "1" item opens a tab page, and the search bar filters by
 * name.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.Tabs;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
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
    public partial class PresupuestosArbolSync : ContentPage
    {
        /// <summary>
        /// CatPadre gets every record whose parent id is "C0", whatever its type; these are only
        /// ever used as roots, because GetSubMenu never reads this collection.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> CatPadre; 
        /// <summary>
        /// CatHijas gets type "0" records whose parent is not "C0". These are the nested categories
        /// that GetSubMenu hands out as children.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> CatHijas; 
        /// <summary>
        /// Pres gets every type "1" record, including those whose parent is "C0" and that are
        /// therefore also in CatPadre.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> Pres;
        /// <summary>
        /// ImageNodeInfo is the root collection bound to the tree. Conexion points it at CatPadre,
        /// CatHijas or Pres.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> ImageNodeInfo { get; set; }
        /// <summary>
        /// Node collection read from the tree right after Conexion binds the roots. The name filter
        /// falls back to searching it when no root matches.
        /// </summary>
        TreeViewNodeCollection Nodes;

        /// <summary>
        /// Result list of the name filter. It is rebuilt on every non-empty text change.
        /// </summary>
        List<ItemsArbolSync> FilteredSource;

        /// <summary>
        /// Read from the "CargarNiveles" preference. When false, all levels are populated and
        /// expanded on load; when true, only the roots show until a node is tapped.
        /// </summary>
        public bool cargarNiveles;
        /// <summary>
        /// Id of the last tapped type "1" item. After levels load, BuscarEnNodo marks that node and
        /// scrolls to it.
        /// </summary>
        public string idSeleccionado;
        public string IdModelo;
        public string IdModeloSeleccionado;
        public string IdReferencia;
        public string IdReferencia2;
        public string IdRegistro;
        public string TipoObjeto;
        public string Administrador;
        public string IdGrupo;


        /// <summary>
        /// Each row gets the height its content actually measures instead of a fixed height.
        /// Handled tells the tree to use this value.
        /// </summary>
        private void TreeView_QueryNodeSize(object sender, QueryNodeSizeEventArgs e)
        {
            e.Height = e.GetActualNodeHeight();
            e.Handled = true;
        }

        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            string text = e.NewTextValue;
            if (string.IsNullOrEmpty(text))
            {
                this.treeView.ItemsSource = this.ImageNodeInfo;
                foreach (var node in treeView.Nodes)
                {
                    ExecuteOnDemandLoading(node);
                }
            }
            else
            {
                
                // Case-insensitive substring match against the root items only, e.g. "ven" matches
                // "Ventas".
                FilteredSource = ImageNodeInfo.Where(x => x.ItemName.ToLower().Contains(e.NewTextValue.ToLower())).ToList();
                
                // Fallback when no root matches: walk the children already populated under the
                // stored Nodes and append descendants whose names match. Only in this case does
                // the result hold items from deeper levels.
                if (FilteredSource.Count==0)
                {
                    foreach (var item in Nodes)
                    {
                        SearchIndNode(item, text, sender);
                    }
                }
                
                // Rebinding replaces the tree's nodes and drops their loaded children, so each new
                // root is populated again below.
                this.treeView.ItemsSource = FilteredSource;

                foreach (var node in treeView.Nodes)
                {
                    ExecuteOnDemandLoading(node);
                }

            }
        }

        /// <summary>
        /// Depth-first search over already-populated children. The node passed in is not tested
        /// itself, only its descendants, and children never loaded are not searched.
        /// </summary>
        private void SearchIndNode(TreeViewNode node, string inputText, Object sender)
        {
            if (node.ChildNodes.Count < 0)
            {
                return;
            }

            foreach (var item in node.ChildNodes)
            {
                if ((item.Content as ItemsArbolSync).ItemName.ToLower().Contains(inputText.ToLower()))
                {
                    FilteredSource.Add(item.Content as ItemsArbolSync);
                }

                if(item.ChildNodes!=null)
                {
                    SearchIndNode(item, inputText, sender);
                }
                    
            }
        }

        /// <summary>
        /// Walks every node depth first and lets Buscar set each one's MatchingSearch flag.
        /// </summary>
        void BuscarEnNodo(TreeViewNodeCollection nodes, string inputText)
        {
            foreach (TreeViewNode node in nodes)
            {
                Buscar(inputText, node);
                
                //buscar en hijos
                if (node.HasChildNodes)
                {
                    BuscarEnNodo(node.ChildNodes, inputText);
                }
            }
        }

        /// <summary>
        /// Compares the node's Id, not its name, for an exact string match. A match sets
        /// MatchingSearch and scrolls the item into view; any other node has the flag cleared, and
        /// empty text clears it everywhere.
        /// </summary>
        void Buscar(string text, TreeViewNode treeViewNode)
        {
            if (string.IsNullOrEmpty(text))
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
                return;
            }


            if ((treeViewNode.Content as ItemsArbolSync).Id.Equals(text))
            {

                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = true;
                Object item = (treeViewNode.Content as ItemsArbolSync);
                treeView.BringIntoView(item, false, false);
            }
            else
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
            }
        }

        /// <summary>
        /// Reports the item's own HasChildNodes flag, regardless of whether its children have been
        /// populated yet.
        /// </summary>
        private bool CanExecuteOnDemandLoading(object sender)
        {
            if (((sender as TreeViewNode).Content as ItemsArbolSync).HasChildNodes)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// If children were populated earlier, the node is simply expanded. Otherwise its children
        /// are built from the in-memory collections, with no server call.
        /// </summary>
        private void ExecuteOnDemandLoading(object obj)
        {
            var node = obj as TreeViewNode;
            
            if (node.ChildNodes.Count > 0)
            {
                node.IsExpanded = true;
                return;
            }

            node.ShowExpanderAnimation = true;
            
            var arbolInfo = node.Content as ItemsArbolSync;
            // Population is posted to the main thread and runs after a 100 ms delay, so the tree
            // is filled in as queued UI work rather than inside the caller.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(100);
                var subMenuCollection = GetSubMenu(arbolInfo.Id);
                node.PopulateChildNodes(subMenuCollection);
                // With full loading on, each new child is populated recursively, so the whole tree
                // fills one level at a time. The selection search and the reveal of the tree run
                // after every populated node, not once at the end.
                if (!cargarNiveles)
                {
                    foreach (var item in node.ChildNodes)
                    {
                        ExecuteOnDemandLoading(item);
                    }

                    if (idSeleccionado != null) { BuscarEnNodo(treeView.Nodes, idSeleccionado); }

                    ActIndicador.IsVisible = false;
                    searchBar.IsVisible = true;
                    treeView.IsVisible = true;
                }
                // Only nodes that received children are expanded, so leaves stay collapsed.
                if (subMenuCollection.Count() > 0)
                {
                    node.IsExpanded = true;
                }

                // Animation is switched on only while this node is being populated.
                node.ShowExpanderAnimation = false;
            });
        }
        
        /// <summary>
        /// Returns fresh copies of the entries whose Padre equals iD: categories from CatHijas
        /// first, then budgets from Pres, each in collection order. For example, iD "C5" yields the
        /// categories under "C5" followed by the budgets under "C5". The copies leave CountCatHijos
        /// and CountPreHijos unset. object.Equals lets a null Padre compare without throwing.
        /// </summary>
        public IEnumerable<ItemsArbolSync> GetSubMenu(string iD)
        {
            var collection = new ObservableCollection<ItemsArbolSync>();
            for (int i = 0; i < CatHijas.Count; i++)
            {
                if (object.Equals(CatHijas[i].Padre, iD))
                {
                    collection.Add(new ItemsArbolSync
                    {
                        Modelo = CatHijas[i].Modelo,
                        Id= CatHijas[i].Id,
                        Padre = CatHijas[i].Padre,
                        ItemName = CatHijas[i].ItemName,
                        ImageIcon = CatHijas[i].ImageIcon,
                        ColorHexa = CatHijas[i].ColorHexa,
                        Tipo = CatHijas[i].Tipo
                    });
                }
            }
            for (int i = 0; i < Pres.Count; i++)
            {
                if (object.Equals(Pres[i].Padre, iD))
                {
                    collection.Add(new ItemsArbolSync
                    {
                        Modelo = Pres[i].Modelo,
                        Id = Pres[i].Id,                        
                        Padre = Pres[i].Padre,
                        ItemName = Pres[i].ItemName,
                        Cumplimiento=Pres[i].Cumplimiento,
                        ImageIcon = Pres[i].ImageIcon,
                        ColorHexa = Pres[i].ColorHexa,
                        Tipo = Pres[i].Tipo
                    });
                }
            }
            return collection;
        }

        /// <summary>
        /// Type "1" items are budgets and open TabsDinamicos with TipoObjeto "16" and the tapped Id
        /// as IdReferencia. Any other item loads its children instead.
        /// </summary>
        private async void TreeView_ItemTapped(object sender, Syncfusion.XForms.TreeView.ItemTappedEventArgs e)
        {
            var arbolInfo = e.Node.Content as ItemsArbolSync;
            if (object.Equals(arbolInfo.Tipo, "1"))
            {
                idSeleccionado = arbolInfo.Id;
                var info = new InfoNavegacion
                {
                    IdModelo = IdModelo,
                    IdModeloSeleccionado = IdModeloSeleccionado,
                    IdReferencia = arbolInfo.Id,
                    IdReferencia2 = IdReferencia2,
                    TipoObjeto = "16",
                    IdRegistro = IdRegistro,
                    Administrador = Administrador,
                    IdGrupo= IdGrupo
                };
                
                await Navigation.PushAsync(new TabsDinamicos(info));

                // The tree stays hidden behind the activity indicator. When this page appears
                // again, OnAppearing calls Conexion, which rebuilds and reveals it.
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
        /// async void, so callers cannot await it; every failure is handled by the catch below. The
        /// three collections are recreated on each call, so every reload rebuilds the tree from
        /// scratch.
        /// </summary>
        async void Conexion()
        {
            try
            {
                CatPadre = new ObservableCollection<ItemsArbolSync>();
                CatHijas = new ObservableCollection<ItemsArbolSync>();
                Pres = new ObservableCollection<ItemsArbolSync>();
                // Parameters are posted form-url-encoded. v_l_IdReferencia2 is always sent as "0",
                // not the IdReferencia2 field.
                string metodo = "/wswelretro/wswelretro.asmx/Obtiene_Presupuestos_App";
                var parametros = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                    new KeyValuePair<string, string>("v_l_Tipo", TipoObjeto),
                    new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                    new KeyValuePair<string, string>("v_l_Administrador", Administrador),
                    new KeyValuePair<string, string>("v_l_IdReferencia2", "0"),
                });

                var con = new ConexionWebService();
                // Any failure here, whether in the request, the JSON or a missing data section, is
                // caught and shows the retry state.
                var result = JsonConvert.DeserializeObject<PresupuestosRootObject>(await con.ObtieneDatos(metodo, parametros, "Presupuestos"));

                var count = result.data.Presupuestos.Count;
                // With no records, a warning popup is shown and this page is popped from the
                // stack.
                if (object.Equals(count, 0))
                {
                    MensajeNotificacion mensaje = new MensajeNotificacion("W", "No hay presupuestos disponibles.");
                    await Navigation.PushPopupAsync(mensaje);
                    await Navigation.PopAsync();
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        string imagen = "folder_cerrado";
                        string tipo = result.data.Presupuestos[i].TIPO;
                        string idPresupuesto = result.data.Presupuestos[i].IdPresupuesto;
                        string nombrePresupuesto = result.data.Presupuestos[i].Presupuesto;
                        string idCatPadre = result.data.Presupuestos[i].IDCATPADRE;
                        string color = result.data.Presupuestos[i].ColorHexa;
                        string catHijos = result.data.Presupuestos[i].CountCatHijos;
                        string preHijos = result.data.Presupuestos[i].CountPreHijos;
                        decimal cumplimientoRes = result.data.Presupuestos[i].Cumplimiento;
                        // Truncation drops the fraction without rounding, e.g. 87.9 becomes 87 and
                        // is shown as "87%".
                        var cumplimiento = Decimal.Truncate(cumplimientoRes);

                        // The folder icon changes when either child count string is anything other
                        // than "0".
                        if (!object.Equals(catHijos, "0") || !object.Equals(preHijos, "0"))
                        {
                            imagen = "folder_hijos";
                        }

                        // Records with parent "C0" go to CatPadre: type "1" gets the budget icon,
                        // percentage and its own color, and other types get white. Type "0"
                        // records with any other parent go to CatHijas in white. Records that are
                        // neither type "0" nor under "C0" only reach Pres, and only if they are
                        // type "1".
                        if (object.Equals(tipo, "0") || object.Equals(idCatPadre,"C0"))
                        {
                            if (object.Equals(idCatPadre, "C0"))
                            {
                                if (object.Equals(tipo, "1"))
                                {
                                    imagen = "presupuesto";
                                    CatPadre.Add(new ItemsArbolSync
                                    {
                                        Id = idPresupuesto,
                                        ItemName = nombrePresupuesto,
                                        Padre = idCatPadre,
                                        Cumplimiento = cumplimiento + "%",
                                        ColorHexa = color,
                                        ImageIcon = imagen,
                                        Tipo = tipo,
                                        CountCatHijos = catHijos,
                                        CountPreHijos = preHijos
                                    });
                                }
                                else
                                {
                                    CatPadre.Add(new ItemsArbolSync
                                    {
                                        Id = idPresupuesto,
                                        ItemName = nombrePresupuesto,
                                        Padre = idCatPadre,
                                        ColorHexa = "White",
                                        ImageIcon = imagen,
                                        Tipo = tipo,
                                        CountCatHijos = catHijos,
                                        CountPreHijos = preHijos
                                    });
                                }
                            }
                            else
                            {
                                CatHijas.Add(new ItemsArbolSync
                                {
                                    Id = idPresupuesto,
                                    ItemName = nombrePresupuesto,
                                    Padre = idCatPadre,
                                    ColorHexa = "White",
                                    ImageIcon = imagen,
                                    Tipo = tipo,
                                    CountCatHijos = catHijos,
                                    CountPreHijos = preHijos
                                });
                            }
                        }

                        // Independently of the block above, every type "1" record is added to
                        // Pres. A type "1" record under "C0" therefore ends up in both CatPadre
                        // and Pres.
                        if (object.Equals(tipo, "1"))
                        {
                            imagen = "presupuesto";
                            Pres.Add(new ItemsArbolSync
                            {
                                Id = idPresupuesto,
                                ItemName = nombrePresupuesto,
                                Padre = idCatPadre,
                                Cumplimiento = cumplimiento + "%",
                                ColorHexa = color,
                                ImageIcon = imagen,
                                Tipo = tipo,
                                CountCatHijos = catHijos,
                                CountPreHijos = preHijos
                            });
                        }

                    }
                }

                // Roots are CatPadre when it has entries, else CatHijas, else Pres. A response
                // with only budgets therefore shows them as a flat list.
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
                    ImageNodeInfo = Pres;
                }
                this.treeView.ItemsSource = ImageNodeInfo;
                Nodes = treeView.Nodes;
                
                // With full loading on, ExecuteOnDemandLoading reveals the tree once nodes
                // populate. With it off, only the roots are shown, so the tree is revealed here at
                // once.
                if (!cargarNiveles)
                {
                    foreach (var node in treeView.Nodes)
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
            catch (Exception)
            {
                // The tree and search bar stay hidden; only the message and the retry button are
                // shown.
                BusyIndicator.IsVisible = false;
                BusyIndicator.IsBusy = false;
                Mensaje.Text = "No fue posible obtener los presupuestos";
                Mensaje.IsVisible = true;
                btnReintentar.IsVisible = true;
            }
            
        }

        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            // Opens the ObjetosModelo popup with this page's model ids, object type and
            // administrator value.
            ObjetosModelo objetosModelo = new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador);
            await Navigation.PushPopupAsync(objetosModelo);
        }

        /// <summary>
        /// Puts the page back into its loading state before calling Conexion again, mirroring
        /// OnAppearing.
        /// </summary>
        private void btnReintentar_Clicked(object sender, EventArgs e)
        {
            ActIndicador.IsVisible = true;
            BusyIndicator.IsBusy = true;
            BusyIndicator.IsVisible = true;
            searchBar.IsVisible = false;
            treeView.IsVisible = false;
            Mensaje.IsVisible = false;
            btnReintentar.IsVisible = false;
            Conexion();
        }

        /// <summary>
        /// Runs every time the page appears, including on return from TabsDinamicos, so the data is
        /// fetched again each time. Conexion is not awaited and returns at its first await.
        /// </summary>
        protected override void OnAppearing()
        {
            ActIndicador.IsVisible = true;
            BusyIndicator.IsBusy = true;
            BusyIndicator.IsVisible = true;
            searchBar.IsVisible = false;
            treeView.IsVisible = false;
            btnReintentar.IsVisible = false;
            Conexion();

            base.OnAppearing();
        }

        /// <summary>
        /// Copies the navigation values into fields that Conexion, TreeView_ItemTapped and
        /// btnModelos_Clicked read later. The preference is read once here, so changing it takes
        /// effect only on a new instance.
        /// </summary>
        public PresupuestosArbolSync(InfoNavegacion info)
        {
            InitializeComponent();
            cargarNiveles = Preferences.Get("CargarNiveles", false);
            IdModelo = info.IdModelo;
            IdReferencia = info.IdReferencia;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            IdReferencia2 = info.IdReferencia2;
            TipoObjeto = info.TipoObjeto;
            Administrador = info.Administrador;
            IdRegistro = info.IdRegistro;
            IdGrupo = info.IdGrupo;
        }

    }
}
