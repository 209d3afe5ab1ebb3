/*
 * Role entry with a numeric ID, a description and notes; it has no behaviour.
 */
namespace ZendaRa.ViewModel
{
    public class RolesResponsableViewModel
    {
        public int RRL_IDROL { get; set; }
        public string RRL_DESCRIPCION { get; set; }
        public string RRL_ANOTACIONES { get; set; }
    }
}
