/*
 * Plain data holder with no change notification. The four DateTime members default to
 * DateTime.MinValue when never set, the ints to 0 and the strings to null. Nothing here checks
 * that FECHAINICIAL precedes FECHAFINAL.
 */
using System;

namespace ZendaRa.ViewModel
{
    public class EvaluacionesPeriodosEvaluacionViewModel
    {
        public int PERIODO { get; set; }
        public int ANNO { get; set; }
        public string NOMBRE { get; set; }
        public string ESTADO { get; set; }
        public int ESTADOVAL { get; set; }
        public DateTime FECHAINICIAL { get; set; }
        public DateTime FECHAFINAL { get; set; }
        public DateTime FECHAAPERTURA { get; set; }
        public DateTime FECHACIERRE { get; set; }
        public string DESCRIP { get; set; }
        public string DTIMESTAMP { get; set; }
        public int TIENEEVAL { get; set; }
        public string LLAVE { get; set; }
    }
}
