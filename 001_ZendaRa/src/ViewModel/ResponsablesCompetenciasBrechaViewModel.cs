/*
 * A flat record of competency-level data with no behaviour, mixing int ids, double measures and
 * string labels.
 */
namespace ZendaRa.ViewModel
{
    public class ResponsablesCompetenciasBrechaViewModel
    {
        public int NUMROW { get; set; }
        public int G011_IDMODELO { get; set; }
        public int G011_IDINTERNO { get; set; }
        public int G011_IDCOMPETENCIA { get; set; }
        public int G011_IDNIVEL { get; set; }
        /// <summary>
        /// G011_PESO, IDNIVELACTUAL, NIVELBRECHA and ValorCompetencia are doubles, while
        /// G011_IDNIVEL is an int. None of these values is computed from the others here.
        /// </summary>
        public double G011_PESO { get; set; }
        public string G011_DESCRIPCION { get; set; }
        public string G011_TIMESTAMP { get; set; }
        public string COMPETENCIA { get; set; }
        public string NIVEL { get; set; }
        /// <summary>
        /// COLOR is a string here, not an int.
        /// </summary>
        public string COLOR { get; set; }
        public double IDNIVELACTUAL { get; set; }
        public double NIVELBRECHA { get; set; }
        public double ValorCompetencia { get; set; }
        public string IconoEvaluado { get; set; }
    }
}
