/*
 * Plain settable data for one risk: model and risk ids, a name, and a timestamp kept as text.
 */
namespace ZendaRa.Model.Models
{
    public class Riesgos
    {
        public int r000Idmodelo { get; set; }
        public int r000Idriesgo { get; set; }
        public string r000Nombre { get; set; }
        public string r000Timestamp { get; set; }
    }
}
