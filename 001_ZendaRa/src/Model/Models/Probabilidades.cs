/*
 * One probability level: an id, a name, a decimal maximum, a string timestamp and an integer color
 * code.
 */
namespace ZendaRa.Model.Models
{
    public class Probabilidades
    {
        public int r070Idprobabilidad { get; set; }
        public string r070Nombre { get; set; }
        public decimal r070ProbabilidadMax { get; set; }
        public string r070Timestamp { get; set; }
        public int r070Color { get; set; }
    }
}
