/*
 * Gathers the lists one response can carry: objectives, organization nodes, objectives per model,
 * matrix parameters, four separate Riesgos lists and risks by id. An auto-property that is never
 * set stays null.
 */
using System.Collections.Generic;

namespace ZendaRa.Model.Models
{
    public class Data
    {
        public IList<ObjetivoPorID> objetivoPorIDs { get; set; }
        public IList<Organizacion> organizacionTodo { get; set; }
        public IList<Objetivos> objetivosPorModelo { get; set; }
        public IList<ParametrosMatriz> parametrosMatriz { get; set; }
        public IList<Riesgos> Inherente { get; set; }
        public IList<Riesgos> Control { get; set; }
        public IList<Riesgos> Tratamiento { get; set; }
        public IList<Riesgos> Ambos { get; set; }
        public IList<Riesgos> riesgosPorID { get; set; }
    }
}
