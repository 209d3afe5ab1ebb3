/*
 * Plain record for one main event: model and event ids, a name, and a list of Modelo records.
 */
using System.Collections.Generic;

namespace ZendaRa.Model.Models
{
    public class EventoPrincipal
    {
        public int eventosIdmodelo { get; set; }
        public int eventosIdevento { get; set; }
        public string eventosNombre { get; set; }
        public IList<Modelo> modelo { get; set; }
    }
}
