/*
 * A flat record of model parameters with no behaviour. It holds five numbered scale slots, date
 * and period bounds, four double percentages, and several int settings.
 */
using System;

namespace ZendaRa.ViewModel
{
    public class ResponsablesFichaParametrosModeloViewModel
    {
        public int G000_IDMODELO { get; set; }
        public int G000_ELIM_GRID_MANT { get; set; }
        public int G000_GRID_INIEXPANDIDO { get; set; }
        /// <summary>
        /// Each scale comes in five numbered slots: colour (string), value (int), and ETIQUETA and
        /// DESQETIQ text. Only the slot number ties the sets together.
        /// </summary>
        public string G000_COLORESCALA1 { get; set; }
        public string G000_COLORESCALA2 { get; set; }
        public string G000_COLORESCALA3 { get; set; }
        public string G000_COLORESCALA4 { get; set; }
        public string G000_COLORESCALA5 { get; set; }
        /// <summary>
        /// DateTime is a value type, so an unset date holds DateTime.MinValue, not null.
        /// </summary>
        public DateTime G000_FECHACREA { get; set; }
        public DateTime G000_FECHAULTMODIF { get; set; }
        public string G000_TIMESTAMP { get; set; }
        /// <summary>
        /// Start and end are stored as separate period and year ints.
        /// </summary>
        public int G000_PERIODOINI { get; set; }
        public int G000_ANNOINI { get; set; }
        public int G000_PERIODOFIN { get; set; }
        public int G000_ANNOFIN { get; set; }
        public int G000_IDSUPERIORMAX { get; set; }
        public int G000_VALORESCALA1 { get; set; }
        public int G000_VALORESCALA2 { get; set; }
        public int G000_VALORESCALA3 { get; set; }
        public int G000_VALORESCALA4 { get; set; }
        public int G000_VALORESCALA5 { get; set; }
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
        /// These four percentages are doubles. No check on their range happens here.
        /// </summary>
        public double G000_PORCTAREAS_NOTARESP { get; set; }
        public double G000_PORCACTIV_NOTARESP { get; set; }
        public double G000_PORCINDICAD_NOTARESP { get; set; }
        public double G000_PORCCOMPET_NOTARESP { get; set; }
        public int G000_IMPORTARRESP_ACTIVIDAD { get; set; }
        public int G000_IDNIVELPERIODO { get; set; }
        public int G000_IDFORMULA { get; set; }
        /// <summary>
        /// Here ESCALASMOSTRAR is an int, while ResponsablesFichaCompetenciasPeriodosViewModel has
        /// a string of the same name, so copying between them needs a conversion.
        /// </summary>
        public int G000_ESCALASMOSTRAR { get; set; }
        /// <summary>
        /// SUPERIORMAX is a string kept apart from the int G000_IDSUPERIORMAX.
        /// </summary>
        public string SUPERIORMAX { get; set; }
        public string FORMULANOMBRE { get; set; }
    }
}
