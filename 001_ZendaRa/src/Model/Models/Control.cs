/*
 * Plain data record for one control. It holds model and control ids, a name, a user id kept as
 * text, a decimal effectiveness, and integer color, state and evaluation codes.
 */
namespace ZendaRa.Model.Models
{
    public class Control
    {
        public int r110Idmodelo { get; set; }
        public int r110Idcontrol { get; set; }
        public string r110Nombre { get; set; }
        public string r110Idusuario { get; set; }
        public decimal r110Efectividad { get; set; }
        public int r110Color { get; set; }
        public int r110Estado { get; set; }
        public int r110Evaluacion { get; set; }
        public string r110Timestamp { get; set; }
    }
}
