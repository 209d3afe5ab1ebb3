/*
 * Declares the plain classes that Newtonsoft.Json fills from the app's JSON replies: tasks, task
 * owners and phones, per-task edit flags, budgets and their account lines, rating ranges, report
 * tree nodes, and owners' activities, skills, indicators and progress. Each reply is read through
 * a root class whose lowercase data property holds a container, and that container holds one list
 * per JSON key. Members marked with NullValueHandling.Ignore skip a JSON null when read, so value
 * types keep their defaults; unmarked int, double, bool or DateTime members fail on a JSON null.
 * PopUpItems is the only class with behaviour: it raises PropertyChanged so bound views refresh.
 */
using System;
using System.Collections.Generic;

namespace ZendaRa.Model
{
    /// <summary>
    /// One task row of a plan. Most members are marked to skip nulls, but IdPlan, IdTarea and Tarea
    /// are not.
    /// </summary>
    public class Tareas
    {
        /// <summary>
        /// Unmarked int: a JSON null here makes deserialization throw, while a missing key leaves
        /// 0.
        /// </summary>
        public int IdPlan { get; set; }

        public string IdTarea { get; set; }

        public string Tarea { get; set; }

        /// <summary>
        /// On read, a JSON null is skipped and the value stays 0m. On write, a decimal is never
        /// null, so it is always written.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Decimal Cumplimiento { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int COLOR { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ColorHexa { get; set; }

        /// <summary>
        /// A JSON null leaves DateTime.MinValue, the same value a missing key gives, so readers
        /// cannot tell the two cases apart. The same holds for Fin and both estimated dates.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public DateTime Inicio { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public DateTime Fin { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public DateTime InicioEstimada { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public DateTime FinEstimada { get; set; }

        /// <summary>
        /// Duration and delay arrive as text, so they must be parsed before any arithmetic. A null
        /// is left out when the object is written back.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String Duracion { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String Atraso { get; set; }

        /// <summary>
        /// The parent link is text, like IdTarea, so matching a task to its parent is a string
        /// comparison, and null and "" are different keys.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String IDPadre { get; set; }

        /// <summary>
        /// A child count held as a string. For example, "3" must be parsed to 3 before it can be
        /// used as a number.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String CantHijos { get; set; }


        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String Presupuestos { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String CamposAdicionales { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String NOTA { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String PESO { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String CAMPOSTAMP { get; set; }
    }

    /// <summary>
    /// Owner row for a task. Every field is marked to skip nulls, and the plan id here is text
    /// while Tareas.IdPlan is an int.
    /// </summary>
    public class ResponsablesTarea
    {
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String IDPLAN { get; set; }

        /// <summary>
        /// The explicit name makes this property read and write the JSON key IdTarea instead of
        /// IDTAREA.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("IdTarea", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String IDTAREA { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String RES_IDRESPONSABLE { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String RESPONSABLE { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String ROL { get; set; }

        /// <summary>
        /// Progress is held as text here, while Tareas.Cumplimiento is a decimal.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String CUMPLIMIENTO { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String COMENTARIOS { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String UNIDADTIEMPO { get; set; }

        /// <summary>
        /// As with Tareas, a JSON null leaves DateTime.MinValue for both dates.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public DateTime FECHAINICIAL { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public DateTime FECHAFINAL { get; set; }

        /// <summary>
        /// Mails and phones also come as single strings. The structured phone rows travel in
        /// TelefonosTarea.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String CORREOS { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String TELEFONOS { get; set; }
    }

    /// <summary>
    /// Phone row linked to an object and an owner through the text ids IDObjeto and IDResponsable.
    /// </summary>
    public class TelefonosTarea
    {
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String IDObjeto { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String TipoObjeto { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String IDResponsable { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String CodArea { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String Telefono { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String Extension { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String Descripcion { get; set; }

        /// <summary>
        /// Marked int: a JSON null leaves 0 instead of throwing.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int32 IDReferencia2 { get; set; }
    }

    /// <summary>
    /// Per-task edit flags for one group, keyed by plan, task and group ids. No member is marked,
    /// so a JSON null in any of them throws, and a missing key leaves false or 0.
    /// </summary>
    public class SeguridadTarea
    {
        public Int32 ID_PLAN { get; set; }

        public Int32 ID_TAREA { get; set; }

        public Int32 ID_GRUPO { get; set; }

        public bool Nombre { get; set; }

        public bool CambiaCumplimiento { get; set; }

        public bool FechaIniReal { get; set; }

        public bool FechaFinReal { get; set; }

        public bool FechaIniEstimada { get; set; }

        public bool FechaFinEstimada { get; set; }

        public bool Peso { get; set; }

        public bool Presupuestado { get; set; }

        public bool Ejecutado { get; set; }

        public bool Hito { get; set; }

        public bool Predecesoras { get; set; }

        public bool Recursos { get; set; }

        public bool Estados { get; set; }

        public bool Presupuestos { get; set; }

        public bool CamposAdicionales { get; set; }

        public bool Notas { get; set; }

        public bool Catalogos { get; set; }

        public bool Padre { get; set; }
    }

    /// <summary>
    /// Container for the plan-tasks reply. A list stays null when its key is absent from the JSON,
    /// so callers check before iterating.
    /// </summary>
    public class PlanesTareasData
    {
        public List<Tareas> Tareas { get; set; }
        public List<ResponsablesTarea> ResponsablesTareas { get; set; }
        public List<TelefonosTarea> TelefonosTareas { get; set; }
        public List<SeguridadTarea> SeguridadTareas { get; set; }
    }

    /// <summary>
    /// Outer wrapper for JSON shaped as {"data": {...}}. Newtonsoft matches names
    /// case-insensitively when reading, so both "data" and "Data" fill it.
    /// </summary>
    public class PlanesTareasRootObject
    {
        public PlanesTareasData data { get; set; }
    }

    /// <summary>
    /// Bindable menu or list entry. Each public property stores its value in a private member and
    /// raises PropertyChanged only on a real change.
    /// </summary>
    public class PopUpItems : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The private auto-property acts as the backing store. Reading and writing it never raises
        /// events, so only the public Nombre notifies.
        /// </summary>
        private string nombre { get; set; }

        public string Nombre
        {
            get
            {
                return nombre;
            }
            set
            {
                // Skipping equal values avoids a notification, and the view refresh it triggers,
                // when the same text is assigned again. String != compares contents, not
                // references.
                if (nombre != value)
                {
                    nombre = value;
                    // The literal must equal the property name exactly. A name that differs
                    // reaches listeners, but bindings on Nombre do not refresh.
                    RaisedOnPropertyChanged("Nombre");
                }
            }

        }

        /// <summary>
        /// Same pattern as Nombre: private store, with notification only through Id.
        /// </summary>
        private string id { get; set; }
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                if (id != value)
                {
                    id = value;
                    RaisedOnPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// Same change-guarded pattern, for Valor.
        /// </summary>
        private string valor { get; set; }

        public string Valor
        {
            get
            {
                return valor;
            }
            set
            {
                if (valor != value)
                {
                    valor = value;
                    RaisedOnPropertyChanged("Valor");
                }
            }
        }

        /// <summary>
        /// The icon is held as a string and notifies under the name IconSource.
        /// </summary>
        private string iconSource { get; set; }

        public string IconSource
        {
            get
            {
                return iconSource;
            }
            set
            {
                if (iconSource != value)
                {
                    iconSource = value;
                    RaisedOnPropertyChanged("IconSource");
                }
            }
        }

        /// <summary>
        /// A new item starts with false, and setting false again raises nothing.
        /// </summary>
        private bool verBadge { get; set; }

        public bool VerBadge
        {
            get
            {
                return verBadge;
            }
            set
            {
                if (verBadge != value)
                {
                    verBadge = value;
                    RaisedOnPropertyChanged("VerBadge");
                }
            }
        }


        /// <summary>
        /// Stays null until a listener subscribes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so other code can force a refresh of any named property. With no subscribers,
        /// the null check makes the call do nothing.
        /// </summary>
        public void RaisedOnPropertyChanged(string _PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(_PropertyName));
            }
        }
    }

    /// <summary>
    /// Budget row. The amounts arrive as strings, so sums need parsing first. Only Cumplimiento is
    /// marked to skip nulls.
    /// </summary>
    public class Presupuestos
    {

        public String IdPresupuesto { get; set; }

        public String Presupuesto { get; set; }

        public String IDMoneda { get; set; }

        public String Moneda { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Decimal Cumplimiento { get; set; }

        /// <summary>
        /// COLOR is a Double here but an int in Tareas and Rangos, so the two are not
        /// interchangeable without conversion.
        /// </summary>
        public Double COLOR { get; set; }

        public String ColorHexa { get; set; }

        public String MPresOri { get; set; }

        public String MPres { get; set; }

        public String MPresReal { get; set; }

        public String MPresAumentos { get; set; }

        public String MPresDisminuciones { get; set; }

        public String MPresComprometido { get; set; }

        public String MPresDisponible { get; set; }

        public String MPresProyGasto { get; set; }

        public String IDOBJETO { get; set; }

        public String TIPO { get; set; }

        public String IDCATPADRE { get; set; }

        public String CountCatHijos { get; set; }

        public String CountPreHijos { get; set; }

        /// <summary>
        /// Unmarked Int32 counts: a JSON null throws and a missing key leaves 0.
        /// </summary>
        public Int32 Responsables { get; set; }

        public Int32 CamposAdicionales { get; set; }

        public String PESO { get; set; }

        /// <summary>
        /// The change stamp is kept as opaque text.
        /// </summary>
        public String TimeStamp { get; set; }
    }

    /// <summary>
    /// Owner row for a budget. PESO is an unmarked Double and the dates are unmarked DateTimes, so
    /// a JSON null in any of them throws.
    /// </summary>
    public class ResponsablesPresupuestos
    {

        public String RES_IDRESPONSABLE { get; set; }

        public String RSP_IDROL { get; set; }

        public String RESPONSABLE { get; set; }

        public String TELEFONOS { get; set; }

        public String CORREOS { get; set; }

        public String ROL { get; set; }

        public Double PESO { get; set; }

        public String CUMPLIMIENTO { get; set; }

        public String COMENTARIOS { get; set; }

        public String UNIDADTIEMPO { get; set; }

        public DateTime FECHAINICIAL { get; set; }

        public DateTime FECHAFINAL { get; set; }

        public String MOD_OPERACION { get; set; }

        public String ID_V { get; set; }

        public String RSP_IDPADRE { get; set; }
    }

    /// <summary>
    /// Phone row for budgets. Here IDReferencia2 is a string, whereas TelefonosTarea holds it as
    /// Int32.
    /// </summary>
    public class TelefonosPresupuestos
    {

        public String IDObjeto { get; set; }

        public String TipoObjeto { get; set; }

        public String IDResponsable { get; set; }

        public String CodArea { get; set; }

        public String Telefono { get; set; }

        public String Extension { get; set; }

        public String Descripcion { get; set; }

        public String IDReferencia2 { get; set; }

        public String TimeStamp { get; set; }
    }

    /// <summary>
    /// Container for the budgets reply. Each list is null when its key is missing.
    /// </summary>
    public class PresupuestosData
    {
        public List<Presupuestos> Presupuestos { get; set; }
        public List<ResponsablesPresupuestos> ResponsablesPresupuestos { get; set; }
        public List<TelefonosPresupuestos> TelefonosPresupuestos { get; set; }
    }

    /// <summary>
    /// Wrapper reading {"data": {...}} for budgets.
    /// </summary>
    public class PresupuestosRootObject
    {
        public PresupuestosData data { get; set; }
    }

    /// <summary>
    /// One account line of a budget. IDDETALLE and IDUNIDADMEDIDA are unmarked ints, and every
    /// amount and unit figure is text.
    /// </summary>
    public class DetallePresupuesto
    {

        /// <summary>
        /// Unmarked int: a JSON null throws, and a missing key gives 0.
        /// </summary>
        public int IDDETALLE { get; set; }

        public String ANO { get; set; }

        public String PERIODO { get; set; }

        public String IDCUENTA { get; set; }

        public String CUENTA { get; set; }

        public int IDUNIDADMEDIDA { get; set; }

        public String UNIDADMEDIDA { get; set; }

        public String TIPOCAMBIO { get; set; }

        public String PRESINICIAL { get; set; }

        public String MNTDISMINUCION { get; set; }

        public String PRESTOTAL { get; set; }

        public String MNTCOMPROMISO { get; set; }

        public String MNTREAL { get; set; }

        public String MNTDISPONIBLE { get; set; }

        public String MNTPROYECCIONGASTO { get; set; }

        public String UNDINICIAL { get; set; }

        public String UNDAUMENTO { get; set; }

        public String UNDDISMINUCION { get; set; }

        public String UNDTOTAL { get; set; }

        public String UNDCOMPROMISO { get; set; }

        public String UNDREAL { get; set; }

        public String UNDDISPONIBLE { get; set; }

        public String UNDPROYECTADAS { get; set; }

        /// <summary>
        /// Object-typed members take whatever the JSON holds. Newtonsoft yields a boxed primitive
        /// (long, double, string, bool) for scalars, a JObject or JArray for nested data, and null
        /// for null, so callers must check the runtime type.
        /// </summary>
        public Object IDMONENA { get; set; }

        public Object MONEDA { get; set; }

        public Object IDFUENTE { get; set; }

        public Object FUENTE { get; set; }

        public Object OBSERVACIONES { get; set; }
    }

    /// <summary>
    /// Holds the account lines under the JSON key DetallePresupuesto.
    /// </summary>
    public class PresupuestosCuentasData
    {
        public List<DetallePresupuesto> DetallePresupuesto { get; set; }
    }

    /// <summary>
    /// Wrapper for the account-lines reply.
    /// </summary>
    public class PresupuestosCuentasRootObject
    {
        public PresupuestosCuentasData data { get; set; }
    }

    /// <summary>
    /// Range row with numeric bounds and a colour held both as an int and as text. No member is
    /// marked, so a JSON null in any int or double throws.
    /// </summary>
    public class Rangos
    {
        public int IDMODELO { get; set; }

        public int TIPOCALIFICACION { get; set; }

        public String NOMBRE { get; set; }

        public String DESCRIPCION { get; set; }

        public int TIPO { get; set; }

        public int IDCALIFICACION { get; set; }

        /// <summary>
        /// Both bounds are doubles, and RELACION stays as text.
        /// </summary>
        public Double FRONTERA { get; set; }

        public Double URSFRONTERA { get; set; }

        public String RELACION { get; set; }

        public int COLOR { get; set; }

        public int RNG_ALERTAR { get; set; }

        public int RNG_INDICE { get; set; }

        public int RNG_IDRANGO { get; set; }

        public int ORIGEN { get; set; }

        public int IDREFERENCIA2 { get; set; }

        public String INDICE { get; set; }

        public String COLORHEXA { get; set; }
    }

    /// <summary>
    /// Container whose single list is read from the key Rangos.
    /// </summary>
    public class RangosData
    {
        public List<Rangos> Rangos { get; set; }
    }

    /// <summary>
    /// Wrapper for the ranges reply.
    /// </summary>
    public class RangosRootObject
    {
        public RangosData data { get; set; }
    }

    /// <summary>
    /// Report tree row. ID and IDPADRE are both strings, so linking a node to its parent compares
    /// text. The child counts are also text.
    /// </summary>
    public class ReportesModel
    {

        public String MODELO { get; set; }

        public String ID { get; set; }

        public String NODO { get; set; }

        public String IDPADRE { get; set; }

        public String TIPO { get; set; }

        public String COLORXAM { get; set; }

        public String CountCatHijos { get; set; }

        public String CountReportesHijos { get; set; }

        public String RPT_HECHONET { get; set; }

        public String Puesto { get; set; }
    }

    /// <summary>
    /// Holds the reports list read from the key Reportes.
    /// </summary>
    public class ReportesLista
    {
        public List<ReportesModel> Reportes { get; set; }
    }

    /// <summary>
    /// Despite its name, this is the outer wrapper: its data property holds a ReportesLista, not
    /// the rows themselves.
    /// </summary>
    public class ReportesData
    {
        public ReportesLista data { get; set; }
    }

    /// <summary>
    /// Detailed activity row for an owner. None of the members is marked, so any JSON null in an
    /// int, double, decimal or DateTime field throws.
    /// </summary>
    public class ResponsablesActividadesDetalle
    {
        public int R320_IDMODELO { get; set; }
        public int R320_IDACTIVIDAD { get; set; }
        public int R320_IDREFERENCIA { get; set; }
        public int R320_TIPORELACION { get; set; }
        public int R320_IDINTERNO { get; set; }
        public string R320_IDUSUARIO { get; set; }
        public string R320_NOMBRE { get; set; }
        public string R320_DESCRIPCION { get; set; }
        public double R320_CANTIDADPER { get; set; }
        public int R320_PERIODICIDAD { get; set; }
        /// <summary>
        /// Progress is a decimal here, while cost, effectiveness and weight are doubles.
        /// </summary>
        public decimal R320_PORCENTCUMP { get; set; }
        public int R320_ESTADO { get; set; }
        public string R320_TIMESTAMP { get; set; }
        /// <summary>
        /// Creation, change, start, end and estimated dates all default to DateTime.MinValue when
        /// their keys are missing.
        /// </summary>
        public DateTime R320_FECHA_CREA { get; set; }
        public DateTime R320_FECHA_MODIDICA { get; set; }
        public string R320_IDMONEDA { get; set; }
        public DateTime R320_FECHAINICIO { get; set; }
        public DateTime R320_FECHAFINAL { get; set; }
        public double R320_COSTO { get; set; }
        public double R320_EFECTIVIDAD { get; set; }
        public string R320_COMENTARIOS { get; set; }
        public int R320_NIVELRELACION { get; set; }
        public int R320_NIVELCUMPLIMIENTO { get; set; }
        public double R320_PESO { get; set; }
        public int R320_IDREFERENCIA2 { get; set; }
        public int R320_TIPORELACION2 { get; set; }
        public int R320_COLOR { get; set; }
        public DateTime R320_FECHAINICIO_ESTIMADA { get; set; }
        public DateTime R320_FECHAFINAL_ESTIMADA { get; set; }
        /// <summary>
        /// Display names and the colour text sit beside the numeric keys in the same row.
        /// </summary>
        public string NombActividad { get; set; }
        public string MONEDA { get; set; }
        public string NombReferencia { get; set; }
        public string NombEntidad { get; set; }
        public string COLORHEXA { get; set; }
    }

    /// <summary>
    /// The rows are read from the key Actividades.
    /// </summary>
    public class ResponsablesActividadesDetalleData
    {
        public List<ResponsablesActividadesDetalle> Actividades { get; set; }
    }

    /// <summary>
    /// Wrapper for the activity-detail reply.
    /// </summary>
    public class ResponsablesActividadesDetalleRootObject
    {
        public ResponsablesActividadesDetalleData data { get; set; }
    }

    /// <summary>
    /// Skill-gap row. The level id is an int, but IDNIVELACTUAL and NIVELBRECHA are doubles, so
    /// comparisons between them mix types.
    /// </summary>
    public class ResponsablesCompetenciasBrechaModel
    {
        public int NUMROW { get; set; }
        public int G011_IDMODELO { get; set; }
        public int G011_IDINTERNO { get; set; }
        public int G011_IDCOMPETENCIA { get; set; }
        public int G011_IDNIVEL { get; set; }
        public double G011_PESO { get; set; }
        public string G011_DESCRIPCION { get; set; }
        public string G011_TIMESTAMP { get; set; }
        public string COMPETENCIA { get; set; }
        public string NIVEL { get; set; }
        /// <summary>
        /// The colour is plain text here, with no separate int code.
        /// </summary>
        public string COLOR { get; set; }
        public double IDNIVELACTUAL { get; set; }
        public double NIVELBRECHA { get; set; }
    }

    public class ResponsablesCompetenciasBrechaModelData
    {
        /// <summary>
        /// The list is read from the JSON key Table, so the property name must stay Table.
        /// </summary>
        public List<ResponsablesCompetenciasBrechaModel> Table { get; set; }
    }

    /// <summary>
    /// Wrapper for the skill-gap reply.
    /// </summary>
    public class ResponsablesCompetenciasBrechaModelRootObject
    {
        public ResponsablesCompetenciasBrechaModelData data { get; set; }
    }

    /// <summary>
    /// One rating period for a skill. The period is given as MES and ANNO ints plus two text forms.
    /// </summary>
    public class ResponsablesCompetenciasPeriodos
    {

        public int IDINTERNO { get; set; }

        public String IDCOMPETENCIA { get; set; }

        public int MES { get; set; }

        public int ANNO { get; set; }

        public String PERIODO { get; set; }

        public String PERIODONAME { get; set; }

        /// <summary>
        /// Unmarked doubles: a JSON null in either one throws.
        /// </summary>
        public Double VALORCALIF { get; set; }

        public Double CUMP_PROMESCALA { get; set; }

        public String COMENTARIOS { get; set; }
    }

    /// <summary>
    /// The rows are read from the key Periodos.
    /// </summary>
    public class ResponsablesCompetenciasPeriodosData
    {
        public List<ResponsablesCompetenciasPeriodos> Periodos { get; set; }
    }

    public class ResponsablesCompetenciasPeriodosRootObject
    {
        public ResponsablesCompetenciasPeriodosData data { get; set; }
    }

    /// <summary>
    /// Progress totals by area (tasks, activities, indicators, skills) plus an overall figure, all
    /// doubles.
    /// </summary>
    public class ResponsablesCumplimientos
    {

        public Double CUMP_TAREAS { get; set; }

        public Double CUMP_ACTIVIDADES { get; set; }

        public Double CUMP_INDICADORES { get; set; }

        public Double CUMP_COMPETENCIAS { get; set; }

        public Double CUMP_GENERAL { get; set; }
    }

    public class ResponsablesCumplimientosData
    {
        /// <summary>
        /// The list is read from the JSON key Table1, so renaming the property breaks the mapping.
        /// </summary>
        public List<ResponsablesCumplimientos> Table1 { get; set; }
    }

    /// <summary>
    /// Wrapper for the progress-totals reply.
    /// </summary>
    public class ResponsablesCumplimientosRootObject
    {
        public ResponsablesCumplimientosData data { get; set; }
    }

    /// <summary>
    /// Task row as seen by an owner. Progress appears both as a double and as a preformatted
    /// string, for the task and for the owner.
    /// </summary>
    public class ResponsablesEntidadesModelTareas
    {
        public string IdentUnico { get; set; }
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        /// <summary>
        /// The numeric and text forms are set independently by the reply, so changing one does not
        /// update the other.
        /// </summary>
        public double Cumplimiento { get; set; }
        public string PorcCumplimiento { get; set; }
        public int PESO { get; set; }
        public int IDTarea { get; set; }
        public string Tarea { get; set; }
        public int IDPlan { get; set; }
        public string PlanAccion { get; set; }
        public int COLOR { get; set; }
        public string TIPOTAREA { get; set; }
        public int IDMODELO { get; set; }
        public string MODELONAME { get; set; }
        public string PorcCumplimientoResp { get; set; }
        public double CumplimientoResp { get; set; }

        /// <summary>
        /// The only member in this class marked to skip nulls: a JSON null leaves 0 here, but
        /// throws in any other unmarked int, double or DateTime.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IDROL { get; set; }
        public string ROL { get; set; }
        public string COLORHEXA { get; set; }
    }

    /// <summary>
    /// Activity row for an owner, with the same pair of numeric and text progress values as the
    /// task row. PESO is a double here but an int in the task row.
    /// </summary>
    public class ResponsablesEntidadesModelActividades
    {
        public string IdentUnico { get; set; }
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public string PorcCumplimiento { get; set; }
        public double Cumplimiento { get; set; }
        public double PESO { get; set; }
        public string Actividad { get; set; }
        public int IDActividad { get; set; }
        public int IDInterno { get; set; }
        public int IDReferencia { get; set; }
        public int COLOR { get; set; }
        public string NombReferencia { get; set; }
        public string NombEntidad { get; set; }
        public int TipoRelacion { get; set; }
        public int ID_RESPONSABLE { get; set; }
        public string NAMERESP { get; set; }
        public int IDMODELO { get; set; }
        public string MODELONAME { get; set; }
        public string PorcCumplimientoResp { get; set; }
        public double CumplimientoResp { get; set; }
        public int IDROL { get; set; }
        public string ROL { get; set; }
        public int PORCFAMILIA { get; set; }
        public string COLORHEXA { get; set; }
    }

    /// <summary>
    /// Indicator row for an owner, holding real and target values plus progress. No member is
    /// marked, so every numeric field needs a non-null value.
    /// </summary>
    public class ResponsablesEntidadesModelIndicadores
    {
        public string IdentUnico { get; set; }
        public int IDINDICADOR { get; set; }
        public int IDENTIDAD { get; set; }
        public int TIPO { get; set; }
        public string NOMBRE { get; set; }
        public int IDUSUARIO { get; set; }
        public string DESCRIPCION { get; set; }
        public string DTIMESTAMP { get; set; }
        public string PERIODO { get; set; }
        public double CUMPLIMIENTO { get; set; }
        public string PorcCumplimiento { get; set; }
        public double CUMPLIMIENTOVAL { get; set; }
        public double VALORREAL { get; set; }
        public double VALORMETA { get; set; }
        public int COLOR { get; set; }
        public double PESO { get; set; }
        public string UNIDADMED { get; set; }
        public string UND_NOMBRE { get; set; }
        public int IDMODELO { get; set; }
        public string NOMB_RESPONSABLE { get; set; }
        public string MODELONAME { get; set; }
        public string PorcCumplimientoResp { get; set; }
        public double CumplimientoResp { get; set; }
        public int IDROL { get; set; }
        public string ROL { get; set; }
        public int PORCFAMILIA { get; set; }
        public string COLORHEXA { get; set; }
    }

    /// <summary>
    /// Skill row for an owner, with average, latest and evaluated scale values. PERIODOS is kept as
    /// one string.
    /// </summary>
    public class ResponsablesEntidadesModelCompetencias
    {
        public int G088_IDMODELO { get; set; }
        public string NOMBRECOMP { get; set; }
        public string DESCCOMP { get; set; }
        public int G010_MOSTRAREVALUACION { get; set; }
        public int PESO { get; set; }
        public int G088_IDFUNCIONARIO { get; set; }
        public int G088_IDCOMPETENCIA { get; set; }
        public double PROMVALORESCALA { get; set; }
        public double CUMP_PROMESCALA { get; set; }
        public string PERIODOS { get; set; }
        public double ULTIMAVALORESCALA { get; set; }
        public double VALOREVALUACIONESCALA { get; set; }
        public double ULTCUMP_PROMESCALA { get; set; }
        public double VALORCUMP_PROMESCALA { get; set; }
        public string MODELONAME { get; set; }
        public double NotaEscala { get; set; }
        public double EscalaMeta { get; set; }
        /// <summary>
        /// An int flag, not a bool, so JSON true or false must arrive as a number.
        /// </summary>
        public int CompetDelPuesto { get; set; }
        public string COLORHEXA { get; set; }
    }

    /// <summary>
    /// Container with four lists, one per JSON key. Any list absent from the reply stays null.
    /// </summary>
    public class ResponsablesEntidadesModelData
    {
        public List<ResponsablesEntidadesModelTareas> Tareas { get; set; }
        public List<ResponsablesEntidadesModelActividades> Actividades { get; set; }
        public List<ResponsablesEntidadesModelIndicadores> Indicadores { get; set; }
        public List<ResponsablesEntidadesModelCompetencias> Competencias { get; set; }
    }

    /// <summary>
    /// Wrapper for the combined owner reply.
    /// </summary>
    public class ResponsablesEntidadesModelRootObject
    {
        public ResponsablesEntidadesModelData data { get; set; }
    }

}
