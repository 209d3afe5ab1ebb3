/*
 * Models one node of a tree for a Xamarin.Forms view. Each node is a flat set of auto-properties
 * holding values copied in from the record types of this model, plus a few bindable properties
 * that raise PropertyChanged when set. Nodes nest through SubFiles, a collection of the same type,
 * so a whole tree is built by filling each node's collection with child nodes. Only the properties
 * in the Propiedades region notify. Every auto-property above them changes silently, so a bound
 * view keeps the value it read at binding time unless RaisedOnPropertyChanged is called by hand
 * with that property's exact name.
 */
using Xamarin.Forms;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace ZendaRa.Model
{
    /// <summary>
    /// Create treeview with an content
    /// </summary>
    public class ItemsArbolSync : INotifyPropertyChanged
    {
        #region variablesVinculos

        /// <summary>
        /// The plain auto-properties from here down to Administrador raise no change notification.
        /// A value changed after binding only reaches the view if RaisedOnPropertyChanged is called
        /// with the exact property name.
        /// </summary>
        public string             IdModelo         { get; set; }
        public string             IdResponsable    { get; set; }
        public string             ColorHexa        { get; set; }
        public string             Descripcion      { get; set; }
        public string             Padre            { get; set; }
        public string             Cumplimiento     { get; set; }
        public string             Nivel            { get; set; }
        public string             Estado           { get; set; }
        public string             Tipo             { get; set; }
        public string             Modelo           { get; set; }
        
        /// <summary>
        /// These values are stored as plain strings, with no parsing or checking here.
        /// OrganizacionesModelos declares string properties with the same names, so values can be
        /// copied across one to one.
        /// </summary>
        public string             ObjetivosHijos        { get; set; } //Gestion de Estrategias
        public string             IndicadoresHijos      { get; set; } //Gestion de Indicadores
        public string             PlanesHijos           { get; set; } //Gestion de PAT
        public string             PresupuestosHijos     { get; set; } //Presupuesto
        public string             TablerosHijos         { get; set; } //Tableros
        public string             ReportesHijos         { get; set; } //Reportes



        public int                OrdenObjetos     { get; set; }

        public string         Identificador { get; set; }
        public string         Hijos { get; set; }
        public string         IndIcon { get; set; }
        public string         ObjIcon { get; set; }
        public string         IndIconColor { get; set; }
        public string         ObjIconColor { get; set; }
        public string         CountOrgPadre { get; set; }
        public string         CountModPadre { get; set; }
        public string         CountCatHijos { get; set; }
        public string         CountTableroHijos { get; set; }
        public string         CountIndHijos { get; set; }
        public string         CountPlanesHijos { get; set; }
        public string         CountTareasHijas { get; set; }
        public string         CountPreHijos { get; set; }
        public string         CountReportesHijos { get; set; }
        public int            IdPlan { get; set; }
        public string         FechasPlan { get; set; }
        public string         FechasTarea { get; set; }
        public string         TipoTarea { get; set; }
        public string         RPT_HECHONET { get; set; }

        //Objetos relacionados
        public int            Indice { get; set; }
        public string         ColorComentarios { get; set; }
        public string         DireccionRelacion { get; set; }
        public string         NombreModelo { get; set; }

        /// <summary>
        /// These names start with a lower-case letter, unlike their neighbours, so bindings and
        /// reflection must use this exact casing.
        /// </summary>
        public string         idModeloVinculado { get; set; }
        public string         idReferenciaVinculado { get; set; }
        public string         idReferencia { get; set; }
        public string         TipoObjetoVinculado { get; set; }
        public string         FlechaDireccion { get; set; }
        public string         PosicionIcono { get; set; }
        public bool           VerBoxPosicionIcono { get; set; }

        //Riesgos
        public string         ProbabilidadAbsoluto { get; set; }
        public string         SeveridadAbsoluto { get; set; }
        public string         RiesgoAbsoluto { get; set; }

        public int             Administrador { get; set; }

        #endregion

        #region WelretroTreeView

        /// <summary>
        /// Public field backing HasChildNodes. Assigning it directly changes the value without
        /// raising PropertyChanged, so any change that a view must show has to go through the
        /// property.
        /// </summary>
        public bool hasChildNodes;
        /// <summary>
        /// Backing store for SubFiles. It has no initializer, so it stays null until a collection
        /// is assigned, and code that adds children must create the collection first.
        /// </summary>
        ObservableCollection<ItemsArbolSync> subFiles;
        bool matchingSearch;
        string itemName;
        string _id;
        ImageSource imageIcon;
   

        #endregion


        #region Propiedades

        /// <summary>
        ///SubFiles
        /// </summary>
        public ObservableCollection<ItemsArbolSync> SubFiles
        {
            get
            {
                return subFiles;
            }
            set
            {
                // Replacing the whole collection raises SubFiles here. Adding or removing items on
                // the existing collection is reported by the ObservableCollection's own
                // CollectionChanged event, not through this class.
                subFiles = value;
                RaisedOnPropertyChanged("SubFiles");
            }
        }

        /// <summary>
        /// Gets or sets the Id
        /// </summary>
        /// <value>
        /// The Id 
        /// </value>
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                // Each setter in this region raises its event even when the new value equals the
                // old one, because no comparison is made before notifying.
                RaisedOnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Gets or sets the Name
        /// </summary>
        /// <value>
        /// The Name 
        /// </value>
        public string ItemName
        {
            get
            {
                return itemName;
            }
            set
            {
                itemName = value;
                RaisedOnPropertyChanged("ItemName");
            }
        }

        /// <summary>
        /// Gets or sets the ImageIcon
        /// </summary>
        /// <value>
        /// The ImageIcon 
        /// </value>
        public ImageSource ImageIcon
        {
            get
            {
                return imageIcon;
            }
            set
            {
                imageIcon = value;
                RaisedOnPropertyChanged("ImageIcon");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [has child nodes].
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has child nodes; otherwise, <c>false</c>.
        /// </value>
        public bool HasChildNodes
        {
            get
            {
                return hasChildNodes;
            }
            set
            {
                hasChildNodes = value;
                // The string passed must match the property name exactly. A mismatch leaves bound
                // views showing the old value, and no error is raised.
                RaisedOnPropertyChanged("HasChildNodes");
            }
        }
       
        /// <summary>
        /// Gets or sets a value indicating whether [matching search].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [matching search]; otherwise, <c>false</c>.
        /// </value>
        public bool MatchingSearch
        {
            get
            {
                return matchingSearch;
            }
            set
            {
                matchingSearch = value;
                RaisedOnPropertyChanged("MatchingSearch");
            }
        }

        #endregion

        #region PropertyChange
        /// <summary>
        /// Null while no handler is attached, which is why RaisedOnPropertyChanged checks it before
        /// invoking.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// OnPropertyChange event
        /// </summary>
        /// <param name="_PropertyName">Property name</param>
        public void RaisedOnPropertyChanged(string _PropertyName)
        {
            // Without this check, raising a notification on a node that nothing has subscribed to
            // yet would throw a NullReferenceException.
            if (PropertyChanged != null)
            {
                // The sender is this node, so a single handler can serve many nodes of the tree
                // and tell them apart.
                PropertyChanged(this, new PropertyChangedEventArgs(_PropertyName));
            }
        }
        #endregion

    }
}
