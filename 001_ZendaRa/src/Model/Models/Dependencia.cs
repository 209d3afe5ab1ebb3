/*
 * Plain record for one dependency: model and dependency ids, name, description and a timestamp
 * kept as a string.
 */
namespace ZendaRa.Model.Models
{
    public class Dependencia
    {
        public int r210Idmodelo { get; set; }
        public int r210Iddependencia { get; set; }
        public string r210Nombre { get; set; }
        public string r210Descripcion { get; set; }
        public string r210Timestamp { get; set; }
    }
}
