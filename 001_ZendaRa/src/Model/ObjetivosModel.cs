/*
 * Declares the data-transfer shapes for two kinds of server payload. In the first group,
 * ObjetivosData wraps ObjetivosLista, whose Objetos list holds ObjetivosParametros rows, and
 * Newtonsoft JsonProperty attributes map upper-case JSON keys to the C# names. The Qr region
 * describes a detail payload: ObjetivosRootObject wraps ObjetivosDetalleData. Its lists hold the
 * objects with their responsables and telefonos, plus separate indicador, plan and presupuesto
 * lists, each with its own responsable list and telefono list. None of these types has behaviour;
 * each is filled by deserialization and then read by the caller.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZendaRa.Model
{
    /// <summary>
    /// Every property here carries an explicit JsonProperty name. Renaming a C# property therefore
    /// leaves the mapping intact, but changing an attribute string breaks the binding for that key.
    /// </summary>
    public class ObjetivosParametros
    {
        [JsonProperty("OBJ_IDMODELO")]
        public string IdModelo { get; set; }

        [JsonProperty("ID")]
        public string Id { get; set; }

        [JsonProperty("IDPADRE")]
        public string IdPadre { get; set; }

        [JsonProperty("OBJETIVO")]
        public string Nombre { get; set; }

        [JsonProperty("NIVEL")]
        public string Nivel { get; set; }

        [JsonProperty("COLOR")]
        public string Color { get; set; }

        [JsonProperty("ColorHexa")]
        public string ColorHexa { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore makes a JSON null skip this property, so it keeps decimal's
        /// default of 0, and a caller cannot tell a null from a real 0. Without this setting a null
        /// could not be stored, because decimal is not nullable. Any value that is not null must be
        /// a number or numeric text.
        /// </summary>
        [JsonProperty("PORCENTAJE", NullValueHandling = NullValueHandling.Ignore)]
        public decimal Porcentaje { get; set; }

        [JsonProperty("ESTADO")]
        public string Estado { get; set; }

        /// <summary>
        /// Hijos, Indicadores and Identificador are typed as strings, so whatever the server sends
        /// for them is kept as text without parsing.
        /// </summary>
        [JsonProperty("HIJOS")]
        public string Hijos { get; set; }

        [JsonProperty("INDICADORES")]
        public string Indicadores { get; set; }

        [JsonProperty("IDENTIFICADOR")]
        public string Identificador { get; set; }
    }

    /// <summary>
    /// Middle layer of the envelope: the JSON is matched as {"data": {"Objetos": [...]}} through
    /// ObjetivosData.data and this list. Objetos stays null when that key is absent.
    /// </summary>
    public class ObjetivosLista
    {
        public List<ObjetivosParametros> Objetos { get; set; }
    }

    public class ObjetivosData
    {
        /// <summary>
        /// Named data so it matches that key without an attribute. If the key is missing, this
        /// property stays null, and the caller must check it before reading Objetos.
        /// </summary>
        public ObjetivosLista data { get; set; }
    }

    //Para QR

    #region Qr-ObjetivosModel


    public class ObjetivosDetalle
    {
        /// <summary>
        /// Nothing in this region carries an attribute, so each property binds by its own name.
        /// Here Indicadores, Planes, Presupuestos, Responsables and CamposAdicionales are int
        /// values, separate from the lists with the same names in ObjetivosDetalleData.
        /// </summary>
        public int ID { get; set; }
        public string CODIGOUSUARIO { get; set; }
        public string OBJETIVO { get; set; }
        /// <summary>
        /// CUMPLIMIENTO is a plain decimal with no NullValueHandling setting, unlike Porcentaje
        /// above, so a null value cannot be stored in it.
        /// </summary>
        public decimal CUMPLIMIENTO { get; set; }
        public string PESO { get; set; }
        public int COLOR { get; set; }
        public string ColorHexa { get; set; }
        public string ESTADO { get; set; }
        public string PERSPECTIVA { get; set; }
        public int Indicadores { get; set; }
        public int Planes { get; set; }
        public int Presupuestos { get; set; }
        public int Responsables { get; set; }
        public int CamposAdicionales { get; set; }
        public string Timestamp { get; set; }
        public string Descripcion { get; set; }
    }

    public class ObjetivosResponsables
    {
        //Responsables
        public string RES_IDRESPONSABLE { get; set; }
        public string RSP_IDROL { get; set; }
        public string RESPONSABLE { get; set; }
        /// <summary>
        /// TELEFONOS and CORREOS are declared as object here, so any JSON shape is accepted and the
        /// caller has to inspect the runtime type. The parallel Responsables classes below declare
        /// them as string.
        /// </summary>
        public object TELEFONOS { get; set; }
        public object CORREOS { get; set; }
        public string ROL { get; set; }
        public double PESO { get; set; }
        public string CUMPLIMIENTO { get; set; }
        public string COMENTARIOS { get; set; }
        public string UNIDADTIEMPO { get; set; }
        /// <summary>
        /// FECHAINICIAL and FECHAFINAL are non-nullable DateTime, so a date missing from the
        /// payload leaves DateTime.MinValue.
        /// </summary>
        public DateTime FECHAINICIAL { get; set; }
        public DateTime FECHAFINAL { get; set; }
        /// <summary>
        /// MOD_OPERACION, ID_V and RSP_IDPADRE are int in this class and in the indicador variant,
        /// but string in the plan and presupuesto variants. Code that copies between these classes
        /// must convert them.
        /// </summary>
        public int MOD_OPERACION { get; set; }
        public int ID_V { get; set; }
        public int RSP_IDPADRE { get; set; }
    }

    /// <summary>
    /// Telefono rows sit in their own list in ObjetivosDetalleData rather than inside a
    /// responsable. The link fields they carry are IDObjeto, TipoObjeto, IDResponsable and
    /// IDReferencia2.
    /// </summary>
    public class TelefonoObjetivos
    {
        public string IDObjeto { get; set; }
        public string TipoObjeto { get; set; }
        public string IDResponsable { get; set; }
        public string CodArea { get; set; }
        public string Telefono { get; set; }
        public string Extension { get; set; }
        public string Descripcion { get; set; }
        public string IDReferencia2 { get; set; }
    }



    public class IndicadoresObjetivos
    {
        public int IDIND { get; set; }
        public string NOMBREIND { get; set; }
        /// <summary>
        /// VALORREAL and VALORMETA are strings while CUMPINDICADOR is decimal, so of these three
        /// only CUMPINDICADOR must be numeric in the payload.
        /// </summary>
        public string VALORREAL { get; set; }
        public string VALORMETA { get; set; }
        //Cumplimiento
        public decimal CUMPINDICADOR { get; set; }
        public int COLOR { get; set; }
        public string ColorHexa { get; set; }
        public string UNIDADMEDIDA { get; set; }
        public string PERIODO { get; set; }
        public string NIVELPERIODO { get; set; }
        public string ESTADO { get; set; }
        public int IDOBJETO { get; set; }
    }

    public class ResponsablesIndicadoresObjetivos
    {
        public string RES_IDRESPONSABLE { get; set; }
        public string RSP_IDROL { get; set; }
        public string RESPONSABLE { get; set; }
        public string TELEFONOS { get; set; }
        public string CORREOS { get; set; }
        public string ROL { get; set; }
        public double PESO { get; set; }
        public string CUMPLIMIENTO { get; set; }
        public string COMENTARIOS { get; set; }
        public string UNIDADTIEMPO { get; set; }
        public DateTime FECHAINICIAL { get; set; }
        public DateTime FECHAFINAL { get; set; }
        public int MOD_OPERACION { get; set; }
        public int ID_V { get; set; }
        public int RSP_IDPADRE { get; set; }
    }

    /// <summary>
    /// Has the same eight fields as TelefonoObjetivos. The telefono classes differ only by name,
    /// which lets each list in ObjetivosDetalleData have its own type.
    /// </summary>
    public class TelefonosIndicadoresObjetivos
    {
        public string IDObjeto { get; set; }
        public string TipoObjeto { get; set; }
        public string IDResponsable { get; set; }
        public string CodArea { get; set; }
        public string Telefono { get; set; }
        public string Extension { get; set; }
        public string Descripcion { get; set; }
        public string IDReferencia2 { get; set; }
    }

    public class PlanesObjetivos
    {
        /// <summary>
        /// Every member of PlanesObjetivos is a string except IDOBJETO. Presupuestos, Responsables
        /// and CamposAdicionales are strings here but int in ObjetivosDetalle and
        /// PresupuestosObjetivos.
        /// </summary>
        public string IdPlan { get; set; }
        public string Plan_Accion { get; set; }
        public string Inicio { get; set; }
        public string Fin { get; set; }
        //Cumplimiento
        public string Cumplimiento { get; set; }
        public string COLOR { get; set; }
        public string ColorHexa { get; set; }
        public int IDOBJETO { get; set; }
        //Presupuesto
        public string Presupuestos { get; set; }
        public string Responsables { get; set; }
        public string CamposAdicionales { get; set; }
    }

    public class ResponsablesPlanesObjetivos
    {
        public string RES_IDRESPONSABLE { get; set; }
        public string RSP_IDROL { get; set; }
        public string RESPONSABLE { get; set; }
        public string TELEFONOS { get; set; }
        public string CORREOS { get; set; }
        public string ROL { get; set; }
        public double PESO { get; set; }
        public string COMENTARIOS { get; set; }
        public string CUMPLIMIENTO { get; set; }
        public string UNIDADTIEMPO { get; set; }
        public DateTime FECHAINICIAL { get; set; }
        public DateTime FECHAFINAL { get; set; }
        public string MOD_OPERACION { get; set; }
        public string ID_V { get; set; }
        public string RSP_IDPADRE { get; set; }
    }

    public class TelefonosPlanesObjetivos
    {
        public string IDObjeto { get; set; }
        public string TipoObjeto { get; set; }
        public string IDResponsable { get; set; }
        public string CodArea { get; set; }
        public string Telefono { get; set; }
        public string Extension { get; set; }
        public string Descripcion { get; set; }
        public string IDReferencia2 { get; set; }
    }

    public class PresupuestosObjetivos
    {
        public string IdPresupuesto { get; set; }
        public string Presupuesto { get; set; }
        public string IDMoneda { get; set; }
        public string Moneda { get; set; }
        public string Cumplimiento { get; set; }
        /// <summary>
        /// COLOR is a double here, an int in ObjetivosDetalle and IndicadoresObjetivos, and a
        /// string in PlanesObjetivos. The MPres members below are all strings, so no arithmetic can
        /// be done on them without parsing.
        /// </summary>
        public double COLOR { get; set; }
        public string ColorHexa { get; set; }
        public string MPresOri { get; set; }
        public string MPres { get; set; }
        public string MPresReal { get; set; }
        public string MPresAumentos { get; set; }
        public string MPresDisminuciones { get; set; }
        public string MPresComprometido { get; set; }
        public string MPresDisponible { get; set; }
        public string MPresProyGasto { get; set; }
        public int IDOBJETO { get; set; }
        public int Responsables { get; set; }
        public int CamposAdicionales { get; set; }

    }

    public class ResponsablesPresupuestosObjetivos
    {
        public string RES_IDRESPONSABLE { get; set; }
        public string RSP_IDROL { get; set; }
        public string RESPONSABLE { get; set; }
        public string TELEFONOS { get; set; }
        public string CORREOS { get; set; }
        public string ROL { get; set; }
        public double PESO { get; set; }
        public string CUMPLIMIENTO { get; set; }
        public string COMENTARIOS { get; set; }
        public string UNIDADTIEMPO { get; set; }
        public DateTime FECHAINICIAL { get; set; }
        public DateTime FECHAFINAL { get; set; }
        public string MOD_OPERACION { get; set; }
        public string ID_V { get; set; }
        public string RSP_IDPADRE { get; set; }
    }

    public class TelefonosPresupuestosObjetivos
    {
        public string IDObjeto { get; set; }
        public string TipoObjeto { get; set; }
        public string IDResponsable { get; set; }
        public string CodArea { get; set; }
        public string Telefono { get; set; }
        public string Extension { get; set; }
        public string Descripcion { get; set; }
        public string IDReferencia2 { get; set; }
    }

    /// <summary>
    /// Each list here is null unless the payload fills it, so a caller iterating any of them has to
    /// check for null first.
    /// </summary>
    public class ObjetivosDetalleData
    {
        public List<ObjetivosDetalle> Objetos { get; set; }
        //Responsables
        public List<ObjetivosResponsables> Responsables { get; set; }
        public List<TelefonoObjetivos> Telefonos { get; set; }
        //Indicadores
        public List<IndicadoresObjetivos> Indicadores { get; set; }
        public List<ResponsablesIndicadoresObjetivos> ResponsablesIndicador { get; set; }
        public List<TelefonosIndicadoresObjetivos> TelefonosIndicador { get; set; }
        //Planes
        public List<PlanesObjetivos> Planes { get; set; }
        public List<ResponsablesPlanesObjetivos> ResponsablesPlanes { get; set; }
        public List<TelefonosPlanesObjetivos> TelefonosPlanes { get; set; }
        //Presupuestos
        public List<PresupuestosObjetivos> Presupuestos { get; set; }
        public List<ResponsablesPresupuestosObjetivos> ResponsablesPresupuestos { get; set; }
        public List<TelefonosPresupuestosObjetivos> TelefonosPresupuestos { get; set; }
    }
    /// <summary>
    /// Outermost shape: a single data key wrapping ObjetivosDetalleData, mirroring ObjetivosData
    /// for the list payload.
    /// </summary>
    public class ObjetivosRootObject
    {
        public ObjetivosDetalleData data { get; set; }
    }

    #endregion
}
