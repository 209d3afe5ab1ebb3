/*
 * A flat record of report-tree data. Ids and counts are mixed int and string.
 */
namespace ZendaRa.ViewModel
{
    public class ReportesViewModel
    {

        public int MODELO { get; set; }
        public int ID { get; set; }
        public string NODO { get; set; }
        public string IDPADRE { get; set; }
        public string TIPO { get; set; }
        public string CountCatHijos { get; set; }
        public string CountReportesHijos { get; set; }
        public string IconSource { get; set; }
        /// <summary>
        /// ColorXam is a string here, not a Xamarin.Forms.Color as in the other view models in this
        /// folder.
        /// </summary>
        public string ColorXam { get; set; }
    }
}
