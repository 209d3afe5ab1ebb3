/*
 * A flat record of per-period competency data with no behaviour. It covers month and year, a
 * rating and average, comments, display colours, and five numbered scale colour and value slots.
 */
namespace ZendaRa.ViewModel
{
    public class ResponsablesFichaCompetenciasPeriodosViewModel
    {
        public int IDINTERNO { get; set; }
        public string IDCOMPETENCIA { get; set; }
        /// <summary>
        /// MES and ANNO are ints, while PERIODO and PERIODONAME are strings held separately.
        /// Nothing here derives one from the other.
        /// </summary>
        public int MES { get; set; }
        public int ANNO { get; set; }
        public string PERIODO { get; set; }
        public string PERIODONAME { get; set; }
        /// <summary>
        /// VALORCALIF and CUMP_PROMESCALA are the only doubles in this class.
        /// </summary>
        public double VALORCALIF { get; set; }
        public double CUMP_PROMESCALA { get; set; }
        public string COMENTARIOS { get; set; }
        public string ColorHexa { get; set; }
        public string ColorComentarios { get; set; }
        public string IconSource { get; set; }


        /// <summary>
        /// Five numbered colour slots and five value slots, all strings. ESCALASMOSTRAR is a string
        /// here too.
        /// </summary>
        public string COLORESCALA1 { get; set; }
        public string COLORESCALA2 { get; set; }
        public string COLORESCALA3 { get; set; }
        public string COLORESCALA4 { get; set; }
        public string COLORESCALA5 { get; set; }
        public string VALORESCALA1 { get; set; }
        public string VALORESCALA2 { get; set; }
        public string VALORESCALA3 { get; set; }
        public string VALORESCALA4 { get; set; }
        public string VALORESCALA5 { get; set; }
        public string ESCALASMOSTRAR { get; set; }

    }
}
