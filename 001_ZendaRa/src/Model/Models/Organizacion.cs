/*
 * One organization node: level, node and parent ids, the node text, integer color, state and
 * weight codes, a double percentage, a string timestamp and a Modelo list.
 */
using System.Collections.Generic;

namespace ZendaRa.Model.Models
{
    public class Organizacion
    {
        public int idNivel { get; set; }
        public int idNodo { get; set; }
        public int idPadre { get; set; }
        public string nodo { get; set; }
        public int orgColor { get; set; }
        public int orgEstado { get; set; }
        public int orgPeso { get; set; }
        public double orgPorcentaje { get; set; }
        public string orgTimestamp { get; set; }
        public IList<Modelo> modelo { get; set; }
    }
}
