/*
 * Gives the shape of a plan payload. PlanesRootObject.data is a PlanesData holding three sibling
 * lists: the Planes rows, their ResponsablesPlanes and their TelefonosPlanes. Only Cumplimiento
 * carries a JSON attribute; every other member binds by its property name.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZendaRa.Model
{
    public class Planes
    {
        //Plan
        public string IdPlan { get; set; }
        public string Plan_Accion { get; set; }
        public string Inicio { get; set; }
        public string Fin { get; set; }
        //Cumplimiento
        [JsonProperty("Cumplimiento", NullValueHandling = NullValueHandling.Ignore)]
        public decimal Cumplimiento { get; set; }
        public int COLOR { get; set; }
        public string ColorHexa { get; set; }
        public string IDOBJETO { get; set; }
        //Presupuestos
        public int Presupuestos { get; set; }
        public int Responsables { get; set; }
        public int CamposAdicionales { get; set; }

        public string IDCATPADRE { get; set; }
        public string TIPO { get; set; }
        public string CountCatHijos { get; set; }
        public string CountPlanesHijos { get; set; }
        public string PESO { get; set; }
        public string Timestamp { get; set; }
    }

    public class ResponsablesPlanes
    {
        //PlanResponsables
        public string RES_IDRESPONSABLE { get; set; }
        public string RSP_IDROL { get; set; }
        public string RESPONSABLE { get; set; }
        public string TELEFONOS { get; set; }
        public string CORREOS { get; set; }
        public string ROL { get; set; }
        //Cumplimiento
        public string CUMPLIMIENTO { get; set; }
        public double PESO { get; set; }
        public string COMENTARIOS { get; set; }
        public string UNIDADTIEMPO { get; set; }
        /// <summary>
        /// These are non-nullable DateTime, so a date missing from the payload leaves
        /// DateTime.MinValue.
        /// </summary>
        public DateTime FECHAINICIAL { get; set; }
        public DateTime FECHAFINAL { get; set; }
        public string MOD_OPERACION { get; set; }
        public string ID_V { get; set; }
        public string RSP_IDPADRE { get; set; }
    }

    public class TelefonosPlanes
    {
        //Telefonos
        public string IDObjeto { get; set; }
        public string TipoObjeto { get; set; }
        public string IDResponsable { get; set; }
        public string CodArea { get; set; }
        public string Telefono { get; set; }
        public string Extension { get; set; }
        public string Descripcion { get; set; }
        public string IDReferencia2 { get; set; }
    }

    public class PlanesData
    {
        /// <summary>
        /// The three lists are siblings, not nested. A TelefonosPlanes row carries IDObjeto,
        /// IDResponsable and IDReferencia2 as its link fields.
        /// </summary>
        public List<Planes> Planes { get; set; }
        public List<ResponsablesPlanes> ResponsablesPlanes { get; set; }
        public List<TelefonosPlanes> TelefonosPlanes { get; set; }
    }

    public class PlanesRootObject
    {
        public PlanesData data { get; set; }
    }
}
