/*
 * Holds only one category name string, with no id and no behavior.
 */
namespace ZendaRa.Model.Models
{
    public class Categoria
    {
        public string r015Nombre { get; set; }
    }
}
