/*
 * One matrix entry that links a probability id and a severity id to a risk level id within one
 * matrix.
 */
using System.Collections.Generic;

namespace ZendaRa.Model.Models
{
    public class MatrizRelacion
    {
        public int r095Idmatriz { get; set; }
        public int r095Idprobabilidad { get; set; }
        public int r095Idseveridad { get; set; }
        public int r095NivelRiesgo { get; set; }
        public string r095Nombre { get; set; }
        public string r095Timestamp { get; set; }
        /// <summary>
        /// Besides the ids, the entry can also carry the related Probabilidades, Severidades and
        /// NivelRiesgo records as lists.
        /// </summary>
        public IList<Probabilidades> probabilidades { get; set; }
        public IList<Severidades> severidades { get; set; }
        public IList<NivelRiesgo> nivelRiesgo { get; set; }
    }
}
