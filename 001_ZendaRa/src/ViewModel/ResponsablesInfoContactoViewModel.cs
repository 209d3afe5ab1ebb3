/*
 * One record type carries several groups of fields: header data, button target ids, phone parts
 * and an email address. Groups that are not assigned stay null.
 */
namespace ZendaRa.ViewModel
{
    public class ResponsablesInfoContactoViewModel
    {
        public string TipoContacto { get; set; }
        public string Objeto { get; set; }
        public string NombreObjeto { get; set; }
        public string Cumplimiento { get; set; }
        public string Encabezado { get; set; }
        public string IconSource { get; set; }

        // Button data
        public string IDObjeto { get; set; }
        public string TipoObjeto { get; set; }
        public string IDResponsable { get; set; }
        // Phone Item Data
        public string CodArea { get; set; }
        /// <summary>
        /// The area code, number and extension are separate strings, and nothing here joins them
        /// into one value.
        /// </summary>
        public string Telefono { get; set; }
        public string Extension { get; set; }
        public string Descripcion { get; set; }
        public string IDReferencia2 { get; set; }
        // Mail Data.
        public string Correo { get; set; }
    }
}
