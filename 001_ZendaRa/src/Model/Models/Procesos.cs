/*
 * One process: model and process ids, a name, and its linked Modelo list.
 */
using System.Collections.Generic;

namespace ZendaRa.Model.Models
{
    public class Procesos
    {
        public int r050Idmodelo { get; set; }
        public int r050Idproceso { get; set; }
        public string r050Nombre { get; set; }
        public IList<Modelo> modelo { get; set; }
    }
}
