/*
 * One plan: model and plan ids, a name, a decimal percentage, fechaInicio and fechaFinal as
 * DateTime values, an integer color, a string timestamp and a Modelo list.
 */
using System;
using System.Collections.Generic;

namespace ZendaRa.Model.Models
{
    public class Plan
    {
        public int idmodelo { get; set; }
        public int idPlan { get; set; }
        public string nombre { get; set; }
        public decimal porcentaje { get; set; }
        public DateTime fechaInicio { get; set; }
        public DateTime fechaFinal { get; set; }
        public int color { get; set; }
        public string plaTimestamp { get; set; }
        public IList<Modelo> modelo { get; set; }
    }
}
