/*
 * Plain record for one indicator: ids, a name, a decimal percentage, an integer color code and a
 * list of Modelo records.
 */
using System.Collections.Generic;

namespace ZendaRa.Model.Models
{
    public class Indicador
    {
        public int indIdmodelo { get; set; }
        public int indIdindicador { get; set; }
        public string indNombre { get; set; }
        public decimal indPorcentaje { get; set; }
        public int indColor { get; set; }
        public IList<Modelo> modelo { get; set; }
    }
}
