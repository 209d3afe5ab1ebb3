/*
 * One Presupuesto entry with a name, an integer color, a double percentage and a Modelo list.
 */
using System.Collections.Generic;

namespace ZendaRa.Model.Models
{
    public class Presupuesto
    {
        public int preIdmodelo { get; set; }
        /// <summary>
        /// This id is a string, while the model id and the ids in other records are integers.
        /// </summary>
        public string preIdpresupuesto { get; set; }
        public string preNombre { get; set; }
        public int preColor { get; set; }
        public double prePorcentaje { get; set; }
        public IList<Modelo> modelo { get; set; }
    }
}
