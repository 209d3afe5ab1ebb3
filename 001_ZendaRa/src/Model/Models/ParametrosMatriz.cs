/*
 * Matrix settings for one model: ids, the matrizGeneral integer, three residual-risk names,
 * probability and severity labels, the verCuantificaciondefault integer, and the linked Modelo and
 * Matriz lists.
 */
using System.Collections.Generic;

namespace ZendaRa.Model.Models
{
    public class ParametrosMatriz
    {
        public int idModelo { get; set; }
        public int idmatriz { get; set; }
        public int matrizGeneral { get; set; }
        public string nameRiskresidual1 { get; set; }
        public string nameRiskresidual2 { get; set; }
        public string nameRiskresidual3 { get; set; }
        public string nameProbabilidadesmc { get; set; }
        public string nameSeveridadesmc { get; set; }
        public int verCuantificaciondefault { get; set; }
        public string timestamp { get; set; }
        public IList<Modelo> modelo { get; set; }
        public IList<Matriz> matriz { get; set; }
    }
}
