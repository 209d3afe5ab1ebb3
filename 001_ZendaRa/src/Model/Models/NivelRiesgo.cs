/*
 * One risk level: an id, a name, an integer color code and a string timestamp.
 */
namespace ZendaRa.Model.Models
{
    public class NivelRiesgo
    {
        public int r130Idnivel { get; set; }
        public string r130Nombre { get; set; }
        public int r130Color { get; set; }
        public string r130Timestamp { get; set; }
    }
}
