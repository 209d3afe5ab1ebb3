/*
 * Plain carrier of an int NavStack and several string identifiers; nothing here validates or
 * parses them.
 */
namespace ZendaRa.ViewModel
{
    public class InfoActividad
    {
        public int NavStack { get; set; }
        public string IdModelo { get; set; }
        public string IdActividad { get; set; }
        public string IdInterno { get; set; }
        public string IdReferencia { get; set; }
        public string TFormas { get; set; }
        public string IdReferencia2 { get; set; }
        public string TipoRelacion2 { get; set; }

    }
}
