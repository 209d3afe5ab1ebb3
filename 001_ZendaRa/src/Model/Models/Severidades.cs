/*
 * Plain settable data for one severity level: an id, a name, a decimal maximum, and a timestamp
 * kept as text.
 */
namespace ZendaRa.Model.Models
{
    public class Severidades
    {
        public int r080Idseveridad { get; set; }
        public string r080Nombre { get; set; }
        public decimal r080SeveridadMax { get; set; }
        public string r080Timestamp { get; set; }
    }
}
