/*
 * Groups indicator data into three separate lists: indicators, responsibles and phone numbers.
 * IndicadoresData holds the lists, and IndicadoresRootObject wraps them under data.
 */
using System;
using System.Collections.Generic;

namespace ZendaRa.Model
{
    public class IndicadoresData
    {
        public List<Indicadores> Indicadores { get; set; }
        public List<ResponsablesIndicador> ResponsablesIndicador { get; set; }
        public List<TelefonosIndicador> TelefonosIndicador { get; set; }
    }

    public class IndicadoresRootObject
    {
        public IndicadoresData data { get; set; }
    }

    public class ResponsablesIndicador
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
        /// <summary>
        /// FECHAINICIAL and FECHAFINAL are non-nullable and read DateTime.MinValue when unset.
        /// </summary>
        public DateTime FECHAINICIAL { get; set; }
        public DateTime FECHAFINAL { get; set; }
        public int MOD_OPERACION { get; set; }
        public int ID_V { get; set; }
        public string RSP_IDPADRE { get; set; }
    }

    public class TelefonosIndicador
    {
        /// <summary>
        /// Nothing in these types joins the three lists, so any match is made by comparing ids.
        /// IDResponsable is an int while RES_IDRESPONSABLE is a string, so that comparison needs a
        /// conversion.
        /// </summary>
        public int IDObjeto { get; set; }
        public int TipoObjeto { get; set; }
        public int IDResponsable { get; set; }
        public string CodArea { get; set; }
        public string Telefono { get; set; }
        public string Extension { get; set; }
        public string Descripcion { get; set; }
        public int IDReferencia2 { get; set; }
    }
}
