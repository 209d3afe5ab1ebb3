/*
 * Parameter row for one model, wrapped as a root object, then data, then a Table list. It holds
 * scale settings, period bounds, percentages, dates and several ids.
 */
using System;
using System.Collections.Generic;

namespace ZendaRa.Model
{
    public class ResponsablesFichaParametrosModelo
    {
        public int G000_IDMODELO { get; set; }
        public int G000_ELIM_GRID_MANT { get; set; }
        public int G000_GRID_INIEXPANDIDO { get; set; }
        /// <summary>
        /// The five scales are spread across parallel numbered fields. Scale N's color, value,
        /// label and DESQETIQ text all share the suffix N, so changing the number of scales means
        /// editing every group.
        /// </summary>
        public string G000_COLORESCALA1 { get; set; }
        public string G000_COLORESCALA2 { get; set; }
        public string G000_COLORESCALA3 { get; set; }
        public string G000_COLORESCALA4 { get; set; }
        public string G000_COLORESCALA5 { get; set; }
        /// <summary>
        /// Creation and last-change moments are DateTime values, while the timestamp stays a
        /// string.
        /// </summary>
        public DateTime G000_FECHACREA { get; set; }
        public DateTime G000_FECHAULTMODIF { get; set; }
        public string G000_TIMESTAMP { get; set; }
        /// <summary>
        /// Start and end are each split into a period integer and a year integer. For example,
        /// G000_PERIODOINI together with G000_ANNOINI gives the start.
        /// </summary>
        public int G000_PERIODOINI { get; set; }
        public int G000_ANNOINI { get; set; }
        public int G000_PERIODOFIN { get; set; }
        public int G000_ANNOFIN { get; set; }
        public int G000_IDSUPERIORMAX { get; set; }
        public string G000_VALORESCALA1 { get; set; }
        public string G000_VALORESCALA2 { get; set; }
        public string G000_VALORESCALA3 { get; set; }
        public string G000_VALORESCALA4 { get; set; }
        public string G000_VALORESCALA5 { get; set; }
        public string G000_ETIQUETAESCALA1 { get; set; }
        public string G000_ETIQUETAESCALA2 { get; set; }
        public string G000_ETIQUETAESCALA3 { get; set; }
        public string G000_ETIQUETAESCALA4 { get; set; }
        public string G000_ETIQUETAESCALA5 { get; set; }
        public string G000_DESQETIQESCALA1 { get; set; }
        public string G000_DESQETIQESCALA2 { get; set; }
        public string G000_DESQETIQESCALA3 { get; set; }
        public string G000_DESQETIQESCALA4 { get; set; }
        public string G000_DESQETIQESCALA5 { get; set; }
        /// <summary>
        /// These four percentages are doubles, unlike the integer and string fields around them.
        /// </summary>
        public double G000_PORCTAREAS_NOTARESP { get; set; }
        public double G000_PORCACTIV_NOTARESP { get; set; }
        public double G000_PORCINDICAD_NOTARESP { get; set; }
        public double G000_PORCCOMPET_NOTARESP { get; set; }
        public int G000_IMPORTARRESP_ACTIVIDAD { get; set; }
        public int G000_IDNIVELPERIODO { get; set; }
        public int G000_IDFORMULA { get; set; }
        public string G000_ESCALASMOSTRAR { get; set; }
        /// <summary>
        /// SUPERIORMAX and FORMULANOMBRE are strings that sit beside the integers
        /// G000_IDSUPERIORMAX and G000_IDFORMULA.
        /// </summary>
        public string SUPERIORMAX { get; set; }
        public string FORMULANOMBRE { get; set; }
    }

    public class ResponsablesFichaParametrosModeloData
    {
        public List<ResponsablesFichaParametrosModelo> Table { get; set; }
    }

    public class ResponsablesFichaParametrosModeloRootObject
    {
        public ResponsablesFichaParametrosModeloData data { get; set; }
    }
}
