/*
 * A flat record of person card data, with every value held as a string.
 */
namespace ZendaRa.ViewModel
{
    public class ResponsablesFichaViewModel
    {
        public string ID { get; set; }
        public string Identificacion { get; set; }
        public string Nombre { get; set; }
        public string Imagen { get; set; }
        public string Puesto { get; set; }
        public string IdPuesto { get; set; }
        public string Dependencia { get; set; }
    }
}
