/*
 * Summary record for one objective: model and objective ids, a name, an integer color, a double
 * percentage and weight, and the linked Modelo list.
 */
using System.Collections.Generic;

namespace ZendaRa.Model.Models
{
    public class Objetivos
    {
        public int objIdmodelo { get; set; }
        public int objIdobjetivo { get; set; }
        public string objNombre { get; set; }
        public int objColor { get; set; }
        public double objPorcentaje { get; set; }
        public double objPeso { get; set; }
        public IList<Modelo> modelo { get; set; }
    }
}
