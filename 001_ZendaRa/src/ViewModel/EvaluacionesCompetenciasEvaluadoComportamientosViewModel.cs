/*
 * Holds one record of numbers, text and true/false flags as plain settable properties with no
 * logic, so the code that fills an instance decides every value.
 */
namespace ZendaRa.ViewModel
{
    public class EvaluacionesCompetenciasEvaluadoComportamientosViewModel
    {
        public int NUMROW { get; set; }
        public int IDCONDUCTA { get; set; }
        public string NOMBRECONDUCTA { get; set; }
        public int G117_IDNIVEL { get; set; }
        /// <summary>
        /// Stored as a double, so fractional values are kept, but adding several of them can
        /// introduce small binary rounding errors.
        /// </summary>
        public double G117_PESO { get; set; }
        public int TIENEVALOR { get; set; }
        public int ESCALA { get; set; }
        public string NIVEL { get; set; }
        public string COLOR { get; set; }
        /// <summary>
        /// The five scale strings are separate properties rather than a collection, so code that
        /// picks one by position must map each index itself; any not set stay null.
        /// </summary>
        public string VALORESCALA1 { get; set; }
        public string VALORESCALA2 { get; set; }
        public string VALORESCALA3 { get; set; }
        public string VALORESCALA4 { get; set; }
        public string VALORESCALA5 { get; set; }
        public int ESCALASMOSTRAR { get; set; }
        public string IconSource { get; set; }
        public string ColorHexa { get; set; }
        public string rating_sel0 { get; set; }
        public string rating_sel1 { get; set; }
        public string rating_sel2 { get; set; }
        public string rating_sel3 { get; set; }
        public string rating_sel4 { get; set; }
        public string rating_sel5 { get; set; }
        public string rating_unsel { get; set; }
        /// <summary>
        /// These flags default to false, so an instance created without setting them has every one
        /// off.
        /// </summary>
        public bool Habilitado { get; set; }
        public bool VerQuinto { get; set; }
        public bool VerComentarios { get; set; }
        public bool VerConductas { get; set; }
        public bool VerCheck { get; set; }

    }
}
