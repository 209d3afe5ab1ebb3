/*
 * A flat record of plan data with no behaviour. Dates, Cumplimiento and Peso are strings, while
 * three counters are ints.
 */
using Xamarin.Forms;

namespace ZendaRa.ViewModel
{
    public class PlanesViewModel 
    {
        public string IdPlan { get; set; }
        public string Plan_Accion { get; set; }
        public string Inicio { get; set; }
        public string Fin { get; set; }
        public string Cumplimiento { get; set; }
        /// <summary>
        /// COLOR, ColorHexa and ColorXam are stored independently, and no conversion between them
        /// happens here.
        /// </summary>
        public int COLOR { get; set; }
        public string ColorHexa { get; set; }
        public string IDOBJETO { get; set; }
        /// <summary>
        /// These three are ints and default to 0 when not set.
        /// </summary>
        public int Presupuestos { get; set; }
        public int Responsables { get; set; }
        public int CamposAdicionales { get; set; }
        public string IconSource { get; set; }
        public string FechasPlan { get; set; }
        public Xamarin.Forms.Color ColorXam { get; set; }
        public string Peso { get; set; }
        public string Timestamp { get; set; }
    }
}
