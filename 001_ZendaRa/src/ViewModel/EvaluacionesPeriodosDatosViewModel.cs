/*
 * Plain data holder with no change notification. An unset date stays DateTime.MinValue, ESTADOVAL
 * and G087_IDPERIODO default to 0, and the strings default to null.
 */
using System;

namespace ZendaRa.ViewModel
{
    public class EvaluacionesPeriodosDatosViewModel
    {
        public string PERUNION { get; set; }
        public int G087_IDPERIODO { get; set; }
        public int G087_ANNO { get; set; }
        public DateTime G087_FECHAINICIO { get; set; }
        public DateTime G087_FECHAFIN { get; set; }
        public string G087_TIMESTAMP { get; set; }
        public string ESTADO { get; set; }
        public int ESTADOVAL { get; set; }
        public string IconSource { get; set; }
        public string ColorHexa { get; set; }
    }
}
