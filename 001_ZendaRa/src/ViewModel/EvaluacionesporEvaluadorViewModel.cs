/*
 * Plain data holder without change notification. G011_PESO, IDNIVELACTUAL and NIVELBRECHA are
 * doubles while the other numeric members are ints. NIVELBRECHA is stored as given rather than
 * derived from any other member here.
 */
using System;

namespace ZendaRa.ViewModel
{
    public class EvaluacionesporEvaluadorViewModel
    {
        public int NUMROW { get; set; }
        public int G011_IDMODELO { get; set; }
        public int G011_IDINTERNO { get; set; }
        public int G011_IDCOMPETENCIA { get; set; }
        public int G011_IDNIVEL { get; set; }
        public double G011_PESO { get; set; }
        public String G011_DESCRIPCION { get; set; }
        public String G011_TIMESTAMP { get; set; }
        public String COMPETENCIA { get; set; }
        public String NIVEL { get; set; }
        public String COLOR { get; set; }
        public double IDNIVELACTUAL { get; set; }
        public double NIVELBRECHA { get; set; }
    }
}
