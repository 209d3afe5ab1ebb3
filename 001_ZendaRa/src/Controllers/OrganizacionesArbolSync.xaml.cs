/*
 * Loads organizations and models from a web service and shows them as an expandable tree. Conexion
 * splits the response into root organizations (tipo "0" with padre "0"), child organizations and
 * models (tipo "1"). Only the roots are bound as the tree's items source. Child organizations and
 * models are kept in separate lists, and ExecuteOnDemandLoading attaches them later through
 * GetSubMenu, which matches each item's Padre to a node's Id. Conexion must therefore finish
 * before any node is expanded. The search box filters roots by name and can fall back to already
 * loaded descendants. Tapping a model opens its objects popup, while tapping any other node loads
 * its children.
 */
using ZendaRa.Conexiones;
using ZendaRa.Controllers;
using ZendaRa.Model;
using ZendaRa.PopUps;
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
    public partial class OrganizacionesArbolSync : ContentPage
    {

        /// <summary>
        /// Node collection of the tree, captured after the roots are bound; the name search walks
        /// it to reach descendants when no root matches.
        /// </summary>
        TreeViewNodeCollection Nodes;
        /// <summary>
        /// Result of the current name search; it is a new list, so descendants can be appended to
        /// it without changing ImageNodeInfo.
        /// </summary>
        List<ItemsArbolSync> FilteredSource;
        /// <summary>
        /// Id of the last tapped model; after children load, Buscar highlights the node whose Id
        /// equals it exactly.
        /// </summary>
        public string idSeleccionado;
        private SearchBar searchBar;

        public string idOrgMod;
        public string idOrgModPadre;

        public bool fichaResponsable;
        public bool cargarNiveles;
        public bool ConexionPrueba;
        public string Administrador;


        /// <summary>
        /// Unfiltered root organizations, bound again whenever the search text is cleared.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> ImageNodeInfo { get; set; }
        private ObservableCollection<ItemsArbolSync> OrganizacionesPadre { get; set; }
        /// <summary>
        /// Non-root organizations, kept off the tree until GetSubMenu picks them out by parent id.
        /// </summary>
        private ObservableCollection<ItemsArbolSync> OrganizacionesHijas { get; set; }
        /// <summary>
        /// Static, so the list is shared by every instance of the page and is replaced on each call
        /// to Conexion.
        /// </summary>
        public static ObservableCollection<ItemsArbolSync> Modelos { get; set; }
        /// <summary>
        /// Numeric part of the tapped model's Id, set in TreeView_ItemTapped and reset to "Ninguno"
        /// on each appearance.
        /// </summary>
        public static string IdModelo { get; set; }
        public static string nombreModelo { get; set; }

        public static string cantObjetosHijos { get; set; }
        public static string cantIndicadoresHijos { get; set; }
        public static string cantPresupuestosHijos { get; set; }
        public static string cantPlanesHijos { get; set; }
        public static string cantTablerosHijos { get; set; }
        public static string cantReportesHijos { get; set; }

        //Event handled to refresh the data
        private async void Refrescar_Clicked(object sender, EventArgs e)
        {
            Conexion();
        }



        /// <summary>
        /// Gives each row its measured height so rows fit their content; Handled must be true for
        /// the tree to use this height instead of its default.
        /// </summary>
        private void TreeView_QueryNodeSize(object sender, QueryNodeSizeEventArgs e)
        {
            e.Height = e.GetActualNodeHeight();
            e.Handled = true;
        }


        //Event to handle the search
        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty text restores the full root list and reloads each root's children, because
            // rebinding the source recreates the nodes.
            string inputText = e.NewTextValue;
            if (string.IsNullOrEmpty(inputText))
            {
                treeView.ItemsSource = ImageNodeInfo;
                foreach (var item in treeView.Nodes)
                {
                    this.ExecuteOnDemandLoading(item);
                }
            }
            else
            {
                // Case-insensitive substring match on the root names only; for example "Ven"
                // matches "Ventas".
                FilteredSource = ImageNodeInfo.Where(x => x.ItemName.ToLower().Contains(e.NewTextValue.ToLower())).ToList();
                // When no root matches, searches the descendants that on-demand loading has
                // already populated; children that were never loaded are not searched.
                if (FilteredSource.Count == 0)
                {
                    foreach (var item in Nodes)
                    {
                        SearchIndNode(item, inputText, sender);
                    }
                }
                // Rebinding creates new nodes, so each one is loaded again to show its children
                // under the filtered view.
                treeView.ItemsSource = FilteredSource;
                foreach (var item in treeView.Nodes)
                {
                    this.ExecuteOnDemandLoading(item);
                }

            }
        }

        /// <summary>
        /// Depth-first walk that appends every descendant whose name contains the text, ignoring
        /// case, to FilteredSource; the node passed in is not tested itself, only its children and
        /// their subtrees.
        /// </summary>
        private void SearchIndNode(TreeViewNode node, string inputText, object sender)
        {
            if (node.ChildNodes.Count >= 0)
            {
                foreach (TreeViewNode treeViewNode in node.ChildNodes)
                {
                    if ((treeViewNode.Content as ItemsArbolSync).ItemName.ToLower().Contains(inputText.ToLower()))
                    {
                        FilteredSource.Add(treeViewNode.Content as ItemsArbolSync);
                    }

                    if (treeViewNode.ChildNodes != null)
                    {
                        this.SearchIndNode(treeViewNode, inputText, sender);
                    }
                }
            }
            else
            {
                return;
            }
        }


        /// <summary>
        /// Visits every node in the collection and its subtrees, so Buscar sets the highlight flag
        /// on each loaded node.
        /// </summary>
        private void BuscarEnNodo(TreeViewNodeCollection nodes, string inputText)
        {
            foreach (TreeViewNode treeViewNode in nodes)
            {
                Buscar(inputText, treeViewNode);
                if (treeViewNode.HasChildNodes)
                {
                    BuscarEnNodo(treeViewNode.ChildNodes, inputText);
                }
            }
        }

        /// <summary>
        /// Sets MatchingSearch to true only for the node whose Id equals the text exactly, and
        /// scrolls the tree to it; every other node, including all nodes when the text is empty, is
        /// set to false.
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
                object item = treeViewNode.Content;
                this.treeView.BringIntoView(item);
            }
            else
            {
                (treeViewNode.Content as ItemsArbolSync).MatchingSearch = false;
            }
        }

        //This method helps to check if the node has child nodes
        private bool CanExecuteOnDemandLoading(object sender)
        {
            // Returns the content's HasChildNodes flag, so it depends on the flag set when the
            // item was built, not on the nodes currently loaded.
            bool b = ((sender as TreeViewNode).Content as ItemsArbolSync).HasChildNodes;
            if (b == true)
            {
                return true;
            }
            return false;
        }

        //Helps to load the child nodes when the node has expanded
        private void ExecuteOnDemandLoading(object obj)
        {
            // A node that already has children is only expanded, which avoids adding the same
            // children a second time.
            TreeViewNode node = obj as TreeViewNode;
            if (node.ChildNodes.Count > 0)
            {
                node.IsExpanded = true;
            }
            else
            {
                node.ShowExpanderAnimation = true;
                ItemsArbolSync arbolInfo = node.Content as ItemsArbolSync;
                // Children are built and attached on the main thread because they change the
                // visible tree.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Task.Delay(000);
                    // Child items come from the lists filled by Conexion; nothing new is
                    // downloaded at this point.
                    var item = GetSubMenu(arbolInfo.Id);
                    node.PopulateChildNodes(item);
                    // Unless the CargarNiveles preference is set, each new child is loaded in
                    // turn, so the whole tree opens level by level, and the selected model is
                    // highlighted again after each level.
                    if (!cargarNiveles)
                    {
                        foreach (var item1 in node.ChildNodes)
                        {
                            this.ExecuteOnDemandLoading(item1);
                        }

                        if (idSeleccionado != null)
                        {
                            BuscarEnNodo(treeView.Nodes, idSeleccionado);
                        }
                    }
                    // The node is expanded only if it received children, so leaf items stay
                    // collapsed.
                    if (item.Count() > 0)
                    {
                        node.IsExpanded = true;
                    }
                    node.ShowExpanderAnimation = false;

                    // The first load that completes hides the activity indicator and shows the
                    // tree, search box and symbols.
                    ActIndicador.IsVisible = false;
                    filterText.IsVisible = true;
                    treeView.IsVisible = true;
                    simbolos.IsVisible = true;
                });
            }
        }

        //Gets the items for the child nodes
        public IEnumerable<ItemsArbolSync> GetSubMenu(string iD)
        {
            // Two linear scans compare each item's Padre with the given id; organizations are
            // added before models, so under the same parent the sub-organizations are listed
            // first. If nothing matches, the returned collection is empty.
            var collection = new ObservableCollection<ItemsArbolSync>();

            for (int y = 0; y < OrganizacionesHijas.Count; y++)
            {
                if (object.Equals(OrganizacionesHijas[y].Padre, iD.ToString()))
                {
                    collection.Add(new ItemsArbolSync()
                    {
                        Id = OrganizacionesHijas[y].Id,
                        ItemName = OrganizacionesHijas[y].ItemName,
                        Cumplimiento = OrganizacionesHijas[y].Cumplimiento,
                        ImageIcon = OrganizacionesHijas[y].ImageIcon,
                        ColorHexa = OrganizacionesHijas[y].ColorHexa,
                        Tipo = OrganizacionesHijas[y].Tipo,
                        Administrador = OrganizacionesHijas[y].Administrador

                    });
                }
            }

            // Model copies carry the child counts, ordering setting and responsible id that the
            // tap handler and popups read; HasChildNodes is always false because models are
            // leaves.
            for (int y = 0; y < Modelos.Count; y++)
            {
                if (object.Equals(Modelos[y].Padre, iD.ToString()))
                {
                    collection.Add(new ItemsArbolSync()
                    {
                        Id = Modelos[y].Id,
                        IdResponsable = Modelos[y].IdResponsable,
                        ItemName = Modelos[y].ItemName,
                        Cumplimiento = Modelos[y].Cumplimiento,
                        ImageIcon = Modelos[y].ImageIcon,
                        ColorHexa = Modelos[y].ColorHexa,
                        Tipo = Modelos[y].Tipo,
                        HasChildNodes = false,
                        ObjetivosHijos = Modelos[y].ObjetivosHijos,
                        IndicadoresHijos = Modelos[y].IndicadoresHijos,
                        PresupuestosHijos = Modelos[y].PresupuestosHijos,
                        PlanesHijos = Modelos[y].PlanesHijos,
                        TablerosHijos = Modelos[y].TablerosHijos,
                        ReportesHijos = Modelos[y].ReportesHijos,
                        OrdenObjetos = Modelos[y].OrdenObjetos,
                        Administrador = Modelos[y].Administrador
                    });
                }
            }
            return collection;
        }

        //Navigates the app to the details of the tapped item
        private async void TreeView_ItemTapped(object sender, Syncfusion.XForms.TreeView.ItemTappedEventArgs e)
        {
            ItemsArbolSync arbolInfo = e.Node.Content as ItemsArbolSync;
            // Tipo "1" marks a model; any other tapped node is treated as an organization and its
            // children are loaded.
            if (object.Equals(arbolInfo.Tipo, "1"))
            {
                idSeleccionado = arbolInfo.Id;
                IdModelo = arbolInfo.Id.ToString();
                nombreModelo = arbolInfo.ItemName;
                // The first character is dropped and then leading zeros are removed; an Id such as
                // "X0042" becomes "0042" and then "42".
                IdModelo = IdModelo.Substring(1);
                IdModelo = IdModelo.TrimStart(new Char[] { '0' });
                Administrador = arbolInfo.Administrador.ToString();

                // These values are stored in preferences so the screens opened from the popup can
                // read them without receiving them as arguments.
                Preferences.Set("OrdenarObjetos", arbolInfo.OrdenObjetos);
                Preferences.Set("IdResponsable", arbolInfo.IdResponsable);

                ObjetosModelo objetosModelo = new ObjetosModelo(IdModelo, IdModelo, "Org", Administrador);
                await Navigation.PushPopupAsync(objetosModelo);
            }
            else
            {
                ExecuteOnDemandLoading(e.Node);
            }
        }

        private async void Conexion()
        {
            try
            {
                // New lists are created on every call, so reloading replaces the previous data
                // instead of adding to it.
                OrganizacionesPadre = new ObservableCollection<ItemsArbolSync>();
                OrganizacionesHijas = new ObservableCollection<ItemsArbolSync>();
                Modelos = new ObservableCollection<ItemsArbolSync>();

                // In test-connection mode the related user name comes from "User2"; otherwise it
                // comes from "UserName".
                var Conexion = Preferences.Get("ConexionPrueba", false);
                string User = null;
                if (Conexion == true)
                {
                    User = Preferences.Get("User2", null);
                }
                else
                {
                    User = Preferences.Get("UserName", null);
                }
                var idgrupo1 = Preferences.Get("idGrupo", null);
                
                var idAdministrador = Preferences.Get("Administrador", null);
                var IdUsuario = Preferences.Get("idUsuario", null);
                // Requests everything under parent "0", together with the group, administrator
                // flag and user ids taken from preferences.
                var URL = "/wswelretro/wswelretro.asmx/Obtiene_OrgModelos_App";

                var urlEncoded = new FormUrlEncodedContent(new[]
                   {
                     new KeyValuePair<string, string>("v_l_IdPadre", "0"),
                     new KeyValuePair<string, string>("v_l_IdGrupo", idgrupo1),
                     new KeyValuePair<string, string>("v_l_Administrador", idAdministrador),
                     new KeyValuePair<string, string>("v_l_IdUsuario", IdUsuario),
                     new KeyValuePair<string, string>("v_s_UsuarioRel", User)
                });

                ConexionWebService conexion = new ConexionWebService();
                // Any failure while fetching, deserializing or reading the data ends up in the
                // catch block below, which shows the retry button.
                OrgModDatos Datos = JsonConvert.DeserializeObject<OrgModDatos>(await conexion.ObtieneDatos(URL, urlEncoded, "Organizaciones y Modelos"));
                for (int i = 0, count = Datos.data.Objetos.Count; i < count; i++)
                {
                    string Imagen = "Organizaciones";

                    var id = Datos.data.Objetos[i].Id;
                    var nombre = Datos.data.Objetos[i].Nombre.TrimEnd();
                    var padre = Datos.data.Objetos[i].Padre;
                    var cumplimiento = Datos.data.Objetos[i].Cumplimiento;
                    var colorhexa = Datos.data.Objetos[i].ColorHexa;
                    var colorxamarin = Color.FromHex(Datos.data.Objetos[i].ColorHexa);
                    var tipo = Datos.data.Objetos[i].Tipo;
                    var ObjetivosHijos = Datos.data.Objetos[i].ObjetivosHijos;
                    var IndicadoresHijos = Datos.data.Objetos[i].IndicadoresHijos;
                    var PlanesHijos = Datos.data.Objetos[i].PlanesHijos;
                    var PresupuestosHijos = Datos.data.Objetos[i].PresupuestosHijos;
                    var TablerosHijos = Datos.data.Objetos[i].TablerosHijos;
                    var ReportesHijos = Datos.data.Objetos[i].ReportesHijos;
                    var hasChild = false;
                    var countModPadre = Datos.data.Objetos[i].CountModPadre;
                    var countOrgPadre = Datos.data.Objetos[i].CountOrgPadre;
                    var OrdenObjetos = Datos.data.Objetos[i].OrdenObjetos;
                    var administrador = Datos.data.Objetos[i].Administrador;
                    var idResponsable = Datos.data.Objetos[i].IdResponsable;
                    // A counter that differs from the string "0" marks an organization as having
                    // children, which changes its icon; for example CountModPadre "2" with
                    // CountOrgPadre "0" gives "Organizaciones_hijas".
                    if (!object.Equals(countModPadre, "0") || !object.Equals(countOrgPadre, "0"))
                    {
                        Imagen = "Organizaciones_hijas";
                        hasChild = true;
                    }

                    // Rows whose tipo is neither "0" nor "1" are skipped.
                    if (object.Equals(tipo, "0"))
                    {
                        if (object.Equals(padre, "0"))
                        {

                            // Compliance gets a percent sign, so "75" is shown as "75%".
                            OrganizacionesPadre.Add(new ItemsArbolSync()
                            {
                                Id = id,
                                ItemName = nombre,
                                ImageIcon = Imagen,
                                ColorHexa = colorhexa,
                                Padre = padre,
                                Cumplimiento = cumplimiento + "%",
                                Tipo = tipo,
                                hasChildNodes = hasChild,
                                Administrador = administrador
                            });

                        }
                        else
                        {
                            OrganizacionesHijas.Add(new ItemsArbolSync()
                            {
                                Id = id,
                                ItemName = nombre,
                                ImageIcon = Imagen,
                                ColorHexa = colorhexa,
                                Padre = padre,
                                Cumplimiento = cumplimiento + "%",
                                Tipo = tipo,
                                hasChildNodes = hasChild,
                                Administrador = administrador
                            });

                        }

                    }
                    else if (object.Equals(tipo, "1"))
                    {
                        Modelos.Add(new ItemsArbolSync()
                                {
                                    Id = id,
                                    ItemName = nombre,
                                    ImageIcon = "Modelos",
                                    ColorHexa = colorhexa,
                                    Padre = padre,
                                    Cumplimiento = cumplimiento + "%",
                                    Tipo = tipo,
                                    hasChildNodes = false,
                                    ObjetivosHijos = ObjetivosHijos,
                                    IndicadoresHijos = IndicadoresHijos,
                                    PlanesHijos = PlanesHijos,
                                    PresupuestosHijos = PresupuestosHijos,
                                    TablerosHijos = TablerosHijos,
                                    ReportesHijos = ReportesHijos,
                                    OrdenObjetos = OrdenObjetos,
                                    Administrador = administrador,
                                    IdResponsable = idResponsable
                                });
                    }

                }

                //Binds the data source to the SfTreeView
                ImageNodeInfo = OrganizacionesPadre;
                // Only the roots are bound here; their children are attached through
                // ExecuteOnDemandLoading.
                treeView.ItemsSource = ImageNodeInfo;
                Nodes = this.treeView.Nodes;
                // With CargarNiveles off, each root is loaded recursively and the tree becomes
                // visible once a load completes; with it on, the roots are shown collapsed right
                // away and children load only when tapped.
                if (!cargarNiveles)
                {
                    foreach (var item in treeView.Nodes)
                    {
                        this.ExecuteOnDemandLoading(item);
                    }
                }
                else
                {
                    ActIndicador.IsVisible = false;
                    filterText.IsVisible = true;
                    treeView.IsVisible = true;
                    simbolos.IsVisible = true;
                }

                //Redireccionar a Modelo defecto
                var Pendientes = Preferences.Get("VerPendientes", false);
                // With the VerPendientes preference set, the default model is looked up by the
                // same id derivation used on tap ("X0042" gives "42"), and a pending-items summary
                // popup opens for each model that matches.
                if(Pendientes == true)
                {
                    var IdModeloDefecto = Preferences.Get("idModeloDefecto", null);
                    string IdResponsable = null;
                    string administrador = null;
                    var Grupo = Preferences.Get("idGrupo", null);

                    // The notification is shown only when the default model preference is empty or
                    // "0"; a non-empty id with no matching model opens nothing.
                    if (!String.IsNullOrEmpty(IdModeloDefecto) && !object.Equals(IdModeloDefecto, "0"))
                    {
                        string nombreModelo = null;
                        foreach (var item in Modelos)
                        {
                            if (object.Equals(item.Id.Substring(1).TrimStart(new Char[] { '0' }), IdModeloDefecto))
                            {
                                nombreModelo = item.ItemName;
                                IdResponsable = item.IdResponsable;
                                administrador = item.Administrador.ToString();

                                ResumenPendientes resumenPendientes = new ResumenPendientes(nombreModelo, IdModeloDefecto, IdResponsable, administrador, Grupo);
                                await Navigation.PushPopupAsync(resumenPendientes);

                            }
                        }
                    }
                    else
                    {
                        MensajeNotificacion notificacion = new MensajeNotificacion("N", "Su modelo por defecto asignado no coincide con ninguno los modelos cargados.");
                        await Navigation.PushPopupAsync(notificacion);
                    }
                }

            }
            catch (Exception)
            {

                // Switches the page to its error state; sfReintentar_Clicked reverses these
                // settings before trying again.
                BusyIndicator.IsBusy = false;
                Mensaje.Text = "No fue posible obtener las organizaciones y modelos";
                Mensaje.IsVisible = true;
                sfReintentar.IsVisible = true;
                
            }
        }


        /// <summary>
        /// Runs on every appearance, so the data is downloaded again each time the page is shown;
        /// the tree stays hidden until loading completes.
        /// </summary>
        protected async override void OnAppearing()
        {
            IdModelo = "Ninguno";
            treeView.IsVisible = false;
            filterText.IsVisible = false;
            ActIndicador.IsVisible = true;
            // Conexion is not awaited, so base.OnAppearing runs before the data arrives.
            Conexion();
            base.OnAppearing();
        }

        /// <summary>
        /// Restores the loading state that the catch block in Conexion replaced, then downloads the
        /// data again.
        /// </summary>
        private void sfReintentar_Clicked(object sender, EventArgs e)
        {
            treeView.IsVisible = false;
            Mensaje.IsVisible = false;
            filterText.IsVisible = false;
            sfReintentar.IsVisible = false;
            BusyIndicator.IsBusy = true;
            ActIndicador.IsVisible = true;
            Conexion();
        }

        /// <summary>
        /// Both preferences are read once here; CargarNiveles decides whether every level is
        /// expanded automatically or only on tap.
        /// </summary>
        public OrganizacionesArbolSync()
        {
            InitializeComponent();
            fichaResponsable = Preferences.Get("FichaResponsable", false);
            cargarNiveles = Preferences.Get("CargarNiveles", false);
        }

    }

}
