/*
 * Record with integer MODELO, ID and IDPADRE, the strings NODO and TIPO, and icon and color text.
 */
namespace ZendaRa.ViewModel
{
    public class TablerosViewModel
    {
        public int MODELO { get; set; }
        public int ID { get; set; }
        public string NODO { get; set; }
        public int IDPADRE { get; set; }
        public string TIPO { get; set; }
        public string IconSource { get; set; }
        public string ColorXam { get; set; }
    }
}
