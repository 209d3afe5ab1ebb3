/*
 * Plain record for one model: model and organization ids, a name, an integer color code, a double
 * percentage and weight, and a string timestamp.
 */
namespace ZendaRa.Model.Models
{
    public class Modelo
    {
        public int modIdmodelo { get; set; }
        public int modIdorganizacion { get; set; }
        public string modNombre { get; set; }
        public int modColor { get; set; }
        public double modPorcentaje { get; set; }
        public double modPeso { get; set; }
        public string modTimestamp { get; set; }
    }
}
