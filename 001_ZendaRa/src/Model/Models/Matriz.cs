/*
 * Named risk matrix with an id, a string timestamp and its list of MatrizRelacion entries.
 */
using System.Collections.Generic;

namespace ZendaRa.Model.Models
{
    public class Matriz
    {
        public int r090Idmatriz { get; set; }
        public string r090Nombre { get; set; }
        public string r090Timestamp { get; set; }
        public IList<MatrizRelacion> matrizRelacion { get; set; }
    }
}
