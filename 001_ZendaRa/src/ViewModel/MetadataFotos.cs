/*
 * Plain holder of text fields and one MapaVisible flag. Coordinates and dates stay strings, and
 * nothing here validates them.
 */
namespace ZendaRa.ViewModel
{
    public class MetadataFotos
    {
        public string Titulo { get; set; }
        public string Fecha { get; set; }
        public string Subida { get; set; }
        public string Latitud { get; set; }
        public string Longitud { get; set; }
        public string Tipo { get; set; }
        public string Icono { get; set; }
        public bool MapaVisible { get; set; }
    }
}
