/*
 * Phone entry record whose fields, identifiers and extension included, are all strings, so leading
 * zeros, empty values and nulls pass through unchanged.
 */
using Plugin.Messaging;
using Xamarin.Forms;

namespace ZendaRa.ViewModel
{
    public class ResponsablesTelefonosViewModel
    {
        public string IDObjeto { get; set; }
        public string TipoObjeto { get; set; }
        public string IDResponsable { get; set; }
        public string CodArea { get; set; }
        public string Telefono { get; set; }
        public string Extension { get; set; }
        public string Descripcion { get; set; }
        public string IDReferencia2 { get; set; }
    }
}
