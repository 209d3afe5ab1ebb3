/*
 * A flat record with no behaviour. Identifiers, dates, duration, delay, counts and weight are all
 * held as strings, while colour appears in three separate forms.
 */
namespace ZendaRa.ViewModel
{
    public class PlanesTareasViewModel
    {
        public string IdPlan { get; set; }
        public string IdRegistro { get; set; }
        public string Tarea { get; set; }
        public string Cumplimiento { get; set; }
        /// <summary>
        /// COLOR is an int, ColorHexa a string and ColorXam a Xamarin.Forms.Color. Nothing here
        /// keeps the three in step.
        /// </summary>
        public int COLOR { get; set; }
        public string ColorHexa { get; set; }
        public string Inicio { get; set; }
        public string Fin { get; set; }
        public string InicioEstimada { get; set; }
        public string FinEstimada { get; set; }
        public string Duracion { get; set; }
        public string Atraso { get; set; }  
        /// <summary>
        /// IDPadre and CantHijos are strings, so comparing or counting with them needs parsing
        /// first.
        /// </summary>
        public string IDPadre { get; set; }
        public string CantHijos { get; set; }
        public string Presupuestos { get; set; }
        public string CamposAdicionales { get; set; }
        public string IconSource { get; set; }
        public string NOTA { get; set; }
        public string PESO { get; set; } 
        public string CAMPOSTAMP { get; set; }
        public Xamarin.Forms.Color ColorXam { get; set; }
    }
}
